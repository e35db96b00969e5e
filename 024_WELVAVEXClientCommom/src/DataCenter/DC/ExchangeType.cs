using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public enum ExchangeType
    {
        // Exchange numbers (exch_no): 1 Shanghai, 14 the Zhengzhou commodity exchange (CZCEExchangeRef).
        CoZC = 14,
        SH = 1,
        沪 = 1,
        // No code states a number for these: numbered from 100, so that they match no code a record carries.
        三板 = 100,
    }
}
