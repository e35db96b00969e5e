using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequestpubL_5_222 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.NewResponse.ResponsepubL_5_222>
    {
        public RequestpubL_5_222(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int exch_no { get; set; }
        public int order_dir { get; set; }
        public string stock_code { get; set; }
    }
}
