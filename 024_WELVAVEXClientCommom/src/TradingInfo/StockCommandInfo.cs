/*
 * Holds one command as the command grids show it. It is filled either from a kept command, by
 * mapping each field onto the names the grids bind to, or from any other record, by copying
 * members with matching names. Issuing the command goes through RiskModel.SendCommands on a
 * StockCommandInfoRsp copy, and the reply is written back onto this row. Remark changes and read
 * marks go through RowRequests.Send, tagged with the command id. Selection changes on the base are
 * relayed through OnIsSelectedChanged with this row as the sender.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A command as the command grids show it. Made from, or refreshed by, a command record: a
    /// kept command (CommandData, under the names the grids read), or the data center's
    /// StockCommandInfoModel or FutuCommandInfoModel, or another command row (every member under
    /// the same name).
    /// </summary>
    public partial class StockCommandInfo
    {
        public StockCommandInfo()
        {
            // Both constructors run this, since the object constructor chains here, so every row
            // relays the base selection change with itself as the sender instead of the original
            // sender.
            IsSelected_ChangedHandler += (sender, selected) => OnIsSelectedChanged?.Invoke(this, selected);
        }

        /// <summary>
        /// A CommandData is mapped field by field through Create. Anything else, such as another
        /// command row or a data center model, is copied by matching member names.
        /// </summary>
        public StockCommandInfo(object item)
            : this()
        {
            if (item is CommandData data)
            {
                Create(data);
            }
            else
            {
                global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(item, this);
            }
        }

        /// <summary>
        /// Creating from a kept command and refreshing from one set exactly the same members,
        /// because Create only delegates to Update.
        /// </summary>
        public override void Create(CommandData data)
        {
            Update(data);
        }

        /// <summary>The kept command's values under the names the command grids read.</summary>
        public override void Update(CommandData data)
        {
            Command_id = data.CommandId;
            // Falls back to OperatorNo when CommOpor is null.
            Command_operator = Convert.ToInt32(data.CommOpor ?? data.OperatorNo);
            Command_executor = data.CommExecutor;
            Command_executor_name = data.CommandExecutorName;
            Product_No = data.ProductNo;
            Product_Name = data.ProductName;
            // The product name is written under two names so that a grid bound to either one shows
            // the same value; the exchange group name below is handled the same way.
            ProductName = data.ProductName;
            AssetAccoNo = data.AssetAccoNo;
            AssetAccoName = data.AssetAccountName;
            AssetAccoType = data.AssetAccoType;
            Exch_group_No = data.ExchGroupNo;
            Exch_group_name = data.ExchGroupName;
            ExchGroupName = data.ExchGroupName;
            Exchange_no = data.ExchNo;
            StockCode = data.StockCode;
            var code = data.Code as CodeData;
            // The code number, name and security type are only set when Code is a CodeData with
            // CodeInfo. Otherwise they keep whatever they held before, which on a refresh may be
            // an older command's values.
            if (code != null && code.CodeInfo != null)
            {
                StockCodeNo = code.CodeInfo.CodeNo;
                StockName = code.CodeInfo.Name;
                StockType = code.CodeInfo.StockType;
            }
            ComboCode = data.ComboCode;
            Command_dir = data.CommDir;
            // An explicit cast to long drops any fractional part, so a quantity of 99.6 would
            // become 99.
            Command_qty = (long)data.CommandQty;
            Command_amt = data.CommandAmt;
            Limit_price = data.LimitPrice;
            Command_status = data.CommandStatus;
            Comm_appr_status = data.ApprStatus;
            Comm_comple_flag = data.CompleFlag;
            Execution_status = data.ExecutionStatus;
            Batch_no = data.BatchNo;
            Command_oper_way = data.CommOperWay;
            Exter_comm_flag = data.ExterCommFlag;
            Order_qty = data.OrderQty;
            Execution_qty = data.ExecutionQty;
            Execution_amt = data.ExecutionAmt;
            Execution_price = data.ExecutionAvgPrice;
            Cancel_qty = data.CancelQty;
            Frozen_amt = data.FrozenAmt;
            MarginCommand_qty = data.MarginCommandQty;
            MarginOrder_qty = data.MarginOrderQty;
            MarginCancel_qty = data.MarginCancelQty;
            Strategy_capt_qty = data.StrategyCaptQty;
            Strategy_order_qty = data.StrategyOrderQty;
            Command_date = data.CommandDate;
            Command_time = data.CommandTime;
            Command_begin_date = data.BeginDate;
            Command_begin_time = data.BeginTime;
            Command_end_date = data.EndDate;
            Command_end_time = data.EndTime;
            Command_complete_date = data.CompleteDate;
            Command_complete_time = data.CompleteTime;
            Remark_Info = data.RemarkInfo;
            Comm_Remark_Info = data.CommRemarkInfo;
        }

        public dynamic AccoConcatInfo { get; set; }
        public dynamic AssetAccoName { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public int Avg_Execution_amt { get; set; }
        public long Batch_no { get; set; }
        public dynamic Bond_accr_intrst { get; set; }
        /// <summary>
        /// Update fills Cancel_qty and MarginCancel_qty; it never writes CalcelQty or
        /// MarginCalcelQty.
        /// </summary>
        public long CalcelQty { get; set; }
        public dynamic Cancel_qty { get; set; }
        public string ComboCode { get; set; }
        public dynamic Comm_appr_status { get; set; }
        public dynamic Comm_comple_flag { get; set; }
        public string Comm_Remark_Info { get; set; }
        public double Command_amt { get; set; }
        public int Command_begin_date { get; set; }
        public int Command_begin_time { get; set; }
        public dynamic Command_complete_date { get; set; }
        public dynamic Command_complete_time { get; set; }
        public int Command_dir { get; set; }
        public int Command_end_date { get; set; }
        public int Command_end_time { get; set; }
        public int Command_executor { get; set; }
        public dynamic Command_executor_name { get; set; }
        /// <summary>
        /// Set from the kept command, or from the reply of DoCommand. It is also sent as comm_id
        /// and as StrTag in the remark and read requests.
        /// </summary>
        public ulong Command_id { get; set; }
        public string Command_oper_way { get; set; }
        public int Command_operator { get; set; }
        public long Command_qty { get; set; }
        public string Command_status { get; set; }
        public dynamic CommandidList { get; set; }
        public string CommandMsg { get; set; }
        public dynamic CommandQty { get; set; }
        public dynamic DealRatio { get; set; }
        public string Exch_group_name { get; set; }
        public dynamic Exch_group_No { get; set; }
        public string Exchange_name { get; set; }
        public int Exchange_no { get; set; }
        public dynamic ExchGroupName { get; set; }
        public dynamic Execution_amt { get; set; }
        public double Execution_price { get; set; }
        public double Execution_qty { get; set; }
        public string Execution_status { get; set; }
        public dynamic ExecutionQty { get; set; }
        public int Exter_comm_flag { get; set; }
        public dynamic Frozen_amt { get; set; }
        public bool HideCommand { get; set; }
        public dynamic IncompleteQty { get; set; }
        public bool IsChangeOthers { get; set; }
        public double Limit_price { get; set; }
        public double LimitActualPrice { get; set; }
        public double MarginCalcelQty { get; set; }
        public dynamic MarginCancel_qty { get; set; }
        public dynamic MarginCommand_qty { get; set; }
        public dynamic MarginOrder_qty { get; set; }
        public dynamic MinUnit { get; set; }
        public dynamic ModifyCommand_qty { get; set; }
        public dynamic ModifyLimit_price { get; set; }
        /// <summary>
        /// An int here, but StockCommandInfoRsp hides it with a bool of the same name, so which one
        /// is read depends on the static type of the reference.
        /// </summary>
        public int NeedSend { get; set; }
        public int NewBeginDate { get; set; }
        public int NewBeginTime { get; set; }
        public dynamic NewEndDate { get; set; }
        public int NewEndTime { get; set; }
        /// <summary>
        /// StockModifyCommandInfo hides this with a double property that also carries the price
        /// over to linked rows.
        /// </summary>
        public dynamic NewLimitPrice { get; set; }
        public dynamic OperatorID { get; set; }
        public double Order_qty { get; set; }
        public dynamic Precision { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public dynamic ProductName { get; set; }
        public string Qty_Unit { get; set; }
        public dynamic Remark_Info { get; set; }
        public dynamic sendId { get; set; }
        public dynamic Step_price { get; set; }
        public string StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public string StockName { get; set; }
        public dynamic StockType { get; set; }
        public dynamic Str_Temp { get; set; }
        public double Strategy_capt_qty { get; set; }
        public double Strategy_order_qty { get; set; }
        /// <summary>
        /// Raised only through the relay set up in the parameterless constructor.
        /// </summary>
        public event global::System.Action<global::WELVAVEX.Client.TradingInfo.StockCommandInfo, bool> OnIsSelectedChanged;

        /// <summary>
        /// Issues this command (tdsecuL.3.1) as a command screen's row does (StockCommandInfoRsp.DoCommand);
        /// the reply sets Command_id, ReturnFlag and CommandMsg, then afterCommand gets the outcome
        /// and this row.
        /// </summary>
        public void DoCommand(Action<bool, object> afterCommand)
        {
            // The row is copied by name into a separate StockCommandInfoRsp, because it is not a
            // CommandData. The reply therefore arrives on that copy, and its results must be
            // written back here.
            var command = new StockCommandInfoRsp(this);
            RiskModel.SendCommands(new List<StockCommandInfoRsp> { command }, info =>
            {
                // The command id, flag and message come from the copy the server answered; without
                // these lines this row would keep its old id and message.
                Command_id = info.Command_id;
                ReturnFlag = info.ReturnFlag;
                CommandMsg = info.OrderMsg;
                // The callback gets this grid row, not the StockCommandInfoRsp that was sent.
                afterCommand?.Invoke(info.ReturnFlag, this);
            });
        }

        /// <summary>
        /// Sends this command's remark (Remark_Info) to the server (tdsecuL.3.7, chosen here beside
        /// the command's modify, 3.3); then action gets whether it was taken and this row.
        /// </summary>
        public void DoModifyRemark(Action<bool, object> action)
        {
            // Remark_Info is dynamic, so casting it to object makes Convert.ToString bind
            // statically, and a null remark becomes an empty string.
            SendRemark(Command_id, Convert.ToString((object)Remark_Info), (taken, message) =>
            {
                ReturnFlag = taken;
                // A taken remark shows a fixed success text; a refused one shows the server's
                // message.
                CommandMsg = taken ? "指令修改成功" : message;
                action?.Invoke(taken, this);
            });
        }

        /// <summary>
        /// Marks this command read by its executor (tdsecuL.3.9 with read_flag 1, chosen here); the
        /// grids show it as the command summary's 已读 when the commands reload.
        /// </summary>
        public void DoRead()
        {
            // The request carries the current operator's common fields. read_flag 1 marks the
            // command as read.
            var req = new ReqFunctdsecuL_3_9DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO) { comm_id = Command_id, read_flag = 1 };
            // The command id in text form tags the request so its reply can be tied back to this
            // command.
            req.StrTag = Command_id.ToString();
            RowRequests.Send(req, (r, reply) =>
            {
                // Success leaves the row unchanged and no caller is told; only a failure is kept,
                // as CommandMsg.
                if (!r.IsSuccess)
                {
                    CommandMsg = r.ErrorMessage;
                }
            });
        }

        /// <summary>Sends a command's remark (tdsecuL.3.7); done gets whether it was taken and the refusal's text.</summary>
        internal static void SendRemark(ulong commandId, string remark, Action<bool, string> done)
        {
            // A null remark is sent as an empty string, so the request always carries text.
            var req = new ReqFunctdsecuL_3_7DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO) { comm_id = commandId, remark_info = remark ?? "" };
            req.StrTag = commandId.ToString();
            // Only IsSuccess and ErrorMessage reach done. StockCommandSumInfo.DoModify calls this
            // once per command of a batch and counts the answers.
            RowRequests.Send(req, (r, reply) => done(r.IsSuccess, r.ErrorMessage));
        }

        /// <summary>HideCommand: whether the command's parameters (Comm_Remark_Info) carry 隐藏 = 1, as the external command screens hide a command.</summary>
        public void GetIsHideCommandByRemakInfo()
        {
            // Only the exact text "1" hides the command; any other value read, such as "0", sets
            // HideCommand to false.
            HideCommand = JSONHelper.ReadValueFromJSON("隐藏", Comm_Remark_Info) == "1";
        }

        public void UpdateCommandAnaly(double askAvgPrice1, double askAvgPrice2, double askAvgPrice3, ulong askExecQty, ulong askExecQty1, ulong askExecQty2, ulong askExecQty3, ulong askExecQty4, ulong askExecQty5, ulong askExecQty6) { }

        /// <summary>Sets the check box as a screen clears or undoes a selection: the binding is told, OnIsSelectedChanged is not raised.</summary>
        public void SetIsSelect(bool isSelect)
        {
            MultiChangeIsSelected(isSelect);
        }

        /// <summary>
        /// Members are copied by matching name, as the object constructor does for records other
        /// than CommandData. The method is virtual, so a derived row may replace this copy.
        /// </summary>
        public virtual void Update(global::WELVAVEX.Client.DataCenter.StockCommandInfoModel newInfo)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(newInfo, this);
        }

        /// <summary>
        /// Futures command models are copied onto the row in the same way as stock ones.
        /// </summary>
        public void Update(global::WELVAVEX.Client.DataCenter.FutuCommandInfoModel newInfo)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(newInfo, this);
        }
    }
}
