// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum OrderQtyType
    {
        Amount,
        Bond_ConvertAmount,
        Bond_PriceAmount,
        ConvertibleBondAmount,
        FAST_INPUT,
        ProductNetAssetValueAmount,
        ProductNetAssetValuePercent,
        QTY_DATE,
        QTY_MONEY,
        QTY_PC,
        QTY_PRO,
        QYT_INTEREST_PROPORTION,
        StockSellAll,
        Volume,
    }
}
