using System;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// An operator's T0 thresholds: how long a T0 position may be held and its largest market value.
    /// </summary>
    public class FunctdsecuL_6_31Model
    {
        public int posi_limit_time { get; set; }
        public double max_posi_market_value { get; set; }
    }
}
