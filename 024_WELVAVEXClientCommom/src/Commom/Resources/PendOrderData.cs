// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Resources
{
    public partial class PendOrderData
    {
        public int CommBatchNo { get; set; }
        public string OrderOperWay { get; set; }
        public string PendOrderStatus { get; set; }
        public ulong ExternalNo { get; set; }
    }
}
