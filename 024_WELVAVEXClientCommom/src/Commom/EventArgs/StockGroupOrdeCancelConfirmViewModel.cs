using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// The confirmation before the group trade screens' cancel (StockGroupOrdeCancelConfirmView):
    /// the orders and their number; OK closes it with true (cancel them), Cancel with false.
    /// </summary>
    public partial class StockGroupOrdeCancelConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfoRsp> stockOrderHints = new ObservableCollection<OrderInfoRsp>();
        private int totalCount;

        public StockGroupOrdeCancelConfirmViewModel()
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

        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderCancelInfoReps, int arg1)
        {
            this.StockOrderHints = new ObservableCollection<OrderInfoRsp>(orderCancelInfoReps);
            this.TotalCount = arg1;
        }
    }
}
