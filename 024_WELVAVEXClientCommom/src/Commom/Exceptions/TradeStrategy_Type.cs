// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Exceptions
{
    public enum TradeStrategy_Type
    {
        产品净值比例,
        产品调整资产比例,
        净资产比例,
    }
}
