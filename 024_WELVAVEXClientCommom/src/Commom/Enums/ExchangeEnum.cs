using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum ExchangeEnum
    {
        // Exchange numbers (exch_no): 1 Shanghai, 3 the Shanghai-Hong Kong connect, 4 the Shenzhen one (as HKRateDC takes them).
        SSE = 1,
        沪港通 = 3,
        深港通 = 4,
        // No code states a number for these: numbered from 100, so that they match no code a record carries.
        HKsz = 100,
        SHsz,
    }
}
