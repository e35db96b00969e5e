using System;

namespace WELVAVEX.Client.Commom.CodeCenter
{
    /// <summary>
    /// A credit account's buy direction, as the int buyDir the order screens pass on: 1 a buy of
    /// collateral, 2 a financed (margin) buy.
    /// </summary>
    public static class TransactionRelationType
    {
        public const int Buy = 1;
        public const int FinancingBuy = 2;
    }
}
