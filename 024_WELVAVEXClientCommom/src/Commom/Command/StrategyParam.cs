using System;
using System.Collections.Generic;
using System.Globalization;

namespace WELVAVEX.Client.Commom.Command
{
    /// <summary>
    /// A strategy's participation rates, read from its target_strategy_param ("Key;Value^Key;Value",
    /// as the strategy screens write it); a missing or unreadable one is 0.
    /// </summary>
    public partial class StrategyParam
    {
        public StrategyParam(object targetStrategyParam)
        {
            foreach (string entry in (Convert.ToString(targetStrategyParam) ?? "").Split('^'))
            {
                string[] pair = entry.Split(';');
                double value;
                if (pair.Length < 2 || !double.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    continue;
                }
                if (pair[0] == "ParticipationRate")
                {
                    ParticipationRate = value;
                }
                else if (pair[0] == "ParticipationRateAll")
                {
                    ParticipationRateAll = value;
                }
            }
        }
        public double ParticipationRate { get; set; }
        public double ParticipationRateAll { get; set; }
    }
}
