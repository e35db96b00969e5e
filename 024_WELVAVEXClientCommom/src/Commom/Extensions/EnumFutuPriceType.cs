/*
 * Price kinds 1 to 3; an unset field holds the default 0, which has no name.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public enum EnumFutuPriceType
    {
        BUYSELLPRICE = 1,
        NEWPRICE = 2,
        SELLBUYPRICE = 3,
    }
}
