/*
 * Carries a list of int menu ids; the list is null until set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class CloseMenuEventArg
    {
        public global::System.Collections.Generic.List<int> MenuList { get; set; }
    }
}
