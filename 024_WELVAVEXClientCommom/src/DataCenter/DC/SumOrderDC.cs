using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The order summaries (one per order batch) of the securities and futures desks.</summary>
    public partial class SumOrderDC : KeyedDC<int, SumOrderData>
    {
        public SumOrderDC()
            : base(s => Convert.ToInt32(s.BatchNo))
        {
        }

        public static SumOrderDC Futu { get; } = new SumOrderDC();

        public static SumOrderDC Secu { get; } = new SumOrderDC();
    }
}
