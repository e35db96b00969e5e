// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class ExeCommandSumSelectionChangedEventArgs
    {
        public global::WELVAVEX.Client.Commom.EventArgs._clientType ClientType { get; set; }
        public global::System.Collections.Generic.List<int> CommandBatchNos { get; set; }
    }
}
