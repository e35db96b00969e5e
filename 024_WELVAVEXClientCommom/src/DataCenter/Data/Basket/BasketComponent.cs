/*
 * Holds one basket constituent as BasketData.GetComs fills it, one per server row.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public partial class BasketComponent
    {
        public int ComposQty { get; set; }
        public double ComposRatio { get; set; }
        public double ReplQty { get; set; }
        public dynamic ReplStockCodeNo { get; set; }
        public int StockCodeNo { get; set; }
    }
}
