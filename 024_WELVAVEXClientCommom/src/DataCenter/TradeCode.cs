// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class TradeCode
    {
        public int Exchange_no { get; set; }
        public string StockAccount { get; set; }
    }
}
