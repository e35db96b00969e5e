// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public enum PriceType
    {
        BuyOrSale1,
        BuyOrSale2,
        BuyOrSale3,
        BuyOrSale4,
        BuyOrSale5,
        FiveLevelPriceRelativelyImmediateDealRestToCancel,
        HSA_OPT_LIMITPRICE,
        LastPrice,
        LimitPrice,
        OwnBestLimitPrice,
        Sale1OrBuy1,
        Sale2OrBuy2,
        Sale3OrBuy3,
        Sale4OrBuy4,
        Sale5OrBuy5,
        Xian,
    }
}
