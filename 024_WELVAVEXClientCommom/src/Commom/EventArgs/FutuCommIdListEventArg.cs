/*
 * Carries a list of ulong command ids, created empty so subscribers get null only if a publisher
 * assigns it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class FutuCommIdListEventArg
    {
        public global::System.Collections.Generic.List<ulong> CommIdList { get; set; } = new global::System.Collections.Generic.List<ulong>();
    }
}
