/*
 * Plain property bag of order values with no logic; several members are dynamic, so their real
 * types are settled only at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class CopyStockSumCommToDoOrderArgs
    {
        public string AllotType { get; set; }
        public dynamic Command_executor { get; set; }
        public dynamic CommBatchNo { get; set; }
        public int CommDir { get; set; }
        public int ExchNo { get; set; }
        public int GroupId { get; set; }
        public int MenuNo { get; set; }
        public string QtyType { get; set; }
        public dynamic StockCodeNo { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays null rather than reading as zero.
        /// </summary>
        public double? Voluem { get; set; }
        public double LimitPrice { get; set; }
    }
}
