using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Message
{
    /// <summary>
    /// The confirmation before a strategy grid's operation (StrategyOptConfirmView): the
    /// strategies, all of them chosen (SelectedStockOrderHints); OK closes it with true, Cancel
    /// with false.
    /// </summary>
    public partial class LDStrategyOptConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<StrategyInfo> stockOrderHints = new ObservableCollection<StrategyInfo>();

        public LDStrategyOptConfirmViewModel(bool arg0) { }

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

        /// <summary>
        /// The strategies the operation is for.
        /// </summary>
        public List<StrategyInfo> SelectedStockOrderHints { get; set; }

        public void ShowOrderInfoRsps(List<StrategyInfo> operateList)
        {
            this.StockOrderHints = new ObservableCollection<StrategyInfo>(operateList);
            this.SelectedStockOrderHints = new List<StrategyInfo>(operateList);
        }
    }
}
