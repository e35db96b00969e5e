// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ViewModel
{
    public enum EntrustDirectionEnum
    {
        Buy_Unguaranteed,
        HKHQBuy,
        HKHQBuyMain,
        HKHQSell,
        RZRQBuy,
        RZRQSell,
        RZRQSpecialBuy,
        Sell_Unguaranteed,
    }
}
