// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    public partial class RequesttdsecuL_3_90
    {
        public RequesttdsecuL_3_90(object commonDTO) { }
        public string risk_exempt_appr_status { get; set; }
        public ulong risk_exempt_id { get; set; }
        public string risk_exempt_remark { get; set; }
    }
}
