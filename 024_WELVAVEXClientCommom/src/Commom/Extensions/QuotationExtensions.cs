using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public static partial class QuotationExtensions
    {
        /// <summary>The rise since the previous close, as a fraction (0.05 for 5%); 0 without a last price or close.</summary>
        public static double Get_CalcGains(this global::LDsdkDefineEx.StockLevelRealTimeData stockData)
        {
            return stockData == null || stockData.NewPrice == 0 || stockData.PrevClose == 0 ? 0 : (double)(stockData.NewPrice - stockData.PrevClose) / stockData.PrevClose;
        }
        /// <summary>The last price in currency units (the feed's NewPrice scaled by PriceUnit).</summary>
        public static double Get_Last_price(this global::LDsdkDefineEx.StockLevelRealTimeData stockData)
        {
            return stockData.PriceUnit == 0 ? 0 : (double)stockData.NewPrice / stockData.PriceUnit;
        }
        /// <summary>A future's rise since the previous settlement, as a fraction; 0 without a last price or settlement.</summary>
        public static double Get_CalcGains(object futuData)
        {
            var data = futuData as global::LDsdkDefineEx.FutuLevelRealTimeData;
            return data == null || data.LastPrice == 0 || data.PreSettlementPrice == 0 ? 0 : (data.LastPrice - data.PreSettlementPrice) / data.PreSettlementPrice;
        }
        public static double Get_CalcGains(this global::LDsdkDefineEx.FutuLevelRealTimeData futuData) { return Get_CalcGains((object)futuData); }
    }
}
