/*
 * Event data that adds a list of CommInfo entries to BaseEventArgs; the list has no initialiser,
 * so it stays null until set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class CommandSumSelectionChangedEventArgs : global::WELVAVEX.Client.Commom.EventArgs.BaseEventArgs
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.CommInfo> CommandInfos { get; set; }
    }
}
