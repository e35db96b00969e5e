// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Telerik
{
    public partial class OpOrderDir
    {
        public static dynamic OD_Buy { get; set; }
        public static dynamic OD_Sell { get; set; }
    }
}
