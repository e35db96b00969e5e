// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public enum HKRateType
    {
        BuySettleRate,
        HKBourseAuction,
        HKPriceRate,
        IndexFuturesMargin,
        SellSettleRate,
        买均价,
        卖均价,
    }
}
