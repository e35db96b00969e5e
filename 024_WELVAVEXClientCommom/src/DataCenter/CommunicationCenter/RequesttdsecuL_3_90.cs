using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequesttdsecuL_3_90 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.NewResponse.ResponsetdsecuL_3_90>
    {
        public RequesttdsecuL_3_90(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public string risk_exempt_appr_status { get; set; }
        public ulong risk_exempt_id { get; set; }
        public string risk_exempt_remark { get; set; }
    }
}
