// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    public enum BuyZeroDealType
    {
        Four_Five_Enter,
        One_Enter,
    }
}
