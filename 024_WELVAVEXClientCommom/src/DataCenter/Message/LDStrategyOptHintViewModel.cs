using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Message
{
    /// <summary>
    /// The feedback of a strategy grid's operation (StrategyOptHintView): it lists the strategies
    /// and carries the operation out on each: a cancel (StrategyInfo.DoCancel), a refill or a
    /// reversal (the new strategy, StrategyInfo.DoOrder), a cancel and refill (the cancel, then the
    /// new strategy); each reply marks its row (a refusal keeps the server's message) and is counted.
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
            foreach (StrategyInfo strategy in strategyInfos)
            {
                StrategyInfo row = strategy;
                switch (cANCELANDSUPPLEMENT)
                {
                    case StrategyOperType.CANCEL:
                        row.DoCancel((taken, reply) => Cancelled(row, taken));
                        break;
                    case StrategyOperType.CANCELANDSUPPLEMENT:
                        // The rest goes again as a new strategy once the old one is cancelled.
                        row.DoCancel((taken, reply) =>
                        {
                            if (taken)
                            {
                                row.DoOrder((sent, r) => this.CountReply(sent));
                            }
                            else
                            {
                                Cancelled(row, false);
                            }
                        });
                        break;
                    case StrategyOperType.SUPPLEMENT:
                    case StrategyOperType.OPPOSITE:
                    case StrategyOperType.STRIKEOPPOSITE:
                        row.DoOrder((sent, reply) => this.CountReply(sent));
                        break;
                }
            }
        }

        private void Cancelled(StrategyInfo strategy, bool taken)
        {
            strategy.ReturnFlag = taken;
            if (taken)
            {
                strategy.OrderMsg = "策略撤销成功";
            }
            this.CountReply(taken);
        }
    }
}
