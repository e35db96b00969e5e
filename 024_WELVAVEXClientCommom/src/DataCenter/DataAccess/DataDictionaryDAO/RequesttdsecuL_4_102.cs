// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DataAccess.DataDictionaryDAO
{
    public partial class RequesttdsecuL_4_102
    {
        public RequesttdsecuL_4_102(object commonDTO) { }
        public int begin_date { get; set; }
        public int end_date { get; set; }
        public int row_count { get; set; }
        public ulong row_id { get; set; }
    }
}
