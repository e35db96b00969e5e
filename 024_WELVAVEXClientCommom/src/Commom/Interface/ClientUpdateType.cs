/*
 * Kinds of client update, numbered 0 (AllRequest) to 5 (Normal) in declared order.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public enum ClientUpdateType
    {
        AllRequest,
        Common,
        CommonAndCalc,
        LastPrice,
        LocalCalc,
        Normal,
    }
}
