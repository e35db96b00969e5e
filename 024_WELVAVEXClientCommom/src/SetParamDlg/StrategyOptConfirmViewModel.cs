using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The confirmation before a strategy operation on the T0 mother orders (StrategyOptConfirmView):
    /// the strategies, all of them chosen (SelectedStockOrderHints); OK closes it with true, Cancel
    /// with false.
    /// </summary>
    public partial class StrategyOptConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<MotherOrderModel> stockOrderHints = new ObservableCollection<MotherOrderModel>();

        public StrategyOptConfirmViewModel(bool arg0) { }

        /// <summary>
        /// The dialog's title, as the caller sets it.
        /// </summary>
        public string HeadText
        {
            get { return this.TitilText; }
            set { this.TitilText = value; }
        }

        public ObservableCollection<MotherOrderModel> StockOrderHints
        {
            get { return this.stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value); }
        }

        /// <summary>
        /// The strategies the operation is for.
        /// </summary>
        public List<MotherOrderModel> SelectedStockOrderHints { get; set; }

        public void ShowOrderInfoRsps(List<MotherOrderModel> strategyOptInfos)
        {
            this.StockOrderHints = new ObservableCollection<MotherOrderModel>(strategyOptInfos);
            this.SelectedStockOrderHints = new List<MotherOrderModel>(strategyOptInfos);
        }
    }
}
