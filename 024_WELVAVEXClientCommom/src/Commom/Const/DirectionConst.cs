using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Const
{
    /// <summary>
    /// Direction sets, in the numbers the order and command screens use (TradeBase's Direction and
    /// OrderDir): the buy side (1 buy, 5 financing buy, 8 buy to return, 25 its special-account
    /// form), the sell side (2 sell, 6 lending sell, 7 sell to repay, 24 the special-account lending
    /// sell, 31 odd-lot sell), and the buy side of orders (also 22, buy back for credit).
    /// </summary>
    public partial class DirectionConst
    {
        public static int[] NegativeDir { get; set; } = { 2, 6, 7, 24, 31 };
        public static int[] PositiveDir { get; set; } = { 1, 5, 8, 25 };
        public static int[] PositiveOMDir { get; set; } = { 1, 5, 8, 22 };
        public static int[] PositiveOMDir_1 { get; set; } = { 1, 5, 8, 25 };
        // The switch execution screen's sell list takes the sell side.
        public static int[] SwitchExeDir { get; set; } = { 2, 6, 7, 24, 31 };
    }
}
