// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class ProductPosiDC
    {
        public static dynamic Ins { get; set; }
    }
}
