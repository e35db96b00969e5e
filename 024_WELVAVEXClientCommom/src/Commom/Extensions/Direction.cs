using System;

namespace WELVAVEX.Client.Commom.Extensions
{
    /// <summary>
    /// An order's direction as the int the order screens compare their Dir with and send
    /// (1 buy, 2 sell, as TradeBase's Direction numbers it); Buy/Sell are the same numbers.
    /// </summary>
    public static class Direction
    {
        public const int Buy = 1;
        public const int BUY = 1;
        public const int Sell = 2;
        public const int SELL = 2;
    }
}
