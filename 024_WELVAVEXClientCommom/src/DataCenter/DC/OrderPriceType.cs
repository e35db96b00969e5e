using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// Order price type codes, as the order and strategy rows carry them (an int price_type /
    /// PriceType): 1 a limit price, 2 the price bounded by the strategy's limit (paired with the
    /// strategy's quantity type 2), 3 the benchmark price, 4 the market price.
    /// </summary>
    public static class OrderPriceType
    {
        public const int LimitPrice = 1;
        public const int Fixed = 1;
        public const int OrderPriceLimited = 2;
        public const int OrderPriceBMK = 3;
        public const int MarketPrice = 4;
    }
}
