/*
 * Vol 1 and Amt 2 match E_Qty_Type's Volume and Amount; SpecialQuantity 100 has no match there.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public enum OrderQtyTypeEnum
    {
        Amt = 2,
        SpecialQuantity = 100,
        Vol = 1,
    }
}
