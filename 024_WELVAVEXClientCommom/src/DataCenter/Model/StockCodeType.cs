using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum StockCodeType
    {
        // The bond security types lie from StockBondStart to StockBondEnd, the convertible bond among
        // them (the order screens test a code's stock_type against that range); StockTrade and 现券
        // are the code selection dialog's kinds. No code states the numbers: numbered from 100.
        StockBondStart = 100,
        StockConvertibleBond,
        StockBondEnd = 109,
        StockTrade,
        现券,
    }
}
