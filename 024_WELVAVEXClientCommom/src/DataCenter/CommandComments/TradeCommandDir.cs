/*
 * Direction codes as settable statics: buy 1, sell 2, margin 5, sell-odd 31. Buy and Sell match
 * TransSide_Type's 1 and 2.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommandComments
{
    public partial class TradeCommandDir
    {
        public static int Buy { get; set; } = 1;
        public static int Margin { get; set; } = 5;
        public static int Sell { get; set; } = 2;
        public static int SellOdd { get; set; } = 31;
    }
}
