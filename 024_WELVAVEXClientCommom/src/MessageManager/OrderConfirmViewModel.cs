using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// The confirmation before an order screen sends (OrderConfirmView): the code, price, quantity
    /// and amount the caller sets, and the orders about to go; OK closes it with true (send),
    /// Cancel with false.
    /// </summary>
    public partial class OrderConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfoRsp> stockOrderHints = new ObservableCollection<OrderInfoRsp>();
        private object isFutuShow;

        public OrderConfirmViewModel(bool arg0) { }

        /// <summary>
        /// The screen's settings (ConfigType) the view reads its focus rule from.
        /// </summary>
        public dynamic CallType { get; set; }
        public string CodeContent { get; set; } = "证券代码";
        public string CodeNameContent { get; set; } = "证券名称";
        public dynamic ExchangeName { get; set; }
        public dynamic HedgeType { get; set; }
        public bool IsFutu { get; set; }

        /// <summary>
        /// Whether the futures fields show (kept as object so that the class loads without WPF).
        /// </summary>
        public global::System.Windows.Visibility IsFutuShow
        {
            get { return this.isFutuShow is global::System.Windows.Visibility shown ? shown : global::System.Windows.Visibility.Collapsed; }
            set { this.isFutuShow = value; }
        }

        public string IsNeedShow { get; set; }
        public double OrderAmt { get; set; }
        public string OrderPrice { get; set; }
        public long OrderQty { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockName { get; set; }

        /// <summary>
        /// The orders about to go.
        /// </summary>
        public ObservableCollection<OrderInfoRsp> StockOrderHints
        {
            get { return this.stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value); }
        }

        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderConfirmInfos, int arg1, int arg2)
        {
            this.StockOrderHints = new ObservableCollection<OrderInfoRsp>(orderConfirmInfos);
            this.SuccessCount = arg1;
            this.FailCount = arg2;
        }

        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfos)
        {
            this.ShowOrderInfoRsps(orderInfos, 0, 0);
        }
    }
}
