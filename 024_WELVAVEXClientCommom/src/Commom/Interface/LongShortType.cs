using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public enum LongShortType
    {
        // A futures position's long/short type: 1 long, 2 short (as PositionDirection).
        Long = 1,
        Order_long = 1,
        Order_short = 2,
    }
}
