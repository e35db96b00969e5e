/*
 * Carries one trading command as a flat record with no logic. It holds the command's id, dates and
 * times, direction and type, and its command, order, execution, cancel and margin quantities and
 * amounts. It also keeps approval, dispatch and execution statuses and strategy fields. The
 * product, exchange group and asset account it runs under appear as numbers and names, and for the
 * last two also as linked objects. It is marked INotifyDataChanged so grids can take it as their
 * data type.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class CommandData
    {
        public int BeginDate { get; set; }
        public int EndDate { get; set; }
        public int ExchNo { get; set; }
        public string RemarkInfo { get; set; }
        public string StockCode { get; set; }
        public double LimitPrice { get; set; }
        /// <summary>
        /// AcceptOrgTime, CompleteOrgTime, InputDate and InputTime are dynamic, while the other
        /// dates and times are ints; comparisons on the dynamic ones bind at run time.
        /// </summary>
        public dynamic AcceptOrgTime { get; set; }
        public string ApprStatus { get; set; }
        public int AssetAccoNo { get; set; }
        public int AssetAccoType { get; set; }
        /// <summary>
        /// AssetAccount and ExchGroup are object links set apart from AssetAccoNo and ExchGroupNo;
        /// nothing here keeps a number and its object in step.
        /// </summary>
        public AssetAccountData AssetAccount { get; set; }
        public string AssetAccountName { get; set; }
        public int Available { get; set; }
        public int BatchNo { get; set; }
        public int BeginTime { get; set; }
        public double CancelQty { get; set; }
        public dynamic Code { get; set; }
        public int codeNo { get; set; }
        public string ComboCode { get; set; }
        public double CommandAmt { get; set; }
        public int CommandDate { get; set; }
        public string CommandExecutorName { get; set; }
        public ulong CommandId { get; set; }
        public double CommandQty { get; set; }
        public string CommandStatus { get; set; }
        public int CommandTime { get; set; }
        public int CommandType { get; set; }
        public int CommDir { get; set; }
        public int CommExecutor { get; set; }
        public string CommOperWay { get; set; }
        public dynamic CommOpor { get; set; }
        public string CommRemarkInfo { get; set; }
        public int CompleFlag { get; set; }
        public int CompleteDate { get; set; }
        public dynamic CompleteOrgTime { get; set; }
        public int CompleteTime { get; set; }
        public int ContrcDir { get; set; }
        public int DebtType { get; set; }
        public int DispOpor { get; set; }
        public int DispStatus { get; set; }
        public int EndTime { get; set; }
        public ExchGroupData ExchGroup { get; set; }
        public string ExchGroupName { get; set; }
        public int ExchGroupNo { get; set; }
        public double ExecutionAmt { get; set; }
        public double ExecutionAvgPrice { get; set; }
        public double ExecutionQty { get; set; }
        public string ExecutionStatus { get; set; }
        public int ExterCommFlag { get; set; }
        public double FrozenAmt { get; set; }
        public int HedgeType { get; set; }
        public dynamic InputDate { get; set; }
        public dynamic InputTime { get; set; }
        public double MarginCancelQty { get; set; }
        public double MarginCommandQty { get; set; }
        public double MarginOrderQty { get; set; }
        public double NavAsset { get; set; }
        public int No { get; set; }
        public int OperatorNo { get; set; }
        public string OporatorName { get; set; }
        public double OrderQty { get; set; }
        public int PdNo { get; set; }
        public string ProductName { get; set; }
        public int ProductNo { get; set; }
        /// <summary>
        /// RemainQty is a long, unlike the double quantities around it, so assigning a computed
        /// double needs an explicit cast, which truncates.
        /// </summary>
        public long RemainQty { get; set; }
        /// <summary>
        /// strategy_exec_broker, target_strategy_param and target_strategy_type keep snake_case
        /// names, unlike the other members; anything matching members by name sees them as written.
        /// </summary>
        public string strategy_exec_broker { get; set; }
        public double StrategyCaptQty { get; set; }
        public double StrategyOrderQty { get; set; }
        public string target_strategy_param { get; set; }
        public string target_strategy_type { get; set; }
        public int TargetType { get; set; }
        public dynamic ThirdAccInfo { get; set; }
    }
}
