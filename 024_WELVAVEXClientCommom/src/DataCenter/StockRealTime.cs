// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StockRealTime
    {
        public StockRealTime(int codeNo, string name, object marketData, object arg3, object arg4, object arg5) { }
        public StockRealTime(object contrc_code_no, object contract_name, object marketData, object arg3) { }
        public StockRealTime(int stockCodeNo, string stock_name, global::LDsdkDefineEx.StockLevelRealTimeData marketData) { }
        public StockRealTime(int stockCodeNo, string stockName, object stockData, object arg3, object arg4) { }
        public StockRealTime() { }
        public double AvgPrice { get; set; }
        public dynamic BeginDelistinglDate { get; set; }
        public double BuyPrice1 { get; set; }
        public double BuyPrice2 { get; set; }
        public double BuyPrice3 { get; set; }
        public double BuyPrice4 { get; set; }
        public double BuyPrice5 { get; set; }
        public double HightestPrice { get; set; }
        public double LastPrice { get; set; }
        public double LimitMaxPrice { get; set; }
        public double LimitMinPrice { get; set; }
        public double LowerLimitPrice { get; set; }
        public double LowestPrice { get; set; }
        public dynamic OnPublicAgainDate { get; set; }
        public double PrevClose { get; set; }
        public double PrevSett { get; set; }
        public int PriceDecimal { get; set; }
        public double SellPrice1 { get; set; }
        public double SellPrice2 { get; set; }
        public double SellPrice3 { get; set; }
        public double SellPrice4 { get; set; }
        public double SellPrice5 { get; set; }
        public string StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public int StopFlag { get; set; }
        public int TodayAmount { get; set; }
        public double UpperLimitPrice { get; set; }
        public double Volumes { get; set; }
        public double GetNotZeroPrice(bool arg0, bool arg1, int buyPriceType, int sellPriceType) { return default; }
        public double GetPrice(bool arg0, bool arg1, int paramTag, int paramTag3) { return default; }
        public void UpdateQuotation(object stockData, global::WELVAVEX.Client.DataCenter.Data.CodeInfo stockCode) { }
    }
}
