using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// The command batches selected in the direct repayment command summary, published to the
    /// screens that show their orders.
    /// </summary>
    public partial class DirectReturnCommandBatchNoListEventArg
    {
        public List<int> BatchNoList { get; set; } = new List<int>();
    }
}
