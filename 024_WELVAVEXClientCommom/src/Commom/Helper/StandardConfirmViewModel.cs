using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The confirmation of the standard-account trade screen's orders before they are sent
    /// (StandardConfirmView): the orders (one row each, with their error when IsShowErrorInfo),
    /// the buy and sell amounts and their difference; OK closes it with true (send them), Cancel
    /// with false.
    /// </summary>
    public partial class StandardConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfoRsp> stockOrderHints = new ObservableCollection<OrderInfoRsp>();

        public dynamic BuyAmt { get; set; }
        public dynamic BuySellDiff { get; set; }
        public dynamic BuySellDiffRate { get; set; }
        public dynamic BuySellPDDiffRate { get; set; }
        public bool IsShowErrorInfo { get; set; }
        public dynamic SellAmt { get; set; }

        /// <summary>The caller's orders (what the dialog marks, the caller reads).</summary>
        public ObservableCollection<OrderInfoRsp> StockOrderHints
        {
            get { return this.stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value); }
        }

        public void ShowOrderInfoRsps(List<OrderInfoRsp> arg0)
        {
            this.StockOrderHints = new ObservableCollection<OrderInfoRsp>(arg0);
            this.TitilText = "订单下达确认";
        }
    }
}
