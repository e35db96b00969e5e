using System;

namespace WELVAVEX.Client.Commom.Enums
{
    /// <summary>
    /// An order's direction as the int the order screens compare their Dir with (as TradeBase's
    /// Direction numbers it).
    /// </summary>
    public static class Direction
    {
        public const int BUY = 1;
        public const int SELL = 2;
        public const int TARGET = 3;
    }
}
