/*
 * A task record for an operator. It holds execution and completion dates and times as ints, mark
 * texts, a menu number, an update count and a delete flag, and is identified by RowId.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class OptTaskInfoModel
    {
        public int BusiMenuNo { get; set; }
        public int CompleDate { get; set; }
        public int CompleTime { get; set; }
        public int ExecDate { get; set; }
        public int ExecTime { get; set; }
        public bool IsDelete { get; set; }
        /// <summary>
        /// Despite its name, this is typed as OptTaskType.
        /// </summary>
        public global::WELVAVEX.Client.Commom.Enums.OptTaskType LogLevel { get; set; }
        public string MarkInfo { get; set; }
        public int OporCoNo { get; set; }
        public int OporNo { get; set; }
        public string RealMakrInfo { get; set; }
        public int RemandTime { get; set; }
        public ulong RowId { get; set; }
        public int UpdateTimes { get; set; }
    }
}
