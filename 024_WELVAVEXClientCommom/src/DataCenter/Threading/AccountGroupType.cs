/*
 * Four account group kinds, valued 0 to 3 in declaration order.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public enum AccountGroupType
    {
        COMB,
        IncomeSwap,
        TradeGroup,
        InvestMulti,
    }
}
