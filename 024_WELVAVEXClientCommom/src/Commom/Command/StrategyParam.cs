// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Command
{
    public partial class StrategyParam
    {
        public StrategyParam(object targetStrategyParam) { }
        public double ParticipationRate { get; set; }
        public double ParticipationRateAll { get; set; }
    }
}
