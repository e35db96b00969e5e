// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public enum EnumTradeStockType
    {
        STOCK_TYPE_501,
        STOCK_TYPE_502,
        STOCK_TYPE_507,
    }
}
