/*
 * Bond price kinds: Clean is code 1, Full is code 2.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.CodeCenter
{
    public enum BondPriceType
    {
        Clean = 1,
        Full = 2,
    }
}
