/*
 * Only HKB = 2 is named; other exchange numbers cast to unnamed values.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public enum ExchangeEumType
    {
        HKB = 2,
    }
}
