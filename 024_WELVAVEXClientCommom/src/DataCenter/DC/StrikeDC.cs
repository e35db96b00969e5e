using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Threading;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The trades (strikes) of the securities (Secu) and futures (Futu) desks, kept under their strike id.</summary>
    public partial class StrikeDC : KeyedDC<string, StrikeData>
    {
        public StrikeDC()
            : base(s => Convert.ToString((object)s.StrikeId))
        {
        }

        public static StrikeDC Futu { get; } = new StrikeDC();

        public static StrikeDC Secu { get; } = new StrikeDC();
    }
}
