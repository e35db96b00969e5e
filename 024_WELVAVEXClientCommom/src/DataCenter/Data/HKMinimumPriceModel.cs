/*
 * Gives a price band from begin_price to end_price, with its step_price and a dynamic stock_type.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class HKMinimumPriceModel
    {
        public double begin_price { get; set; }
        public double end_price { get; set; }
        public double step_price { get; set; }
        public dynamic stock_type { get; set; }
    }
}
