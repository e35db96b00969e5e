using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs.Arguments
{
    public enum LngShortType
    {
        // A futures position's long/short type: 1 long, 2 short (as PositionDirection).
        LONG = 1,
        SHORT = 2,
    }
}
