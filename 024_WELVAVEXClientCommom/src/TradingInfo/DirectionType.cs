// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public enum DirectionType
    {
        Buy,
        Dir5,
        Dir6,
        Dir7,
        Dir8,
        Sell,
    }
}
