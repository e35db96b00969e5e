using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public enum SellZeroDealType
    {
        // The odd-lot settings (buy_zero_deal, sell_zero_deal): 1 round to whole lots, 2 round up (raise to the minimum), any other
        // value (0 unset) drops the odd lot, as the margin command screen reads the same keys.
        NotOperate = 0,
        Round = 1,
        Sell_Four_Five_Enter = 1,
        Sell_One_Limit_Enter = 2,
        Up = 2,
    }
}
