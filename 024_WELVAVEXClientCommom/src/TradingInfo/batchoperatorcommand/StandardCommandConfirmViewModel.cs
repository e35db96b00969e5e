using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WELVAVEX.Client.TradingInfo.batchoperatorcommand
{
    /// <summary>
    /// The confirmation of the standard-account command screen's commands before they are sent:
    /// the commands (one row each, with their error when IsShowErrorInfo), the buy and sell
    /// amounts and their difference, the executor and the command time; OK closes it with true
    /// (send them), Cancel with false.
    /// </summary>
    public partial class StandardCommandConfirmViewModel : BaseOrderHintViewModel
    {
        public dynamic BuyAmt { get; set; }
        public dynamic BuySellDiff { get; set; }
        public dynamic BuySellDiffRate { get; set; }
        public dynamic BuySellPDDiffRate { get; set; }
        public dynamic CommandExecutorName { get; set; }
        public dynamic CommandTime { get; set; }
        public bool IsShowErrorInfo { get; set; }
        public dynamic SellAmt { get; set; }

        /// <summary>The commands the dialog lists (the caller's rows: what the dialog marks, the caller reads).</summary>
        public List<StockCommandInfoRsp> CommandInfos { get; private set; } = new List<StockCommandInfoRsp>();

        /// <summary>The commands as the view's grid lists them.</summary>
        public ObservableCollection<StockCommandInfoRsp> CommandHints { get; private set; } = new ObservableCollection<StockCommandInfoRsp>();

        /// <summary>Shows the commands to be sent, one row each (success and fail counts start at the given values).</summary>
        public void ShowCommandInfoRsps(List<StockCommandInfoRsp> infos, int sucessTotal, int failTotal)
        {
            CommandInfos = infos ?? new List<StockCommandInfoRsp>();
            CommandHints = new ObservableCollection<StockCommandInfoRsp>(CommandInfos);
            SuccessCount = sucessTotal;
            FailCount = failTotal;
            TitilText = "指令下达确认";
        }
    }
}
