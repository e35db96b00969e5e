/*
 * Numbers the futures price types: Order_Opponent as 1 and Order_Own as 3.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Realize
{
    public enum FutuPriceTypeEnum
    {
        Order_Opponent = 1,
        Order_Own = 3,
    }
}
