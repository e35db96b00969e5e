// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Realize
{
    public enum FutuPriceTypeEnum
    {
        Order_Opponent,
        Order_Own,
    }
}
