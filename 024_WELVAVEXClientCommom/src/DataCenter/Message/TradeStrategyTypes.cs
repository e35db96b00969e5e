// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    public enum TradeStrategyTypes
    {
        TYPE_TWAP,
        TYPE_TWAP3,
        TYPE_VWAP,
        TYPE_VWAP3,
    }
}
