using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Helper
{
    /// <summary>
    /// The confirmation before the order grids' modify (StockModifyConfirmView): the orders, all
    /// ticked, each with its new price and quantity (starting at the order's own), which the
    /// operator edits; OK closes it with true, Cancel with false. GetNewOrderInfo gives the ticked
    /// rows to modify.
    /// </summary>
    public partial class LDStockModifyConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfo> stockOrderHints = new ObservableCollection<OrderInfo>();
        private int totalCount;

        public LDStockModifyConfirmViewModel(bool arg0)
        {
            this.TitilText = "改单确认";
        }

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

        /// <summary>The multi-account and multi-trader clients show the account column.</summary>
        public bool IsNewAccount { get; set; }

        /// <summary>The multi-account client shows the direction column.</summary>
        public bool IsNewDir { get; set; }

        /// <summary>Collapsed for futures orders (no price type).</summary>
        public global::System.Windows.Visibility IsShowPriceType { get; set; }

        public void ShowOrderInfoRsps(List<OrderInfo> modifyOrderList, int arg1)
        {
            foreach (OrderInfo order in modifyOrderList)
            {
                order.IsSelected = true;
                if (order.NewOrderPrice == null)
                {
                    order.NewOrderPrice = order.LimitPrice;
                }
                if (order.NewOrderVolume == 0)
                {
                    order.NewOrderVolume = order.VolumeTotalOriginal;
                }
            }
            this.StockOrderHints = new ObservableCollection<OrderInfo>(modifyOrderList);
            this.TotalCount = arg1;
        }

        /// <summary>
        /// The rows still ticked, with the new price and quantity the operator set.
        /// </summary>
        public List<OrderInfo> GetNewOrderInfo()
        {
            return this.StockOrderHints.Where(p => p.IsSelected).ToList();
        }

        /// <summary>
        /// Called once the dialog is closed; the dialog holds nothing to release (GetNewOrderInfo
        /// is read after it).
        /// </summary>
        public void UnInit()
        {
        }
    }
}
