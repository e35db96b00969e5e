using System;
using System.Collections.Generic;
using System.Threading;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// Hands out the business numbers (order, command, strategy batches …) that the desks put
    /// on their requests: each call gives a number not given before in this run, starting from
    /// the time of day (hhmmss × 1000) so that a restart later the same day does not repeat
    /// earlier numbers.
    /// </summary>
    public partial class CommomDC
    {
        private int lastNo = int.Parse(DateTime.Now.ToString("HHmmss")) * 1000;

        public static CommomDC Ins { get; set; } = new CommomDC();

        public int GetBizBatchNo(BizNoType type)
        {
            return Interlocked.Increment(ref lastNo);
        }
    }
}
