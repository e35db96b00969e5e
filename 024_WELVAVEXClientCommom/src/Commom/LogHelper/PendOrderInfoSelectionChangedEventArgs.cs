/*
 * Event arguments carrying a list of external numbers, which starts empty rather than null, so
 * handlers can read it without a null check.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.LogHelper
{
    public partial class PendOrderInfoSelectionChangedEventArgs : global::WELVAVEX.Client.Commom.EventArgs.BaseEventArgs
    {
        public global::System.Collections.Generic.List<ulong> ExternalNoList { get; set; } = new global::System.Collections.Generic.List<ulong>();
    }
}
