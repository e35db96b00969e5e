/*
 * One value, MatchOrder, which is 0 and so the default.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.LDproto
{
    public enum AllocationStrategyType
    {
        MatchOrder,
    }
}
