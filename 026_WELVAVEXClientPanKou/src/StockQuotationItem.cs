// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.PanKou
{
    public partial class StockQuotationItem
    {
        public StockQuotationItem(global::LDsdkDefineEx.StockLevelRealTimeData marketData, global::WELVAVEX.Client.PanKou.StockQuotationItem arg1) { }
        public StockQuotationItem(global::LDsdkDefineEx.StockLevelRealTimeData marketData, global::WELVAVEX.Client.PanKou.StockQuotationItem arg1, bool isBlackBackGroud) { }
    }
}
