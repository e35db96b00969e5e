/*
 * No explicit numbers, so the members count 0 to 7 in declaration order; inserting or reordering
 * one renumbers the rest.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Exceptions
{
    public enum EnSellAmtType
    {
        交易组净值比例,
        交易组净值比例预留,
        产品净值比例,
        产品净值比例预留,
        产品调整资产比例预留,
        单账户金额,
        可用比例,
        预留金额,
    }
}
