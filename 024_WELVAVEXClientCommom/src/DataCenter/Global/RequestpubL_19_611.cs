// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    public partial class RequestpubL_19_611
    {
        public RequestpubL_19_611(object commonDTO) { }
        public dynamic co_no { get; set; }
        public dynamic group_no { get; set; }
        public dynamic invest_group_no { get; set; }
        public double weight_ratio { get; set; }
    }
}
