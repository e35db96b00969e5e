using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequestpubL_19_613 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.NewResponse.ResponsepubL_19_613>
    {
        public RequestpubL_19_613(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int co_no { get; set; }
        public dynamic group_no { get; set; }
        public int invest_group_no { get; set; }
    }
}
