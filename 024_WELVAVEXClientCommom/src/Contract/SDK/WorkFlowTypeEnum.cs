// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.SDK
{
    public enum WorkFlowTypeEnum
    {
        MultIsolation,
        Rzrq,
        TradeCommand,
    }
}
