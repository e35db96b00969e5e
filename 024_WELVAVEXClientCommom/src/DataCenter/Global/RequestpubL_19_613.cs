// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    public partial class RequestpubL_19_613
    {
        public RequestpubL_19_613(object commonDTO) { }
        public dynamic co_no { get; set; }
        public dynamic group_no { get; set; }
        public dynamic invest_group_no { get; set; }
    }
}
