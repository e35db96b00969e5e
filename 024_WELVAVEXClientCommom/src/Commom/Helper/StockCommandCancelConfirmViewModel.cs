using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The confirmation before commands are cancelled (StockCommandCancelConfirmView): the
    /// commands and their number; OK closes it with true (cancel them), Cancel with false.
    /// </summary>
    public partial class StockCommandCancelConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<StockCommandInfoRsp> commandHints = new ObservableCollection<StockCommandInfoRsp>();
        private int totalCount;

        public ObservableCollection<StockCommandInfoRsp> CommandHints
        {
            get { return this.commandHints; }
            set { this.SetProperty(ref this.commandHints, value); }
        }

        public int TotalCount
        {
            get { return this.totalCount; }
            set { this.SetProperty(ref this.totalCount, value); }
        }

        public void ShowOrderInfoRsps(List<StockCommandInfoRsp> commandCancelInfoReps, int arg1)
        {
            this.CommandHints = new ObservableCollection<StockCommandInfoRsp>(commandCancelInfoReps);
            this.TotalCount = arg1;
            this.TitilText = "指令撤销确认";
        }
    }
}
