// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Utilities
{
    public enum StockPriceType
    {
        BestPrice,
        BP1,
        BP2,
        BP3,
        BP4,
        BP5,
        FirstPhase,
        FivePhase,
        FourPhase,
        NewestPrice,
        SecondPhase,
        ThreePhase,
    }
}
