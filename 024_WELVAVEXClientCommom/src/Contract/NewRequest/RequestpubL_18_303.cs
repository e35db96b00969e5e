using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequestpubL_18_303 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.NewResponse.ResponsepubL_18_303>
    {
        public RequestpubL_18_303(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int asset_acco_no { get; set; }
        public int contrc_code_no { get; set; }
        public int contrc_dir { get; set; }
        public int contrc_type { get; set; }
        public int exch_no { get; set; }
        public int hedge_type { get; set; }
        public int order_dir { get; set; }
    }
}
