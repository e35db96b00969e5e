using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public enum EnumDirectionType
    {
        // Order directions as order_dir carries them: 1 buy, 2 sell.
        ORDERBUY = 1,
        ORDERSELL = 2,
    }
}
