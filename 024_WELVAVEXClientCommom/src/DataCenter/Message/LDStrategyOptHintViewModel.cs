using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Message
{
    /// <summary>
    /// The feedback of a strategy grid's operation (StrategyOptHintView): it lists the strategies
    /// and carries the operation out on each; a cancel (StrategyInfo.DoCancel) marks each reply's
    /// row (a refusal keeps the server's message) and counts it.
    /// </summary>
    public partial class LDStrategyOptHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<StrategyInfo> stockOrderHints = new ObservableCollection<StrategyInfo>();

        /// <summary>
        /// The dialog's title, as the caller sets it.
        /// </summary>
        public string HeadText
        {
            get { return this.TitilText; }
            set { this.TitilText = value; }
        }

        public ObservableCollection<StrategyInfo> StockOrderHints
        {
            get { return this.stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value); }
        }

        public void ShowOrderInfoRsps(List<StrategyInfo> strategyInfos, StrategyOperType cANCELANDSUPPLEMENT)
        {
            this.StockOrderHints = new ObservableCollection<StrategyInfo>(strategyInfos);
            this.SuccessCount = 0;
            this.FailCount = 0;
            if (cANCELANDSUPPLEMENT != StrategyOperType.CANCEL)
            {
                return;
            }
            foreach (StrategyInfo strategy in strategyInfos)
            {
                strategy.DoCancel((taken, row) =>
                {
                    strategy.ReturnFlag = taken;
                    if (taken)
                    {
                        strategy.OrderMsg = "策略撤销成功";
                    }
                    this.CountReply(taken);
                });
            }
        }
    }
}
