/*
 * Account states: Delete is 0 and Normal is 1, by declaration order.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    public enum AccountStatus
    {
        Delete,
        Normal,
    }
}
