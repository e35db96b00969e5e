/*
 * Carries one order's fields as a flat set of settable properties: account, exchange group,
 * product and exchange numbers, code, directions, limit price, quantities and amounts, links to
 * its command and strategy, and status.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class OrderData
    {
        public int AssetAccoNo { get; set; }
        public int BatchNo { get; set; }
        /// <summary>
        /// Properties typed dynamic take whatever value is assigned; member access and arithmetic
        /// on them bind at runtime, so a type mismatch throws then instead of failing to compile.
        /// </summary>
        public dynamic CancelQty { get; set; }
        public dynamic Code { get; set; }
        public int CommandBatchNo { get; set; }
        public dynamic CommandId { get; set; }
        public dynamic ContrcDir { get; set; }
        public int ExchGroupNo { get; set; }
        public dynamic ExecutionAmt { get; set; }
        public dynamic ExecutionQty { get; set; }
        public ulong ExternalNo { get; set; }
        public double LimitPrice { get; set; }
        public int OperatorNo { get; set; }
        public dynamic OrderDir { get; set; }
        public dynamic OrderId { get; set; }
        public string OrderOperWay { get; set; }
        public dynamic OrderQty { get; set; }
        public int ProductNo { get; set; }
        public string Status { get; set; }
        public ulong StrategyId { get; set; }
        public string StockCode { get; set; }
        public int ExchNo { get; set; }
    }
}
