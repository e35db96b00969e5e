/*
 * Two sides, numbered by declaration order: Buy 0, Sell 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Utilities
{
    public enum MonitorType
    {
        Buy,
        Sell,
    }
}
