/*
 * Strategy operations, numbered from 0 in the listed order: CANCEL is 0 and SUPPLEMENT is 7.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    public enum StrategyOperType
    {
        CANCEL,
        CANCELANDSUPPLEMENT,
        OPPOSITE,
        RESTART,
        STOP,
        STOPANDCANCEL,
        STRIKEOPPOSITE,
        SUPPLEMENT,
    }
}
