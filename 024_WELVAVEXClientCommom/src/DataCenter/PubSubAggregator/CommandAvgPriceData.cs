/*
 * Carries a command's ask-side average prices and executed quantities under its CommandId; every
 * member except CommandId is dynamic, so its type is set only by what gets assigned at runtime.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.PubSubAggregator
{
    public partial class CommandAvgPriceData
    {
        public dynamic AskAvgPrice1 { get; set; }
        public dynamic AskAvgPrice2 { get; set; }
        public dynamic AskAvgPrice3 { get; set; }
        public dynamic AskExecQty { get; set; }
        public dynamic AskExecQty1 { get; set; }
        public dynamic AskExecQty2 { get; set; }
        public dynamic AskExecQty3 { get; set; }
        public dynamic AskExecQty4 { get; set; }
        public dynamic AskExecQty5 { get; set; }
        public dynamic AskExecQty6 { get; set; }
        public dynamic CommandBatchNo { get; set; }
        public ulong CommandId { get; set; }
    }
}
