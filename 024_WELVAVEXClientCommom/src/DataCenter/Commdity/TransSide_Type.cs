using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Commdity
{
    public enum TransSide_Type
    {
        // Command directions and Hong Kong rate kinds: 1 buy, 2 sell (HKRateDC's kinds; the order screens' directions).
        Buy = 1,
        Sell = 2,
    }
}
