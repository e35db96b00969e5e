// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public enum OrderPriceType
    {
        Fixed,
        LimitPrice,
        MarketPrice,
        OrderPriceBMK,
        OrderPriceLimited,
    }
}
