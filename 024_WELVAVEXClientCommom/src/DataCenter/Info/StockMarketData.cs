/*
 * Pairs a dynamic Quot with HaveMarket, a flag that callers set beside it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class StockMarketData
    {
        public bool HaveMarket { get; set; }
        public dynamic Quot { get; set; }
    }
}
