// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public enum EnumDirectionType
    {
        ORDERBUY,
        ORDERSELL,
    }
}
