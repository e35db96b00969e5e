using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>The order directions that the screens compare an order's Direction number with.</summary>
    public static class EntrustDirection
    {
        public const int BUY = 1;
        public const int SELL = 2;
    }
}
