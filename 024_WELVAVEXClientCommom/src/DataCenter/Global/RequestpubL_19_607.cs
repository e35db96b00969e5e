// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    public partial class RequestpubL_19_607
    {
        public RequestpubL_19_607(object commonDTO) { }
        public dynamic group_name { get; set; }
        public int is_public { get; set; }
        public dynamic pd_account_group_type { get; set; }
    }
}
