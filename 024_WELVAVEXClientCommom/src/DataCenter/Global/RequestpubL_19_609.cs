// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    public partial class RequestpubL_19_609
    {
        public RequestpubL_19_609(object commonDTO) { }
        public dynamic invest_group_no { get; set; }
    }
}
