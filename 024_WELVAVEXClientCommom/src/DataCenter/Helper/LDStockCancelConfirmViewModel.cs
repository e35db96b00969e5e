using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Helper
{
    /// <summary>
    /// The confirmation before the order grids' cancel (StockCancelConfirmView): the orders and
    /// their number; OK closes it with true (cancel them), Cancel with false.
    /// </summary>
    public partial class LDStockCancelConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfo> stockOrderHints = new ObservableCollection<OrderInfo>();
        private int totalCount;

        public ObservableCollection<OrderInfo> StockOrderHints
        {
            get { return this.stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value); }
        }

        public int TotalCount
        {
            get { return this.totalCount; }
            set { this.SetProperty(ref this.totalCount, value); }
        }

        public void ShowOrderInfoRsps(List<OrderInfo> cancelList, int arg1, bool isStock)
        {
            this.StockOrderHints = new ObservableCollection<OrderInfo>(cancelList);
            this.TotalCount = arg1;
            this.IsStock = isStock;
        }
    }
}
