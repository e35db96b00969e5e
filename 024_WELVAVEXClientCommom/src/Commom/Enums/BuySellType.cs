/*
 * Eight buy/sell kinds valued 1 to 8: buys are 1-3, sells 4-6, aim-close 7 and 8.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum BuySellType
    {
        BuyClose = 2,
        BuyCloseToday = 3,
        BuyOpen = 1,
        LongAimClose = 7,
        SellClose = 5,
        SellCloseToday = 6,
        SellOpen = 4,
        ShortAimClose = 8,
    }
}
