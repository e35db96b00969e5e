using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.BaseDataTypes
{
    /// <summary>
    /// The two reversals of the order grids' batches (BaseOrderViewModelEx.OppositeSumOrder and
    /// OppositeSumStrike), handed to the reversal dialogs: an order's reversal sends the opposite
    /// direction for the order's quantity not cancelled, a trade's reversal for the traded quantity.
    /// No code names their values: chosen here.
    /// </summary>
    public partial class OrderWay
    {
        public static dynamic Stock_Opposite { get; set; } = "order";
        public static dynamic Stock_OppositeStrike { get; set; } = "strike";
    }
}
