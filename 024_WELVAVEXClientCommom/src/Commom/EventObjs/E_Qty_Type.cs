/*
 * Quantity kinds: 1 and 2 match OrderQtyTypeEnum's Vol and Amt, so casts between the two enums
 * keep those names; 28 has no counterpart there.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventObjs
{
    public enum E_Qty_Type
    {
        Amount = 2,
        Proportion = 28,
        Volume = 1,
    }
}
