using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class QuotationExtensions
    {
        public static double Get_CalcGains(global::LDsdkDefineEx.StockLevelRealTimeData stockData) { return default; }
        public static double Get_CalcGains(object futuData) { return default; }
    }
}
