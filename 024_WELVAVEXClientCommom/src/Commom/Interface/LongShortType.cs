// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public enum LongShortType
    {
        Long,
        Order_long,
        Order_short,
    }
}
