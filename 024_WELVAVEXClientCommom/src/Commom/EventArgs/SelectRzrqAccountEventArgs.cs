/*
 * Carries the selected accounts as AccountBaseInfo entries, a list that is null until set, and the
 * ISCommand and IsNotLinkHold flags, both false by default.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class SelectRzrqAccountEventArgs
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.AccountBaseInfo> AccountInfo { get; set; }
        public bool ISCommand { get; set; }
        public bool IsNotLinkHold { get; set; }
    }
}
