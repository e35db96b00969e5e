using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_5_52DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_5_52DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public dynamic asset_acco_no { get; set; }
        public int comm_comple_flag { get; set; }
        public ulong comm_id { get; set; }
        public dynamic exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int order_dir { get; set; }
        public dynamic stock_acco { get; set; }
        public dynamic stock_code { get; set; }
        public double strike_amt { get; set; }
        public double strike_price { get; set; }
        public double strike_qty { get; set; }
    }
}
