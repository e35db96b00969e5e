using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Enums
{
    public enum DirectionType
    {
        // A strategy's direction (strategy_dir) as the order directions: 1 buy, 2 sell.
        Buy = 1,
        Sale = 2,
    }
}
