using System;

namespace WELVAVEX.Client.Contract.ViewModel
{
    /// <summary>
    /// The margin order screen's directions, in the numbers of DirectionConst: 1 buy and 2 sell
    /// (collateral), 5 financing buy, 6 lending sell and 24 its special-account form, 7 sell to
    /// repay, 8 buy to return and 25 its special-account form.
    /// </summary>
    public enum EntrustDirectionEnum
    {
        Buy_Unguaranteed = 1,
        Sell_Unguaranteed = 2,
        RZRQBuy = 5,
        RZRQSell = 6,
        HKHQSell = 7,
        HKHQBuy = 8,
        RZRQSpecialBuy = 24,
        HKHQBuyMain = 25,
    }
}
