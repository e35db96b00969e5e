/*
 * Several names share one number: Volume and QTY_DATE are both 1, and Amount and QTY_MONEY are
 * both 2. Converting 1 or 2 back to a name can't tell these apart.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum OrderQtyType
    {
        Amount = 2,
        Bond_ConvertAmount = 100,
        Bond_PriceAmount = 101,
        ConvertibleBondAmount = 102,
        FAST_INPUT = 103,
        ProductNetAssetValueAmount = 104,
        ProductNetAssetValuePercent = 11,
        QTY_DATE = 1,
        QTY_MONEY = 2,
        QTY_PC = 105,
        QTY_PRO = 3,
        QYT_INTEREST_PROPORTION = 4,
        StockSellAll = 106,
        Volume = 1,
    }
}
