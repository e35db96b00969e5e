// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class SubQuotationCode
    {
        public SubQuotationCode(object stockInfo) { }
        public string Code { get; set; }
        public int ExchangeNo { get; set; }
        public int StockCodeNo { get; set; }
    }
}
