// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class UnitPositionSumQueryObject
    {
        public dynamic cost_amt { get; set; }
        public dynamic curr_qty { get; set; }
        public dynamic float_pandl { get; set; }
    }
}
