using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A row of the command summaries (per batch or basket), made from and refreshed by its
    /// summary record: every member of the record under the same name.
    /// </summary>
    public partial class StockCommandSumInfo
    {
        public StockCommandSumInfo(object obj)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(obj, this);
        }

        public string acco_concat_info { get; set; }
        public dynamic Asset_acco_name { get; set; }
        public dynamic Asset_type { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public dynamic BasketId { get; set; }
        public dynamic BasketName { get; set; }
        public int Batch_no { get; set; }
        public dynamic Cancel_qty { get; set; }
        public double Command_amt { get; set; }
        public dynamic Command_date { get; set; }
        public int Command_dir { get; set; }
        public dynamic Command_end_date { get; set; }
        public dynamic Command_end_time { get; set; }
        public int Command_executor { get; set; }
        public string Command_Oper_Way { get; set; }
        public dynamic Command_operator { get; set; }
        public dynamic Command_qty { get; set; }
        public string Command_status { get; set; }
        public int Command_time { get; set; }
        public string CommandMsg { get; set; }
        public dynamic Exch_group_name { get; set; }
        public dynamic Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        public dynamic Execution_qty { get; set; }
        public string Execution_status { get; set; }
        public bool IsAlgorithmCommand { get; set; }
        public bool IsSelect { get; set; }
        public double LastPrice { get; set; }
        public int Limit_price { get; set; }
        public dynamic Max_comm_comple_date { get; set; }
        public dynamic Max_comm_comple_time { get; set; }
        public bool NeedHide { get; set; }
        public int OperatorID { get; set; }
        public long Order_qty { get; set; }
        public dynamic Product_Name { get; set; }
        public dynamic Product_No { get; set; }
        public double QueryUpdateTime { get; set; }
        public string ReadFlag { get; set; }
        public double Remaining_qty { get; set; }
        public string Remark_Info { get; set; }
        public ulong Row_Id { get; set; }
        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public dynamic target_strategy_param { get; set; }
        public void AddEventHandler(global::System.EventHandler<global::WELVAVEX.Client.SetParamDlg.CheckedCommandEventArg> itemIsSelectedChanged) { }
        public bool Compare(global::WELVAVEX.Client.TradingInfo.StockCommandSumInfo @select) { return default; }
        public void DoModify(global::System.Action<bool, object> afterModify) { }
        public void SetIsSelect(bool arg0) { }

        public void Update(object obj)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(obj, this);
        }

        public void UpdateCommandAnaly(object ask_avg_price, object ask_avg_price2, object ask_avg_price3, ulong sum_ask_exec_qty, ulong ask_exec_qty1, ulong ask_exec_qty2, ulong ask_exec_qty3, ulong ask_exec_qty4, ulong weighted_ask_qty, ulong weighted_bid_qty) { }
        public void UpdateExecutionAmtHK() { }
        public void UpdateStrategyStr() { }
    }
}
