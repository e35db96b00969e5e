// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    public enum TradeStrategyStatus
    {
        STATUS_APPROVING,
        STATUS_CANCELED,
        STATUS_PARTSUC,
        STATUS_PARTSUCWD,
        STATUS_PAUSE,
        STATUS_RUN,
        STATUS_STOP,
        STATUS_WITHDRAWED,
    }
}
