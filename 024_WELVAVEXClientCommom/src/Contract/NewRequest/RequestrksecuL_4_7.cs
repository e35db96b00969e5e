using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequestrksecuL_4_7 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.NewResponse.ResponserksecuL_4_7>
    {
        public RequestrksecuL_4_7(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int asset_acco_no { get; set; }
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
