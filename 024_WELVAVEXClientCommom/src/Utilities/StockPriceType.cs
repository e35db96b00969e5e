using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Utilities
{
    public enum StockPriceType
    {
        // Spot price types: 1-5 sell five .. sell one, 6 the last price, 7-11 buy one .. buy five, 12 the quote (the sibling
        // spot screens list these numbers with the same names; the hedging order screen selects 12 as the quote by default).
        BestPrice = 12,
        BP1 = 7,
        BP2 = 8,
        BP3 = 9,
        BP4 = 10,
        BP5 = 11,
        FirstPhase = 5,
        FivePhase = 1,
        FourPhase = 2,
        NewestPrice = 6,
        SecondPhase = 4,
        ThreePhase = 3,
    }
}
