using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public enum TradingStockTypeEnum
    {
        // Security type (StockType) 27, the repurchase codes that the position grids and bond screens leave out.
        RepurchaseStock = 27,
    }
}
