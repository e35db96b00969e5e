// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public enum SellZeroDealType
    {
        NotOperate,
        Round,
        Sell_Four_Five_Enter,
        Sell_One_Limit_Enter,
        Up,
    }
}
