using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A row of the command summaries (per batch or basket), made from and refreshed by its
    /// summary record: a kept batch (SumCommandData, under the names the grids read), or any
    /// other summary record or row, every member under the same name.
    /// </summary>
    public partial class StockCommandSumInfo
    {
        private bool isSelect;
        private EventHandler<CheckedCommandEventArg> isSelectChanged;

        public StockCommandSumInfo(object obj)
        {
            Update(obj);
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

        /// <summary>The check box of the execution screens' summaries; a change reaches the handlers given to AddEventHandler.</summary>
        public bool IsSelect
        {
            get
            {
                return isSelect;
            }
            set
            {
                if (isSelect == value)
                {
                    return;
                }
                SetProperty(ref isSelect, value);
                isSelectChanged?.Invoke(this, new CheckedCommandEventArg());
            }
        }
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

        /// <summary>Has itemIsSelectedChanged told of each change of IsSelect (the row is the sender).</summary>
        public void AddEventHandler(EventHandler<CheckedCommandEventArg> itemIsSelectedChanged)
        {
            isSelectChanged += itemIsSelectedChanged;
        }

        /// <summary>Whether the other row is of the same security, direction and exchange (the rows that may be selected together).</summary>
        public bool Compare(StockCommandSumInfo @select)
        {
            return @select != null && StockCode == @select.StockCode && Command_dir == @select.Command_dir && Exchange_no == @select.Exchange_no;
        }

        /// <summary>
        /// Writes the batch's remark (Remark_Info) on each command of its batch that the desk holds
        /// (tdsecuL.3.7, as a command row's DoModifyRemark); afterModify gets, once every command is
        /// answered, whether all were taken and this row (CommandMsg: the first refusal).
        /// </summary>
        public void DoModify(Action<bool, object> afterModify)
        {
            var commands = CommandDC.Secu.FindAll(p => p.BatchNo == Batch_no && p.CommExecutor == Command_executor);
            if (commands.Count == 0)
            {
                CommandMsg = "无可操作的指令";
                afterModify?.Invoke(false, this);
                return;
            }
            int waiting = commands.Count;
            string refusal = null;
            foreach (CommandData command in commands)
            {
                StockCommandInfo.SendRemark(command.CommandId, Remark_Info, (taken, message) =>
                {
                    bool last;
                    lock (commands)
                    {
                        if (!taken && refusal == null)
                        {
                            refusal = message ?? "";
                        }
                        last = --waiting == 0;
                    }
                    if (last)
                    {
                        CommandMsg = refusal ?? "指令修改成功";
                        afterModify?.Invoke(refusal == null, this);
                    }
                });
            }
        }

        /// <summary>Sets the check box as a screen clears or undoes a selection: the handlers are not told.</summary>
        public void SetIsSelect(bool isSelect)
        {
            SetProperty(ref this.isSelect, isSelect, "IsSelect");
        }

        public void Update(object obj)
        {
            var data = obj as SumCommandData;
            if (data == null)
            {
                global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(obj, this);
                return;
            }
            Batch_no = data.BatchNo;
            Command_executor = data.CommExecutor;
            Command_operator = data.CommOpor;
            Command_Oper_Way = data.CommOperWay;
            Command_qty = data.CommandQty;
            Cancel_qty = data.CancelQty;
            Execution_qty = data.ExecutionQty;
            Command_amt = Convert.ToDouble(data.CommandAmt ?? 0.0);
            Command_status = data.CommandStatus;
            Execution_status = data.ExecutionStatus;
            Command_date = data.CommandDate;
            Command_time = Convert.ToInt32(data.CommandTime ?? 0);
            Limit_price = (int)data.LimitPrice;
            var code = data.Code as CodeData;
            if (code != null && code.CodeInfo != null)
            {
                StockCode = code.CodeInfo.Code;
                StockCodeNo = code.CodeInfo.CodeNo;
                Exchange_no = code.CodeInfo.ExchangeNo;
                StockType = code.CodeInfo.StockType;
            }
        }

        public void UpdateCommandAnaly(object ask_avg_price, object ask_avg_price2, object ask_avg_price3, ulong sum_ask_exec_qty, ulong ask_exec_qty1, ulong ask_exec_qty2, ulong ask_exec_qty3, ulong ask_exec_qty4, ulong weighted_ask_qty, ulong weighted_bid_qty) { }

        /// <summary>
        /// Execution_amt: the executed amount of the batch's commands in the account's currency
        /// (a Hong Kong connect command's at the day's reference rate of its direction).
        /// </summary>
        public void UpdateExecutionAmtHK()
        {
            Execution_amt = Commands().Sum(c => c.ExecutionAmt * HKRateDC.Ins.GetRate(c.ExchNo, (string)null, c.ProductNo, c.CommDir));
            OnPropertyChanged("Execution_amt");
        }

        /// <summary>target_strategy_param and IsAlgorithmCommand: the algorithm parameters of the batch's commands (an algorithm command's batch).</summary>
        public void UpdateStrategyStr()
        {
            target_strategy_param = Commands().Select(c => c.target_strategy_param).FirstOrDefault(p => !string.IsNullOrWhiteSpace(p)) ?? "";
            IsAlgorithmCommand = !string.IsNullOrEmpty(target_strategy_param);
            OnPropertyChanged("target_strategy_param");
        }

        private IList<CommandData> Commands()
        {
            return CommandDC.Secu.FindAll(p => p.BatchNo == Batch_no && p.CommExecutor == Command_executor);
        }
    }
}
