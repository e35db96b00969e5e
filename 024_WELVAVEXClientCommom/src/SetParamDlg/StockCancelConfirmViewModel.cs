using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The confirmation before a cancel (StockCancelConfirmView): the orders and their number;
    /// OK closes it with true (cancel them), Cancel with false.
    /// </summary>
    public partial class StockCancelConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfoRsp> stockOrderHints = new ObservableCollection<OrderInfoRsp>();
        private int totalCount;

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
