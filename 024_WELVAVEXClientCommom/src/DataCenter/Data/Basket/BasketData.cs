using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public partial class BasketData
    {
        public int ComposCount { get; set; }
        public ulong Id { get; set; }

        /// <summary>1 when every operator may use the basket, 2 when only its owner (OporNo) may.</summary>
        public int IsPublic { get; set; }

        /// <summary>The operator number of the basket's owner.</summary>
        public int OporNo { get; set; }
        public string Name { get; set; }
        public dynamic Status { get; set; }
        public int WeightType { get; set; }
        /// <summary>The basket's constituents, as the trading server lists them (tdsecuL.1.24); none when it does not answer.</summary>
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.Basket.BasketComponent> GetComs()
        {
            var req = new global::WELVAVEX.Client.Contract.ReqFunctdsecuL_1_24DTO(global::WELVAVEX.Client.DataCenter.Service.DcService.Ins.CommonDTO) { basket_id = Id };
            var rows = global::WELVAVEX.Client.DataCenter.Service.DcService.Ins.QueryNow<global::WELVAVEX.Client.Contract.FunctdsecuL_1_24Model>(req);
            var coms = new List<BasketComponent>();
            foreach (var r in rows ?? new List<global::WELVAVEX.Client.Contract.FunctdsecuL_1_24Model>())
            {
                coms.Add(new BasketComponent { StockCodeNo = r.stock_code_no, ComposQty = (int)r.compos_qty, ComposRatio = r.compos_ratio, ReplQty = r.repl_qty, ReplStockCodeNo = r.repl_stock_code_no });
            }
            return coms;
        }
    }
}
