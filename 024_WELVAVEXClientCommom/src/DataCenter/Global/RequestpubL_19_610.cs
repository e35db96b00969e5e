using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequestpubL_19_610 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.NewResponse.ResponsepubL_19_610>
    {
        public RequestpubL_19_610(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
