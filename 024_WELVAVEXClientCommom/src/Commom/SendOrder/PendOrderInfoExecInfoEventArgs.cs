/*
 * Wraps a single PendOrderInfo so it can be passed as one argument.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.SendOrder
{
    public partial class PendOrderInfoExecInfoEventArgs
    {
        public global::WELVAVEX.Client.Commom.SendOrder.PendOrderInfo PendOrderInfo { get; set; }
    }
}
