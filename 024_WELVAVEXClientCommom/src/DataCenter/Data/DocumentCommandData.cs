/*
 * Carries one document command row as a flat record with no logic. It holds its own id and batch
 * number, and the command, order and strategy it links to through their ids and batch numbers. It
 * also keeps the product, exchange group and asset account by number and name, along with price,
 * quantity, timing, approval, risk-rule and reply fields. It is marked INotifyDataChanged so a
 * grid can take it as its data type.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class DocumentCommandData
    {
        /// <summary>
        /// ActulPrice and LimitPrice are separate doubles, and nothing here ties either of them to
        /// PriceType.
        /// </summary>
        public double ActulPrice { get; set; }
        public string ApprStatus { get; set; }
        public int AssetAccoNo { get; set; }
        public string AssetAccountName { get; set; }
        public int BeginTime { get; set; }
        public dynamic Code { get; set; }
        public int CommandDate { get; set; }
        public ulong CommandId { get; set; }
        public double CommandQty { get; set; }
        public string CommandStatus { get; set; }
        public int CommApprOper { get; set; }
        public string CommApprOperName { get; set; }
        public int CommBatchNo { get; set; }
        public int CommDir { get; set; }
        public int CommExecutor { get; set; }
        public string CommOperWay { get; set; }
        public int CommOpor { get; set; }
        public ulong DocumentCommandId { get; set; }
        public int DocumentCommBatchNo { get; set; }
        public int EndTime { get; set; }
        public string ExchGroupName { get; set; }
        public int ExchGroupNo { get; set; }
        public int ExchNo { get; set; }
        public int IsStrategyPre { get; set; }
        /// <summary>
        /// OperatorNo is dynamic while CommOpor and CommApprOper are ints, so comparisons against
        /// OperatorNo bind at run time.
        /// </summary>
        public dynamic OperatorNo { get; set; }
        public int OrderBatchNo { get; set; }
        public ulong OrderId { get; set; }
        public int PlanTime { get; set; }
        public int PriceType { get; set; }
        public string ProductName { get; set; }
        public int ProductNo { get; set; }
        public string RemarkInfo { get; set; }
        public string RiskRuleAction { get; set; }
        public string RspInfo { get; set; }
        public string StockCode { get; set; }
        public int StrategyBatchNo { get; set; }
        public string StrategyExecBroker { get; set; }
        public ulong StrategyId { get; set; }
        public string StrategyType { get; set; }
        public string TargetStrategyParam { get; set; }
        public int BeginDate { get; set; }
        /// <summary>
        /// Dir sits beside CommDir, and the class keeps both with no rule linking them.
        /// </summary>
        public int Dir { get; set; }
        public int EndDate { get; set; }
        public double LimitPrice { get; set; }
    }
}
