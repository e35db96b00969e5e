/*
 * Quantity types whose names end in their numbers; QtyType_Amt and 绝对数量_1 both equal 1, and
 * QtyType_Mny and 绝对金额_2 both equal 2.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum QtyTypeEnum
    {
        QtyType_Amt = 1,
        QtyType_Mny = 2,
        交易组净值比例_3 = 3,
        交易组昨日估值净值比例_9 = 9,
        交易组昨日净值比例_8 = 8,
        产品净值比例_11 = 11,
        产品昨日估值净值比例_10 = 10,
        保证金产品净值比例_25 = 25,
        可用比例_5 = 5,
        合约价值产品净值比例_26 = 26,
        持仓比例_4 = 4,
        绝对保证金_14 = 14,
        绝对数量_1 = 1,
        绝对金额_2 = 2,
    }
}
