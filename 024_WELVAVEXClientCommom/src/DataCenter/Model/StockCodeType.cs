// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum StockCodeType
    {
        StockBondEnd,
        StockBondStart,
        StockConvertibleBond,
        StockTrade,
        现券,
    }
}
