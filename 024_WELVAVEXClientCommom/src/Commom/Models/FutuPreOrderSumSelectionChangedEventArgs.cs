// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Models
{
    public partial class FutuPreOrderSumSelectionChangedEventArgs
    {
        public dynamic ClientType { get; set; }
        public dynamic PreOrderBatchNos { get; set; }
    }
}
