using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>One code that a screen asks the quotation center to keep it informed of.</summary>
    public partial class SubQuotationCode
    {
        public SubQuotationCode()
        {
        }

        public SubQuotationCode(object stockInfo)
        {
            var info = stockInfo as StockCodeInfo;
            if (info != null)
            {
                Code = info.StockCode;
                ExchangeNo = info.Exchange_no;
                StockCodeNo = info.StockCodeNo;
            }
        }

        public string Code { get; set; }
        public int ExchangeNo { get; set; }
        public int StockCodeNo { get; set; }
    }
}
