using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    public enum BuyZeroDealType
    {
        // The odd-lot settings (buy_zero_deal, sell_zero_deal): 1 round to whole lots, 2 round up (raise to the minimum), any other
        // value (0 unset) drops the odd lot, as the margin command screen reads the same keys.
        Four_Five_Enter = 1,
        One_Enter = 2,
    }
}
