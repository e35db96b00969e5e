/*
 * Event data that adds one command batch number, held as a long, to BaseEventArgs.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class ExeFutuInvestCommandSumSelectionChangedEventArgs : global::WELVAVEX.Client.Commom.EventArgs.BaseEventArgs
    {
        public long CommandBatchNo { get; set; }
    }
}
