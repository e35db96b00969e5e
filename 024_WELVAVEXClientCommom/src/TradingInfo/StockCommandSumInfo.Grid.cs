using System;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class StockCommandSumInfo
    {
        /// <summary>
        /// The security type of the summed commands (the netting sums only type 1).
        /// </summary>
        public int StockType { get; set; }
    }
}
