using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public enum DirectionType
    {
        // Order directions as order_dir/contrc_dir carry them: 1 buy, 2 sell; Dir5-Dir8 the directions 5-8 their names state
        // (5 financing buy, 6 lending sell), which the group order confirmation leaves out.
        Buy = 1,
        Dir5 = 5,
        Dir6 = 6,
        Dir7 = 7,
        Dir8 = 8,
        Sell = 2,
    }
}
