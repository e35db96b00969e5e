// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class ExeFutuInvestCommandSumSelectionChangedEventArgs
    {
        public global::WELVAVEX.Client.Commom.EventArgs._clientType ClientType { get; set; }
        public long CommandBatchNo { get; set; }
    }
}
