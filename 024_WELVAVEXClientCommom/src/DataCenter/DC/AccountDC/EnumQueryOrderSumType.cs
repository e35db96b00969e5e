// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC.AccountDC
{
    public enum EnumQueryOrderSumType
    {
        所有订单,
    }
}
