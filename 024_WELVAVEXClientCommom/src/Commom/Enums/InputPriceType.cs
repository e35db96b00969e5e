/*
 * Seven price choices valued 1 to 7; an unset field, 0, matches none.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum InputPriceType
    {
        BestBuy = 1,
        BestSell = 3,
        Floordown = 5,
        Floorup = 6,
        Newest = 4,
        Settlement = 7,
        SpecifiedPrice = 2,
    }
}
