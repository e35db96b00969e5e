// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public partial class TotalStockCodeInfo
    {
        public TotalStockCodeInfo(global::WELVAVEX.Client.DataCenter.StockCodeInfo arg0) { }
        public int Exchange_no { get; set; }
        public string StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
    }
}
