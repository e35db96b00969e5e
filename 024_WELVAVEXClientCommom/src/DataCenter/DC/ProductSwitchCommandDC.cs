// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class ProductSwitchCommandDC
    {
        public static dynamic Secu { get; set; }
    }
}
