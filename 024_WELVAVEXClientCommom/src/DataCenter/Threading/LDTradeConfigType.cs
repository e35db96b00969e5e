/*
 * Two configuration kinds, valued 0 and 1 in declaration order.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public enum LDTradeConfigType
    {
        EnumLDTradeConfigType_ProductSwitch,
        EnumLDTradeConfigType_ProductSwitchMonitor,
    }
}
