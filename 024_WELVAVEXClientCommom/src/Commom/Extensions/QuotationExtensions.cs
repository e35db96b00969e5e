using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public static partial class QuotationExtensions
    {
        public static double Get_CalcGains(this global::LDsdkDefineEx.StockLevelRealTimeData stockData) { return default; }
        /// <summary>The last price in currency units (the feed's NewPrice scaled by PriceUnit).</summary>
        public static double Get_Last_price(this global::LDsdkDefineEx.StockLevelRealTimeData stockData)
        {
            return stockData.PriceUnit == 0 ? 0 : (double)stockData.NewPrice / stockData.PriceUnit;
        }
        public static double Get_CalcGains(object futuData) { return default; }
        public static double Get_CalcGains(this global::LDsdkDefineEx.FutuLevelRealTimeData futuData) { return Get_CalcGains((object)futuData); }
    }
}
