using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// A stock position's invest type (StockPosiData.InvestType) as the order screens compare it:
    /// the ordinary position, invest type 1, which the screens name Speculate, Speculation or Trade.
    /// </summary>
    public static class InvestType
    {
        public const int Speculate = 1;
        public const int Speculation = 1;
        public const int Trade = 1;
    }
}
