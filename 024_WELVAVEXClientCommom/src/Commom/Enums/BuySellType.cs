// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum BuySellType
    {
        BuyClose,
        BuyCloseToday,
        BuyOpen,
        LongAimClose,
        SellClose,
        SellCloseToday,
        SellOpen,
        ShortAimClose,
    }
}
