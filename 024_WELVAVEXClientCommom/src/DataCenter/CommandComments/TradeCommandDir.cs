// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommandComments
{
    public partial class TradeCommandDir
    {
        public static int Buy { get; set; }
        public static int Margin { get; set; }
        public static int Sell { get; set; }
        public static int SellOdd { get; set; }
    }
}
