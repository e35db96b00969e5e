// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class CommandDC
    {
        public static dynamic Futu { get; set; }
        public static dynamic Secu { get; set; }
    }
}
