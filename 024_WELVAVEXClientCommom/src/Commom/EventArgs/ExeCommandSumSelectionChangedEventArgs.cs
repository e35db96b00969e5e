/*
 * Carries the selected command batch numbers with the inherited ClientType; the list starts empty
 * rather than null, so subscribers can enumerate it at once.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ExeCommandSumSelectionChangedEventArgs : global::WELVAVEX.Client.Commom.EventArgs.BaseEventArgs
    {
        public global::System.Collections.Generic.List<int> CommandBatchNos { get; set; } = new global::System.Collections.Generic.List<int>();
    }
}
