// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    public partial class InvestGroupDC
    {
        public static dynamic Ins { get; set; }
    }
}
