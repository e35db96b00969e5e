/*
 * Plain record with no logic: mostly dynamic identifiers, a few int and string fields, and two
 * double amounts.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class StrikeData
    {
        public dynamic AssetAccoGroupNo { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public dynamic Code { get; set; }
        public int CommandBatchNo { get; set; }
        public dynamic CommandId { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public int OperatorNo { get; set; }
        public string OperKind { get; set; }
        public dynamic OrderDir { get; set; }
        public dynamic OrderId { get; set; }
        public string OrderOperWay { get; set; }
        public dynamic ProductNo { get; set; }
        /// <summary>
        /// Kept as a plain int; nothing here checks its values.
        /// </summary>
        public int RecordValidFlag { get; set; }
        public dynamic StrikeId { get; set; }
        /// <summary>
        /// Both amounts are doubles; nothing in this class sums or checks them.
        /// </summary>
        public double ExecutionAmt { get; set; }
        public double AllFare { get; set; }
    }
}
