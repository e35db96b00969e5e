/*
 * Carries the selected ulong command ids, as a list that starts empty, and an int OperatorID.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class SelectCommandManagerEventArgs
    {
        public global::System.Collections.Generic.List<ulong> CommandidList { get; set; } = new global::System.Collections.Generic.List<ulong>();
        public int OperatorID { get; set; }
    }
}
