using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public enum OrderDirEnum
    {
        // An option order's direction: 1 buy, 2 sell (the option command execution screen tests OrderDir == 1 as buy).
        Buy = 1,
        Sell = 2,
    }
}
