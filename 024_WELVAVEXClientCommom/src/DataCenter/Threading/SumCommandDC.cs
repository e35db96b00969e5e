// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class SumCommandDC
    {
        public static dynamic Secu { get; set; }
        public global::System.Collections.Generic.IList<global::WELVAVEX.Client.DataCenter.Data.SumCommandData> AllData() { return default; }
    }
}
