using System;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class StockCommandSumInfo
    {
        /// <summary>
        /// The security type of the summed commands (the netting sums only type 1).
        /// </summary>
        public int StockType { get; set; }

        /// <summary>
        /// The executed amount of the summed commands (the netting adds it up per direction).
        /// </summary>
        public double Execution_amt { get; set; }
    }
}
