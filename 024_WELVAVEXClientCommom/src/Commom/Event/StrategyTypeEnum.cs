/*
 * Two strategy type members, valued 0 and 1 by declaration order.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Event
{
    public enum StrategyTypeEnum
    {
        TYPE_VWAPPlus,
        TYPE_VWAPPlus2,
    }
}
