using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A command as a send dialog lists it with the outcome of its request (OrderMsg,
    /// ReturnFlag): it starts as the command row or kept command it was made from (StockCommandInfo(object)).
    /// </summary>
    public partial class StockCommandInfoRsp : StockCommandInfo
    {
        public StockCommandInfoRsp()
        {
        }

        public StockCommandInfoRsp(object item)
            : base(item)
        {
        }

        public double After_Hold_nav_ratio { get; set; }
        public dynamic Command_amt_rmb { get; set; }
        public dynamic Command_operator_name { get; set; }
        public int ContrcDir { get; set; }
        public int DocCommandBatchNo { get; set; }
        public ulong DocCommandId { get; set; }
        public dynamic ExchCrncyType { get; set; }
        public int HedgeType { get; set; }
        public double Hold_nav_ratio { get; set; }
        public int InvestBatchNo { get; set; }
        public bool IsError { get; set; }
        public string OrderMsg { get; set; }
        public string RiskRuleAction { get; set; }
        public int SendID { get; set; }
        public object StockAccount { get; set; }
        public string strategy_exec_broker { get; set; }
        public string target_strategy_param { get; set; }
        public string target_strategy_type { get; set; }
        /// <summary>
        /// Issues this command (tdsecuL.3.1) without asking; its reply sets Command_id, ReturnFlag
        /// and OrderMsg, then afterCommand, when it is an Action&lt;bool, object&gt;, gets the
        /// outcome and this command.
        /// </summary>
        public void DoCommand(object arg0)
        {
            var afterCommand = arg0 as Action<bool, object>;
            global::WELVAVEX.Client.DataCenter.RiskModel.SendCommands(new List<StockCommandInfoRsp> { this },
                info => afterCommand?.Invoke(info.ReturnFlag, info));
        }

        /// <summary>
        /// The document-command screen's send of this command, waiting for the reply: true when it
        /// was taken (Command_id set). Then the document command it came from gets its number
        /// (DoUpdateDocCommand).
        /// </summary>
        public bool DoDocCommandSync()
        {
            bool taken = global::WELVAVEX.Client.DataCenter.RiskModel.SendCommandSync(this);
            DoUpdateDocCommand();
            return taken;
        }

        /// <summary>
        /// The document-command screen's send of this command (as DoCommand); once it is answered,
        /// the document command it came from gets its number (DoUpdateDocCommand).
        /// </summary>
        public void DoDocCommand()
        {
            DoCommand(new Action<bool, object>((ok, info) => DoUpdateDocCommand()));
        }

        public string CompliRulesRemark { get; set; }
        public bool HasError { get; set; }

        /// <summary>Whether the document-command screen sends this command (a flag here, unlike the grid's int).</summary>
        public new bool NeedSend { get; set; }

        /// <summary>
        /// Writes this command's outcome to the document command it came from (DocCommandId,
        /// tdsecuL.3.86): its number and batch, the risk trial's action and remark, and its
        /// message; what this row doesn't carry stays as the document command has it.
        /// </summary>
        public void DoUpdateDocCommand()
        {
            global::WELVAVEX.Client.DataCenter.DC.DocumentCommandDC.SendUpdate(DocCommandId, req =>
            {
                if (Command_id != 0)
                {
                    req.comm_id = Command_id;
                }
                if (Batch_no != 0)
                {
                    req.comm_batch_no = (int)Batch_no;
                }
                if (!string.IsNullOrEmpty(RiskRuleAction))
                {
                    req.risk_rule_action = RiskRuleAction;
                }
                if (!string.IsNullOrEmpty(CompliRulesRemark))
                {
                    req.remark_info = CompliRulesRemark;
                }
                if (!string.IsNullOrEmpty(OrderMsg))
                {
                    req.rsp_info = OrderMsg;
                }
            });
        }
    }
}
