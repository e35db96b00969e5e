using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    /// <summary>A basket constituent's replacement stock: its exchange, code and number (none for no stock).</summary>
    public partial class TotalStockCodeInfo
    {
        public TotalStockCodeInfo(global::WELVAVEX.Client.DataCenter.StockCodeInfo arg0)
        {
            if (arg0 != null)
            {
                Exchange_no = arg0.Exchange_no;
                StockCode = arg0.StockCode;
                StockCodeNo = arg0.StockCodeNo;
            }
        }
        public int Exchange_no { get; set; }
        public string StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
    }
}
