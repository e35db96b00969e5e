using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.LDproto
{
    public enum StockExchangeType
    {
        // Exchange numbers (exch_no): 1 Shanghai, 2 Shenzhen (the dictionary's exch_no); 3 and 4 the Hong Kong connects, which
        // the switch screens always test together (as the product switch screens test 3 or 4).
        HKGT = 3,
        HSGT = 4,
        上交所 = 1,
        深交所 = 2,
        // No code states a number for these: numbered from 100, so that they match no code a record carries.
        NEEQ = 100,
    }
}
