// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.SendOrder
{
    public partial class PendOrderInfo
    {
        public dynamic FunctdsecuL_4_111Model { get; set; }
        public string Order_status { get; set; }
        public ulong ExternalNo { get; set; }
    }
}
