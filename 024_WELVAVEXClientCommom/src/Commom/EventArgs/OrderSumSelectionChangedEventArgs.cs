// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class OrderSumSelectionChangedEventArgs
    {
        public global::WELVAVEX.Client.Commom.Enums.ClientType ClientType { get; set; }
        public global::System.Collections.Generic.List<int> OrderBatchNos { get; set; }
    }
}
