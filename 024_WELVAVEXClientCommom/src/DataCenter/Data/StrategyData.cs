/*
 * Carries one strategy row as settable properties, with no computed members. The row has its ids
 * (StrategyId, OrigStrategyId, RowId, CommId, PrimaryKey), the product, asset account, exchange
 * group and operator numbers, several batch numbers and directions, and the quantities and status
 * strings that readers compare for progress.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class StrategyData
    {
        public int AssetAccoNo { get; set; }
        /// <summary>
        /// Code, ExchNo, StockCode, StrategyDate and StrategyFaildQty are dynamic, so the compiler
        /// checks no member access or conversion on them, and a wrong member name fails only at run
        /// time.
        /// </summary>
        public dynamic Code { get; set; }
        public int CommBatchNo { get; set; }
        public ulong CommId { get; set; }
        public int ExchGroupNo { get; set; }
        public dynamic ExchNo { get; set; }
        public long ExecutionQty { get; set; }
        public int OperatorNo { get; set; }
        public int OrigStrategyId { get; set; }
        public string PrimaryKey { get; set; }
        public int ProductNo { get; set; }
        public ulong RowId { get; set; }
        public dynamic StockCode { get; set; }
        public int StrategyBatchNo { get; set; }
        public ulong StrategyId { get; set; }
        public dynamic StrategyDate { get; set; }
        public string StrategyExecBroker { get; set; }
        public dynamic StrategyFaildQty { get; set; }
        public string StrategyOperWay { get; set; }
        public long StrategyQty { get; set; }
        public string StrategyStatus { get; set; }
        public long StrategyWtdrawQty { get; set; }
        /// <summary>
        /// TargetStrategyParam is typed object, so a reader has to cast it to the parameter type it
        /// expects before reading any field.
        /// </summary>
        public object TargetStrategyParam { get; set; }
        public string TargetStrategyType { get; set; }
        public int BatchNo { get; set; }
        public int Dir { get; set; }
        public int OrderBatchNo { get; set; }
        public int StrategyDir { get; set; }
    }
}
