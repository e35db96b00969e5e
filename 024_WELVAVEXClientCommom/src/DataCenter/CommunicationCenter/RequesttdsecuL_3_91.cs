using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequesttdsecuL_3_91 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.NewResponse.ResponsetdsecuL_3_91>
    {
        public RequesttdsecuL_3_91(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int co_no { get; set; }
        public int comm_opor { get; set; }
        public string risk_exempt_appr_status_str { get; set; }
        public int row_count { get; set; }
        public ulong row_id { get; set; }
        public int sort_type { get; set; }
    }
}
