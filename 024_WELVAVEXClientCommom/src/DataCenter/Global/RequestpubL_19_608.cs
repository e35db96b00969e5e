// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    public partial class RequestpubL_19_608
    {
        public RequestpubL_19_608(object commonDTO) { }
        public dynamic group_name { get; set; }
        public dynamic invest_group_no { get; set; }
        public int is_public { get; set; }
    }
}
