using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public enum EnumTradeStockType
    {
        // Security types 501, 502 and 507, as their names state (507 the option pairing of the switch screens' Define).
        STOCK_TYPE_501 = 501,
        STOCK_TYPE_502 = 502,
        STOCK_TYPE_507 = 507,
    }
}
