/*
 * Two weight kinds, 1 and 100; 0, the default, has no name.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public enum BasketWeightType
    {
        BasketQty = 1,
        HaveCash = 100,
    }
}
