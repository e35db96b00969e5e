/*
 * A bond rate type with only ZeroCoupon, fixed at code 3.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.CodeCenter
{
    public enum BondRateType
    {
        ZeroCoupon = 3,
    }
}
