// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class CapitalDC
    {
        public static dynamic Futu { get; set; }
        public static dynamic Secu { get; set; }
    }
}
