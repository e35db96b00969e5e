// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class QuotationData
    {
        public string Code { get; set; }
        public int ExchangeNo { get; set; }
        public dynamic futuData { get; set; }
        public dynamic stockData { get; set; }
    }
}
