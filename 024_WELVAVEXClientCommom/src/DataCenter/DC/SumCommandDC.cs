using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The command summaries (one per command batch) of the securities and futures desks.</summary>
    public partial class SumCommandDC : KeyedDC<int, SumCommandData>
    {
        public SumCommandDC()
            : base(c => c.BatchNo)
        {
        }

        public static SumCommandDC Futu { get; } = new SumCommandDC();

        public static SumCommandDC Secu { get; } = new SumCommandDC();
    }
}
