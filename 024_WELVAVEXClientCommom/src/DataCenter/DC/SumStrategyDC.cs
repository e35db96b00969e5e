using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The strategy summaries (one per strategy batch), kept under their batch number.</summary>
    public partial class SumStrategyDC : KeyedDC<int, SumStrategyData>
    {
        public SumStrategyDC()
            : base(s => s.StrategyBatchNo)
        {
        }

        public static SumStrategyDC Ins { get; set; } = new SumStrategyDC();
    }
}
