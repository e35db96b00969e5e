// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    public partial class RequesttdsecuL_3_91
    {
        public RequesttdsecuL_3_91(object commonDTO) { }
        public dynamic co_no { get; set; }
        public dynamic comm_opor { get; set; }
        public string risk_exempt_appr_status_str { get; set; }
        public int row_count { get; set; }
        public ulong row_id { get; set; }
        public int sort_type { get; set; }
    }
}
