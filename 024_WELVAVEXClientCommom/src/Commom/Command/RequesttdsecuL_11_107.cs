// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Command
{
    public partial class RequesttdsecuL_11_107
    {
        public RequesttdsecuL_11_107(object commonDTO) { }
        public int begin_date { get; set; }
        public int end_date { get; set; }
        public int row_count { get; set; }
        public ulong row_id { get; set; }
    }
}
