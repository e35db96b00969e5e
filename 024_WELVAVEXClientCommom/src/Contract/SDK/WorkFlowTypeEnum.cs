using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.SDK
{
    public enum WorkFlowTypeEnum
    {
        // Workflow type 4 (the public-fund flow: the margin command screen's twin branch tests 4) and the node number 3 of the
        // middle-office command flow (the other command screens look up "product-3" in the same branch).
        MultIsolation = 4,
        TradeCommand = 3,
        // No code states a number for these: numbered from 100, so that they match no code a record carries.
        Rzrq = 100,
    }
}
