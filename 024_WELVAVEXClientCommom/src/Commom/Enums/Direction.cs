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
        // The margin screens' directions of an account row, numbered as TradeBase's Direction:
        // margin buy (RZRQBUY), its repayment sell (RZRQSELL) and the special-account forms of
        // the repayment sell (RZRQSELL_ZX) and of the buy (HKHQBUY_ZX).
        public const int MARGINBUY = 5;
        public const int SQUARE_REPAYMENT = 6;
        public const int R_DIRECT_REPAYMENT = 24;
        public const int LOANSTOCK = 25;
    }
}
