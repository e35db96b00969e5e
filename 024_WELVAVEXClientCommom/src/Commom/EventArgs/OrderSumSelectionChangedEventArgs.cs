/*
 * Carries selected order batch numbers with the inherited ClientType; the list is null until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class OrderSumSelectionChangedEventArgs : global::WELVAVEX.Client.Commom.EventArgs.BaseEventArgs
    {
        public global::System.Collections.Generic.List<int> OrderBatchNos { get; set; }
    }
}
