// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Realize
{
    public enum BuySellDirection
    {
        Order_buy,
        Order_sell,
    }
}
