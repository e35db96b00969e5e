using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The feedback of a command send in the summary form (LDStockCommandSumHintView): the rows
    /// under the caller's Header with the counts it hands over. The margin command screen shows
    /// its commands once their replies are in; the option command screen hands its commands
    /// (StockCommandInfoRsp) unsent, and they are issued here (tdsecuL.3.1, as a command row's
    /// DoCommand), each reply marking its row and counting it.
    /// </summary>
    public partial class LDStockCommandSumHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<object> commandHints = new ObservableCollection<object>();

        public string Header
        {
            get { return this.TitilText; }
            set { this.TitilText = value; }
        }

        public ObservableCollection<object> CommandHints
        {
            get { return this.commandHints; }
            set { this.SetProperty(ref this.commandHints, value); }
        }

        public void ShowCommandInfos(IEnumerable sendOrderInfos, int sucessCount, int failCount)
        {
            this.CommandHints = new ObservableCollection<object>(sendOrderInfos.Cast<object>());
            this.SuccessCount = sucessCount;
            this.FailCount = failCount;
            List<StockCommandInfoRsp> commands = sendOrderInfos.OfType<StockCommandInfoRsp>().ToList();
            if (commands.Count > 0)
            {
                RiskModel.SendCommands(commands, info =>
                {
                    info.CommandMsg = info.OrderMsg;
                    this.CountReply(info.ReturnFlag);
                });
            }
        }
    }
}
