using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// The direction a position or debt row's double-click hands to the margin order and command
    /// screens (DoubleClickStockPositionEventArgs.Dir). Normal buy 1 and sell 2 are the order
    /// directions; financing buy 5 and lending sell 6 as the margin order screen saves its margin
    /// buy and sell. No code states the numbers of the others: they are numbered from 100, apart
    /// from every direction.
    /// </summary>
    public partial class RzrqDir
    {
        public static int 普通买入 { get; set; } = 1;
        public static int 普通卖出 { get; set; } = 2;
        public static int Rzmr { get; set; } = 5;
        public static int Rqmc { get; set; } = 6;
        public static int BothWay { get; set; } = 100;
        public static int Current { get; set; }
        public static int DirCompensate { get; set; } = 101;
        public static int DirFinanceBuy { get; set; } = 102;
        public static int Fina { get; set; } = 103;
        public static int Loan { get; set; } = 104;
        public static int Md { get; set; } = 105;
        public static int 担保品卖出 { get; set; } = 106;
        public static int ReturnStocks { get; set; } = 107;
    }
}
