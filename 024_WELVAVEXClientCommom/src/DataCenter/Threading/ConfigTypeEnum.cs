// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public enum ConfigTypeEnum
    {
        TradeSumGridView,
        TradeSumGridView_FC,
    }
}
