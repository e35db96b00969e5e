using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The rate a screen asks HKRateDC for, in its rate kinds (1 buy, 2 sell, 3 middle): the buy
    /// paths of the order and command inputs name the buy rate, their sell paths the sell rate, and
    /// the centralized command input's sell path asks for kind 3.
    /// </summary>
    public enum HKRateType
    {
        BuySettleRate = 1,
        HKBourseAuction = 1,
        HKPriceRate = 2,
        IndexFuturesMargin = 1,
        SellSettleRate = 2,
        买均价 = 1,
        卖均价 = 2,
    }
}
