using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// The feedback of the order screens' algorithmic strategies (LDArithmeticHintView, shown when
    /// the screen asks for it): after the risk trial it sends the strategies the trial let through
    /// (NeedSend; StrategyInfo.DoOrder), lists them all, marks each reply's row (its id, or the
    /// server's message) and counts it; a stopped strategy keeps the trial's message and counts
    /// as failed.
    /// </summary>
    public partial class LDArithmeticHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<StrategyInfo> strategyInfos = new ObservableCollection<StrategyInfo>();

        public ObservableCollection<StrategyInfo> StrategyInfos
        {
            get { return this.strategyInfos; }
            set { this.SetProperty(ref this.strategyInfos, value); }
        }

        public void ShowInfos(List<StrategyInfo> confirmList)
        {
            this.StrategyInfos = new ObservableCollection<StrategyInfo>(confirmList);
            this.SuccessCount = 0;
            this.FailCount = 0;
            foreach (StrategyInfo strategy in confirmList)
            {
                if (!strategy.NeedSend)
                {
                    this.CountReply(false);
                    continue;
                }
                strategy.AddDoOrderLog();
                strategy.DoOrder((sent, row) =>
                {
                    this.ShowOutcome(strategy);
                    this.CountReply(sent);
                });
            }
        }

        /// <summary>Shows a row's new outcome (the row's id and message don't notify): its place in the list is set anew.</summary>
        private void ShowOutcome(StrategyInfo strategy)
        {
            Dispatcher.BeginInvoke(() =>
            {
                int i = this.StrategyInfos.IndexOf(strategy);
                if (i >= 0)
                {
                    this.StrategyInfos[i] = strategy;
                }
            });
        }
    }
}
