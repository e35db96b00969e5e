using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A command as a send dialog lists it with the outcome of its request (OrderMsg,
    /// ReturnFlag): it starts as a copy of the command row it was made from.
    /// </summary>
    public partial class StockCommandInfoRsp : StockCommandInfo
    {
        public StockCommandInfoRsp()
        {
        }

        public StockCommandInfoRsp(object item)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(item, this);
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

        /// <summary>The document-command screen's send of this command, waiting for the reply: true when it was taken (Command_id set).</summary>
        public bool DoDocCommandSync()
        {
            return global::WELVAVEX.Client.DataCenter.RiskModel.SendCommandSync(this);
        }

        /// <summary>The document-command screen's send of this command (as DoCommand).</summary>
        public void DoDocCommand()
        {
            DoCommand(null);
        }

        public string CompliRulesRemark { get; set; }
        public bool HasError { get; set; }

        /// <summary>Whether the document-command screen sends this command (a flag here, unlike the grid's int).</summary>
        public new bool NeedSend { get; set; }
        public void DoUpdateDocCommand() { }
    }
}
