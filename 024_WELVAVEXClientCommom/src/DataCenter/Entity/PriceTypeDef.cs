/*
 * Holds the price type numbers for limit and market prices as settable statics.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Entity
{
    public partial class PriceTypeDef
    {
        public static int Limit { get; set; } = 6;
        public static int MarketPrice { get; set; } = 5;
    }
}
