// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class OrderSumSelectionChangedEventArgs
    {
        public global::WELVAVEX.Client.Commom.EventArgs._clientType ClientType { get; set; }
        public global::System.Collections.Generic.List<int> OrderBatchNos { get; set; }
    }
}
