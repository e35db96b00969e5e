using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum StockTradingStatusFlag
    {
        /// <summary>Trading: a code's StopStatus "1", as the spot lists read it ("2" is halted).</summary>
        Normal = 1,
    }
}
