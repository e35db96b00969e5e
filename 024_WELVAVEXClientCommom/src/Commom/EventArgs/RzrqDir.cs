using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class RzrqDir
    {
        public static dynamic BothWay { get; set; }
        public static int Current { get; set; }
        public static dynamic DirCompensate { get; set; }
        public static dynamic DirFinanceBuy { get; set; }
        public static dynamic Fina { get; set; }
        public static dynamic Loan { get; set; }
        public static dynamic Md { get; set; }
        public static dynamic Rqmc { get; set; }
        public static dynamic Rzmr { get; set; }
        public static dynamic 担保品卖出 { get; set; }
        public static dynamic 普通买入 { get; set; }
        public static dynamic 普通卖出 { get; set; }
        public static dynamic ReturnStocks { get; set; }
    }
}
