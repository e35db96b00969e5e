/*
 * Event data that adds MinDate and strategy ids to BaseEventArgs.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class StrategySelectionChangedEventArgs : global::WELVAVEX.Client.Commom.EventArgs.BaseEventArgs
    {
        public int MinDate { get; set; }
        /// <summary>
        /// Starts empty, not null, unless a caller assigns null.
        /// </summary>
        public global::System.Collections.Generic.List<ulong> StrategyIds { get; set; } = new global::System.Collections.Generic.List<ulong>();
    }
}
