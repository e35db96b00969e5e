using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.PathUtil
{
    /// <summary>
    /// The confirmation before the reverse repo order screen cancels its orders
    /// (BondStockOrderCancelConfirmView): the orders and their number; OK closes it with true
    /// (cancel them), Cancel with false.
    /// </summary>
    public partial class BondStockOrderCancelConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfoRsp> stockOrderHints = new ObservableCollection<OrderInfoRsp>();
        private int totalCount;

        public BondStockOrderCancelConfirmViewModel()
        {
            this.TitilText = "撤单确认";
        }

        public ObservableCollection<OrderInfoRsp> StockOrderHints
        {
            get { return this.stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value); }
        }

        public int TotalCount
        {
            get { return this.totalCount; }
            set { this.SetProperty(ref this.totalCount, value); }
        }

        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderCancelInfoReps, int count)
        {
            this.StockOrderHints = new ObservableCollection<OrderInfoRsp>(orderCancelInfoReps);
            this.TotalCount = count;
        }
    }
}
