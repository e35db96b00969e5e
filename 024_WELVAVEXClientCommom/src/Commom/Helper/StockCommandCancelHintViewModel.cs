using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The feedback of a command cancel (StockCommandCancelHintView): it lists the commands,
    /// hands them to the screen's cancel (OnSendCommandInfo), and marks each reply's row
    /// (matched by its command number, the request's StrTag) and counts it.
    /// </summary>
    public partial class StockCommandCancelHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<StockCommandInfoRsp> commandHints = new ObservableCollection<StockCommandInfoRsp>();

        public ObservableCollection<StockCommandInfoRsp> CommandHints
        {
            get { return this.commandHints; }
            set { this.SetProperty(ref this.commandHints, value); }
        }

        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp>> OnSendCommandInfo;

        /// <summary>
        /// A cancel's reply: taken, or the server's message when refused.
        /// </summary>
        public void Instance_OnReceviedCommandCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            StockCommandInfoRsp row = this.CommandHints.FirstOrDefault(p => p.Command_id.ToString() == req.StrTag);
            if (row != null)
            {
                row.ReturnFlag = req.IsSuccess;
                row.OrderMsg = req.IsSuccess ? "指令撤销发送成功" : req.ErrorMessage;
            }
            this.CountReply(req.IsSuccess);
        }

        public void ShowCommandInfoRsps(List<StockCommandInfoRsp> commandCancelInfoReps, int arg1, int arg2)
        {
            this.CommandHints = new ObservableCollection<StockCommandInfoRsp>(commandCancelInfoReps);
            this.SuccessCount = arg1;
            this.FailCount = arg2;
            this.TitilText = "指令撤销反馈";
            this.OnSendCommandInfo?.Invoke(commandCancelInfoReps);
        }
    }
}
