using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public enum ZeroDealType
    {
        // The odd-lot settings (buy_zero_deal, sell_zero_deal): 1 round to whole lots, 2 round up (raise to the minimum), any other
        // value (0 unset) drops the odd lot, as the margin command screen reads the same keys.
        CONFIRM_BUY = 2,
        NON_FRACTIONAL_BROKERAGE = 1,
    }
}
