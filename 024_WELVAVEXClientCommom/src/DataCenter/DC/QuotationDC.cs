// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class QuotationDC
    {
        public static global::WELVAVEX.Client.DataCenter.DC.QuotationDC Instance { get; set; }
        public dynamic GetLastPrice(int exchNo, object stockCode, int arg2) { return default; }
        public double GetLastPrice(object exch_no_in, object stock_code_in) { return default; }
        public global::WELVAVEX.Client.Commom.Extensions.QuotationData GetLastQuotationData(int exchangeNo, string stockCode, int arg2) { return default; }
        public global::WELVAVEX.Client.Commom.Extensions.QuotationData GetLastQuotationData(int exchange_no, object stockCode) { return default; }
        public dynamic GetPriceByType(object quotationData, int priceType) { return default; }
        public dynamic GetQuotationData(int stockCodeNo) { return default; }
        public dynamic GetQuotationData(int exchange_no, string stockCode) { return default; }
        public void RemoveSubQuotation(object arg0) { }
        public void SubBatchQuotation(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.SubQuotationCode> subList, object arg1) { }
        public void SubQuotation(int exchangeNo, object code, object arg2) { }
        public void SubQuotation(object codeNo, object arg1) { }
    }
}
