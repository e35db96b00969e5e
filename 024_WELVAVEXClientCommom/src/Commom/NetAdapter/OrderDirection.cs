// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.NetAdapter
{
    public enum OrderDirection
    {
        Buy,
        CollateralBuy,
        CollateralSell,
        ForcingSell,
        NO,
        Sell,
    }
}
