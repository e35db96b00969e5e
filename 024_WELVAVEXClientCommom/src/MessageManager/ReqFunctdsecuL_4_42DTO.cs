using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// A securities pre-order (condition order), as the position pre-order screens send it; its
    /// members are the body, named as the futures pre-order's (tdfutuL.4.47) with the stock code.
    /// </summary>
    public partial class ReqFunctdsecuL_4_42DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_4_42DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int pd_no { get; set; }
        public int asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public string stock_code { get; set; }
        public int order_dir { get; set; }
        public int price_type { get; set; }
        public double order_price { get; set; }
        public double order_qty { get; set; }
        public ulong comm_id { get; set; }
        public int comm_batch_no { get; set; }
        public ulong pre_batch_no { get; set; }
        public string order_oper_way { get; set; }
        public int is_strategy_pre { get; set; }
        public string pre_order_status { get; set; }
    }
}
