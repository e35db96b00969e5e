using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncrksecuL_4_7DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncrksecuL_4_7DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public double asset_acco_no { get; set; }
        public dynamic co_no { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int order_dir { get; set; }
        public double order_price { get; set; }
        public double order_qty { get; set; }
        public int pd_no { get; set; }
        public string stock_code { get; set; }
        public int trig_stage_type { get; set; }
    }
}
