// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.DataObject
{
    public enum Side_Type
    {
        Buy,
        Buy_cn,
        Sell,
        Sell_cn,
    }
}
