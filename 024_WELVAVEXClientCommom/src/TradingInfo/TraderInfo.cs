using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A fill as the trade grids show it: made from, and refreshed by, the data center's fill
    /// record (a sum record's members under the same names; a trade record's under the row's).
    /// </summary>
    public partial class TraderInfo
    {
        public TraderInfo() { }
        public TraderInfo(global::WELVAVEX.Client.DataCenter.TraderInfoModel sumRecord)
        {
            Update(sumRecord);
        }

        public TraderInfo(global::WELVAVEX.Client.DataCenter.Threading.StrikeData strike)
        {
            Update(strike);
        }

        public int Direction { get; set; }
        public string Strike_No { get; set; }
        public string AccoConcatInfo { get; set; }
        public string AssetAccoGroupName { get; set; }
        public int AssetAccoGroupNo { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public dynamic Command_id { get; set; }
        public dynamic Exch_group_No { get; set; }
        public dynamic Exchange_no { get; set; }
        public dynamic Execution_date { get; set; }
        public dynamic OperKind { get; set; }
        public dynamic Order_batch_no { get; set; }
        public dynamic Order_no { get; set; }
        public dynamic Product_No { get; set; }
        public int Record_valid_flag { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public dynamic StockName { get; set; }
        public dynamic Strike_ID { get; set; }

        public void Update(global::WELVAVEX.Client.DataCenter.TraderInfoModel sumRecord)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(sumRecord, this);
        }

        /// <summary>The trade record's values under the names the trade grids read; its order batch is its kept order's (0 without one).</summary>
        public void Update(global::WELVAVEX.Client.DataCenter.Threading.StrikeData strike)
        {
            Strike_ID = strike.StrikeId;
            Order_no = strike.OrderId;
            Direction = Convert.ToInt32((object)strike.OrderDir ?? 0);
            Product_No = strike.ProductNo;
            AssetAccoNo = strike.AssetAccoNo;
            Exch_group_No = strike.ExchGroupNo;
            Command_id = strike.CommandId;
            OperKind = strike.OperKind;
            Record_valid_flag = strike.RecordValidFlag;
            var code = (object)strike.Code as global::WELVAVEX.Client.DataCenter.Data.CodeData;
            if (code != null && code.CodeInfo != null)
            {
                StockCode = code.CodeInfo.Code;
                StockCodeNo = code.CodeInfo.CodeNo;
                StockName = code.CodeInfo.Name;
                Exchange_no = code.CodeInfo.ExchangeNo;
            }
            var order = global::WELVAVEX.Client.DataCenter.DC.OrderDC.Secu.FastFindFirst(Convert.ToUInt64((object)strike.OrderId ?? 0UL));
            Order_batch_no = order == null ? 0 : order.BatchNo;
        }

        /// <summary>A total row takes the figures of its recomputed sum record.</summary>
        public void UpdateSum(global::WELVAVEX.Client.DataCenter.TraderInfoModel sumRecord)
        {
            Update(sumRecord);
        }
    }
}
