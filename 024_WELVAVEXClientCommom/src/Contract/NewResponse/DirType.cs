/*
 * No values are given, so BuyClose is 0 through SellOpen 5; reordering renumbers them.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public enum DirType
    {
        BuyClose,
        BuyCloseToday,
        BuyOpen,
        SellClose,
        SellCloseToday,
        SellOpen,
    }
}
