/*
 * Explicit numbers 3, 11 and 27; the names shared with EnSellAmtType do not share its numbers.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Exceptions
{
    public enum TradeStrategy_Type
    {
        产品净值比例 = 11,
        产品调整资产比例 = 27,
        净资产比例 = 3,
    }
}
