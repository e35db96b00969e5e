using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum PositionOperwayType
    {
        // The way of a futures/spot hedging command (comm_oper_way "76"), as its screens compare it.
        FlowDown = 76,
    }
}
