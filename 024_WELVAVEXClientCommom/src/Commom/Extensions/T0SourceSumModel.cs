// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class T0SourceSumModel
    {
        public dynamic all_fee { get; set; }
        public double avail_amt { get; set; }
        public double Holding_amt { get; set; }
        public dynamic over_night_pandl { get; set; }
        public dynamic realize_pandl { get; set; }
        public dynamic sum_realize_pandl { get; set; }
        public dynamic trade_amt { get; set; }
        public dynamic trade_qty { get; set; }
        public dynamic yield_rate { get; set; }
    }
}
