using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// A new pending order (NewPendOrderInfo.DoPendOrder): the order to be executed later, under
    /// the client's external number. The reply is the kept pending order (FunctdsecuL_4_111Model)
    /// with its pend_order_id, as the switch execution dialog reads it (FunctdsecuL_4_16Model).
    /// </summary>
    public class ReqFunctdsecuL_4_16DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_4_16DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong external_no { get; set; }
        public ulong comm_id { get; set; }
        public int comm_batch_no { get; set; }
        public int pd_no { get; set; }
        public int asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public string stock_code { get; set; }
        public int order_dir { get; set; }
        public int price_type { get; set; }
        public double order_price { get; set; }
        public double order_qty { get; set; }
        public int order_batch_no { get; set; }
        public string order_oper_way { get; set; }
        public string pend_order_status { get; set; }
        public string order_status { get; set; }
    }
}
