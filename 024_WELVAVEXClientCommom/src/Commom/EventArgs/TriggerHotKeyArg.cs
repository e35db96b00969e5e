/*
 * Key event data: the key alone, plus the whole KeyEventArgs, so a handler can also read modifiers
 * or set Handled on the original event.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class TriggerHotKeyArg
    {
        public global::System.Windows.Input.Key Key { get; set; }
        public global::System.Windows.Input.KeyEventArgs KeyEventArgs { get; set; }
    }
}
