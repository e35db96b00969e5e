/*
 * Enum with one member, MarketPrice_LimitPrice, carrying the value zero.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradandQuery.ViewModel
{
    public enum Is_Syetem_PriceType
    {
        MarketPrice_LimitPrice,
    }
}
