using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// The confirmation before the order screens send algorithmic strategies
    /// (LDAirthmeticConfirmView): the code, name, exchange, price and total quantity the caller
    /// sets, and the strategies about to go; OK closes it with true (send), Cancel with false.
    /// </summary>
    public partial class LDArithmeticConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<StrategyInfo> strategyInfos = new ObservableCollection<StrategyInfo>();

        public LDArithmeticConfirmViewModel(bool arg0)
        {
            this.TitilText = "算法下达确认";
            this.IsStock = arg0;
        }

        /// <summary>
        /// The screen's settings (ConfigType) the view reads its focus rule from.
        /// </summary>
        public dynamic CallType { get; set; }

        /// <summary>The sub-order split type (quantity or amount) of the ldpassive01 broker, else 0.</summary>
        public int DelegationQtyType { get; set; }
        public string ExchangeName { get; set; }

        /// <summary>Whether the price shows (not for the ldpassive01 broker).</summary>
        public bool IsNeedShow { get; set; }

        /// <summary>Whether the strategies' target holding column shows.</summary>
        public bool IsTargetHoldingAmtShow { get; set; }
        public string OrderPrice { get; set; }
        public dynamic OrderQty { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockName { get; set; }

        /// <summary>
        /// The strategies about to go.
        /// </summary>
        public ObservableCollection<StrategyInfo> StrategyInfos
        {
            get { return this.strategyInfos; }
            set { this.SetProperty(ref this.strategyInfos, value); }
        }

        public void ShowInfos(List<StrategyInfo> confirmList)
        {
            this.StrategyInfos = new ObservableCollection<StrategyInfo>(confirmList);
        }
    }
}
