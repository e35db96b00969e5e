using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.CommonView.AccountsGrid
{
    /// <summary>
    /// The quantity types (a quantity type row's Qty_type) that an order-book volume click fills
    /// in: a volume, or an amount in units of ten thousand.
    /// </summary>
    public static class NumericTypeEnum
    {
        public const int Stock_Volume = (int)global::WELVAVEX.Client.Commom.Model.OrderQtyType.Volume;
        public const int Stock_Amount_Wan = (int)global::WELVAVEX.Client.Commom.Model.OrderQtyType.Amount;
    }
}
