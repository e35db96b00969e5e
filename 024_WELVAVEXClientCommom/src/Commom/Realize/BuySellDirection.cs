using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Realize
{
    public enum BuySellDirection
    {
        // Order directions as order_dir carries them: 1 buy, 2 sell.
        Order_buy = 1,
        Order_sell = 2,
    }
}
