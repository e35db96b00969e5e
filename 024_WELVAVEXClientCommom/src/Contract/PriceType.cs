using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public enum PriceType
    {
        // Spot price types as the hedging order screen hands them to the order summary (its StockPriceType numbers): 1-5 sell five ..
        // sell one for a buy (the bids for a sell), 6 the last price, 7-11 buy one .. buy five for a buy (the asks for a sell).
        BuyOrSale1 = 1,
        BuyOrSale2 = 2,
        BuyOrSale3 = 3,
        BuyOrSale4 = 4,
        BuyOrSale5 = 5,
        LastPrice = 6,
        Sale1OrBuy1 = 7,
        Sale2OrBuy2 = 8,
        Sale3OrBuy3 = 9,
        Sale4OrBuy4 = 10,
        Sale5OrBuy5 = 11,
        // No code states a number for these: numbered from 100, apart from the stated ones.
        FiveLevelPriceRelativelyImmediateDealRestToCancel = 100,
        HSA_OPT_LIMITPRICE,
        LimitPrice,
        OwnBestLimitPrice,
        Xian,
    }
}
