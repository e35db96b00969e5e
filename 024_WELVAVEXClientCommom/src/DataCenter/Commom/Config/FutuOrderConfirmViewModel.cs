using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Commom.Config
{
    /// <summary>
    /// The confirmation before the futures command execution screen sends its orders
    /// (FutuOrderConfirmView): the contract, exchange, price, quantity and amount the caller sets,
    /// and the orders about to go (one a chunk and account); OK closes it with true (send), Cancel
    /// with false.
    /// </summary>
    public partial class FutuOrderConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<HintOrderInfo> hintOrderInfos = new ObservableCollection<HintOrderInfo>();

        public FutuOrderConfirmViewModel(bool arg0)
        {
            this.TitilText = "期货下单确认";
            this.IsStock = arg0;
        }

        /// <summary>
        /// The screen's settings (ConfigType) the view reads its focus rule from.
        /// </summary>
        public dynamic CallType { get; set; }
        public string ContrcCode { get; set; }
        public string ContrcName { get; set; }
        public dynamic ExchangeName { get; set; }
        public double OrderAmt { get; set; }
        public string OrderPrice { get; set; }
        public string OrderQty { get; set; }

        /// <summary>
        /// The orders about to go.
        /// </summary>
        public ObservableCollection<HintOrderInfo> HintOrderInfos
        {
            get { return this.hintOrderInfos; }
            set { this.SetProperty(ref this.hintOrderInfos, value); }
        }

        public void SetHintOrderInfo(global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.TradingInfo.HintOrderInfo> orderInfoRsps)
        {
            this.HintOrderInfos = new ObservableCollection<HintOrderInfo>(orderInfoRsps);
        }
    }
}
