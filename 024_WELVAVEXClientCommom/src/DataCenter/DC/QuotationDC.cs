using System;
using System.Collections.Generic;
using QuotationData = WELVAVEX.Client.Commom.Extensions.QuotationData;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The quotations as the DC-style screens read them, over QuotationDataCenter's kept
    /// quotations and subscriptions. The wait arguments are the longest the caller would wait
    /// for a quotation from the market server; the kept quotation (or none) is answered at once.
    /// </summary>
    public partial class QuotationDC
    {
        public static global::WELVAVEX.Client.DataCenter.DC.QuotationDC Instance { get; set; } = new QuotationDC();

        private static QuotationDataCenter Center
        {
            get { return QuotationDataCenter.Instance; }
        }

        /// <summary>The latest price of the code (a stock's or a future's), 0 without a quotation.</summary>
        public dynamic GetLastPrice(int exchNo, object stockCode, int waitMilliseconds)
        {
            return GetLastPrice(exchNo, stockCode);
        }

        public double GetLastPrice(object exch_no_in, object stock_code_in)
        {
            QuotationData data = Center.GetLastQuotation(null, exch_no_in, stock_code_in);
            if (data == null)
            {
                return 0;
            }
            if (data.stockData != null)
            {
                return ContractCodeCenter.GetQutationPriceByPriceType(0, data.stockData, data.ExchangeNo);
            }
            return data.futuData != null ? data.futuData.LastPrice : 0;
        }

        public QuotationData GetLastQuotationData(int exchangeNo, string stockCode, int waitMilliseconds)
        {
            return GetLastQuotationData(exchangeNo, stockCode);
        }

        /// <summary>The quotation of the code with this code number (through DataToNoMap), or null.</summary>
        public QuotationData GetLastQuotationData(int stockCodeNo)
        {
            StockCodeInfo code = DataToNoMap.Instance.GetStockCodeByNo(stockCodeNo);
            return code == null ? null : Center.GetLastQuotation(stockCodeNo, code.Exchange_no, code.StockCode);
        }

        /// <summary>
        /// The quotation of the code with this code number, as the order screens ask for it
        /// when a code is picked (GetLastQuotationData(CodeNo, 5000)).
        /// </summary>
        public QuotationData GetLastQuotationData(int stockCodeNo, int waitMilliseconds)
        {
            return GetLastQuotationData(stockCodeNo);
        }

        public QuotationData GetLastQuotationData(int exchange_no, object stockCode)
        {
            return Center.GetLastQuotation(null, exchange_no, stockCode);
        }

        /// <summary>The quotation's price of the price type (see ContractCodeCenter.GetQutationPriceByPriceType).</summary>
        public dynamic GetPriceByType(object quotationData, int priceType)
        {
            var data = quotationData as QuotationData;
            return data == null ? 0 : ContractCodeCenter.GetQutationPriceByPriceType(priceType, data.stockData, data.ExchangeNo);
        }

        /// <summary>The quotation of the code with this code number (through DataToNoMap).</summary>
        public dynamic GetQuotationData(int stockCodeNo)
        {
            StockCodeInfo code = DataToNoMap.Instance.GetStockCodeByNo(stockCodeNo);
            return code == null ? null : Center.GetLastQuotation(stockCodeNo, code.Exchange_no, code.StockCode);
        }

        public dynamic GetQuotationData(int exchange_no, string stockCode)
        {
            return Center.GetLastQuotation(null, exchange_no, stockCode);
        }

        public void RemoveSubQuotation(object subscriber)
        {
            Center.RemoveSubQuotation(subscriber);
        }

        public void SubBatchQuotation(List<SubQuotationCode> subList, object subscriber)
        {
            Center.SubQuotation(subList, subscriber);
        }

        /// <summary>Subscribes the subscriber to these codes in place of the ones it had.</summary>
        public void ResetSubBatchQuotation(List<SubQuotationCode> subList, object subscriber)
        {
            Center.RemoveSubQuotation(subscriber);
            Center.SubQuotation(subList, subscriber);
        }

        public void SubQuotation(int exchangeNo, object code, object subscriber)
        {
            Center.SubQuotation(0, exchangeNo, Convert.ToString(code), subscriber);
        }

        /// <summary>Subscribes the subscriber to the code with this code number in place of the codes it had.</summary>
        public void ResetSubQuotation(object codeNo, object subscriber)
        {
            Center.RemoveSubQuotation(subscriber);
            SubQuotation(codeNo, subscriber);
        }

        /// <summary>Subscribes the subscriber to this exchange's code in place of the codes it had.</summary>
        public void ResetSubQuotation(int exchangeNo, object code, object subscriber)
        {
            Center.RemoveSubQuotation(subscriber);
            SubQuotation(exchangeNo, code, subscriber);
        }

        /// <summary>Subscribes the code with this code number (through DataToNoMap).</summary>
        public void SubQuotation(object codeNo, object subscriber)
        {
            StockCodeInfo code = DataToNoMap.Instance.GetStockCodeByNo(codeNo);
            if (code != null)
            {
                Center.SubQuotation(code.StockCodeNo, code.Exchange_no, code.StockCode, subscriber);
            }
        }
    }
}
