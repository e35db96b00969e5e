using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum PriceType
    {
        // The limit price way (price type 1), which the auction limit check is for.
        Slide = 1,
    }
}
