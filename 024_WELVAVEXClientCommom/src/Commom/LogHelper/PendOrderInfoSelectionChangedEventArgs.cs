// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.LogHelper
{
    public partial class PendOrderInfoSelectionChangedEventArgs
    {
        public global::System.Collections.Generic.List<ulong> ExternalNoList { get; set; }
    }
}
