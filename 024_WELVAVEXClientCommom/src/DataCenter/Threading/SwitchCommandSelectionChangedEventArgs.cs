/*
 * Event arguments that carry a list of SwitchCommandInfo objects, alongside whatever BaseEventArgs
 * holds.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class SwitchCommandSelectionChangedEventArgs : global::WELVAVEX.Client.Commom.EventArgs.BaseEventArgs
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Threading.SwitchCommandInfo> CommandInfos { get; set; }
    }
}
