/*
 * One quote: a code and exchange number plus stock or futures level data. QuotationExtensions
 * reads NewPrice and PrevClose from the stock data, and LastPrice and PreSettlementPrice from the
 * futures data.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class QuotationData
    {
        public string Code { get; set; }
        public int ExchangeNo { get; set; }
        public global::LDsdkDefineEx.FutuLevelRealTimeData futuData { get; set; }
        public dynamic stockCodeNo { get; set; }
        public global::LDsdkDefineEx.StockLevelRealTimeData stockData { get; set; }
    }
}
