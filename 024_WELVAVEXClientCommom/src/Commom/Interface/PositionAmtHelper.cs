/*
 * Groups profit amounts with the product, group and account they belong to. Only ClosePandl and
 * FloatProfit are typed double, and the rest are dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class PositionAmtHelper
    {
        public dynamic AssetAccoNo { get; set; }
        public double ClosePandl { get; set; }
        public dynamic Exch_group_No { get; set; }
        public dynamic OldClosePandl { get; set; }
        public dynamic PositionProfit { get; set; }
        public dynamic Product_No { get; set; }
        public double FloatProfit { get; set; }
    }
}
