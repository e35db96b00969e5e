// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ExeCommandSumSelectionChangedEventArgs
    {
        public global::System.Collections.Generic.List<int> CommandBatchNos { get; set; }
    }
}
