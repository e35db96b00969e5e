// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class StockCommandInfoRsp
    {
        public StockCommandInfoRsp(object item) { }
        public string AccoConcatInfo { get; set; }
        public double After_Hold_nav_ratio { get; set; }
        public string AssetAccoName { get; set; }
        public int AssetAccoNo { get; set; }
        public int Batch_no { get; set; }
        public string ComboCode { get; set; }
        public double Command_amt { get; set; }
        public dynamic Command_amt_rmb { get; set; }
        public int Command_begin_date { get; set; }
        public int Command_begin_time { get; set; }
        public int Command_dir { get; set; }
        public object Command_end_date { get; set; }
        public int Command_end_time { get; set; }
        public object Command_executor { get; set; }
        public ulong Command_id { get; set; }
        public string Command_oper_way { get; set; }
        public dynamic Command_operator { get; set; }
        public dynamic Command_operator_name { get; set; }
        public long Command_qty { get; set; }
        public string CommandMsg { get; set; }
        public int ContrcDir { get; set; }
        public int DocCommandBatchNo { get; set; }
        public ulong DocCommandId { get; set; }
        public dynamic Exch_group_name { get; set; }
        public int Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        public dynamic ExchCrncyType { get; set; }
        public string ExchGroupName { get; set; }
        public object HedgeType { get; set; }
        public double Hold_nav_ratio { get; set; }
        public int InvestBatchNo { get; set; }
        public bool IsError { get; set; }
        public double Limit_price { get; set; }
        public double LimitActualPrice { get; set; }
        public long MinUnit { get; set; }
        public int OperatorID { get; set; }
        public dynamic Order_qty { get; set; }
        public string OrderMsg { get; set; }
        public object Precision { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public string ProductName { get; set; }
        public string Remark_Info { get; set; }
        public bool ReturnFlag { get; set; }
        public string RiskRuleAction { get; set; }
        public int SendID { get; set; }
        public object StockAccount { get; set; }
        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public string StockName { get; set; }
        public string Str_Temp { get; set; }
        public string strategy_exec_broker { get; set; }
        public string target_strategy_param { get; set; }
        public string target_strategy_type { get; set; }
        public event global::System.Func<string, string, string> Comm_Remark_Info;
        public void DoCommand(object arg0) { }
        public bool DoDocCommandSync() { return default; }
        public void DoUpdateDocCommand() { }
    }
}
