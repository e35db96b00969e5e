// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class PosiDC
    {
        public static dynamic Ins { get; set; }
    }
}
