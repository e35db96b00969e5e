using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StockCodeInfo
    {
        public double? Cash_capt_days { get; set; }
        public dynamic CurrencyType { get; set; }
        public string Exchange_name { get; set; }
        public int Exchange_no { get; set; }
        public string ImpawnCode { get; set; }
        public int ImpawnCodeNo { get; set; }
        public double ImpawnRatio { get; set; }
        public long MaxQty { get; set; }
        public double MinQty { get; set; }
        public int MinUnit { get; set; }
        public int Precision { get; set; }
        public string Qty_Unit { get; set; }
        public double Step_price { get; set; }
        public string StockCode { get; set; }
        /// <summary>The code and the name, as the basket screens' messages name a stock.</summary>
        public string StockCodeAndStockName
        {
            get { return StockCode + " " + StockName; }
        }
        public int StockCodeNo { get; set; }
        public string StockName { get; set; }
        public int StockType { get; set; }
        public string StopStatus { get; set; }

        /// <summary>The code and its name, as the code boxes list and search them.</summary>
        public override string ToString()
        {
            return StockCodeAndStockName;
        }
    }
}
