// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum InputPriceType
    {
        BestBuy,
        BestSell,
        Floordown,
        Floorup,
        Newest,
        Settlement,
        SpecifiedPrice,
    }
}
