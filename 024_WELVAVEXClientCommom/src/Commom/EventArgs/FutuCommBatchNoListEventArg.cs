using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// The command batches selected in the futures command summary, published to the screens that
    /// show their accounts and orders.
    /// </summary>
    public partial class FutuCommBatchNoListEventArg
    {
        public List<int> BatchNoList { get; set; } = new List<int>();
    }
}
