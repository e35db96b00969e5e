using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum ExchangeNoType
    {
        // Exchange numbers (exch_no): 1 Shanghai, 2 Shenzhen (the dictionary's exch_no).
        SHMarket = 1,
        SZMarket = 2,
    }
}
