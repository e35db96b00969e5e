/*
 * Event data that adds three lists of batch numbers, a list of ids, a FreshEnum value and MinDate
 * to BaseEventArgs; no list has an initialiser, so each one is null until it is set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class StrategySumSelectionChangedEventArgs : global::WELVAVEX.Client.Commom.EventArgs.BaseEventArgs
    {
        public global::System.Collections.Generic.List<int> AllStrategyBatchNos { get; set; }
        public global::WELVAVEX.Client.DataCenter.Data.FreshEnum Fresh { get; set; }
        public int MinDate { get; set; }
        public global::System.Collections.Generic.List<int> OrderBatchNos { get; set; }
        public global::System.Collections.Generic.List<int> StrategyBatchNos { get; set; }
        public global::System.Collections.Generic.List<ulong> StrategyIds { get; set; }
    }
}
