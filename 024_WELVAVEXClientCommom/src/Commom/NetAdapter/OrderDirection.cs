/*
 * Order directions. NO is 0 and also the default, and the collateral and forcing values start at
 * 100.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.NetAdapter
{
    public enum OrderDirection
    {
        Buy = 1,
        CollateralBuy = 100,
        CollateralSell = 101,
        ForcingSell = 102,
        NO = 0,
        Sell = 2,
    }
}
