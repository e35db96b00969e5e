using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Helper
{
    /// <summary>
    /// The confirmation before a resend of the unfilled part (补单; StockAdditionalConfirmView, and
    /// the strategies' manual intervention, StockManualOrderConfirmView): the rows, all ticked, each
    /// with the price and quantity to send (starting at the row's price and its unfilled
    /// quantity, where the caller set none); OK closes it with true, Cancel with false.
    /// GetNewOrderInfo gives the orders to send.
    /// </summary>
    public partial class LDStockAdditionalConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfo> stockOrderHints = new ObservableCollection<OrderInfo>();
        private int totalCount;
        private string title = "补单确认";

        /// <param name="arg0">true: the strategies' manual intervention.</param>
        public LDStockAdditionalConfirmViewModel(bool arg0)
        {
            this.IsManual = arg0;
            this.TitilText = this.title;
        }

        /// <summary>The strategies' manual intervention (the constructor's argument).</summary>
        public bool IsManual { get; private set; }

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

        /// <summary>The dialog's title (the command grids' "指令补单", the manual intervention's "人工干预").</summary>
        public string Title
        {
            get { return this.title; }
            set
            {
                this.SetProperty(ref this.title, value);
                this.TitilText = value;
            }
        }

        /// <summary>The heading of the number column (the command grids': "指令序号").</summary>
        public string OrderIdFieldName { get; set; } = "订单编号";

        /// <summary>The strategy grids hide the number column.</summary>
        public bool ShowOrderId { get; set; } = true;

        /// <summary>The multi-account and multi-trader clients show the account column.</summary>
        public bool IsNewAccount { get; set; }

        /// <summary>The multi-account client shows the direction column.</summary>
        public bool IsNewDir { get; set; }

        /// <summary>Collapsed for futures orders (no price type).</summary>
        public global::System.Windows.Visibility IsShowPriceType { get; set; }

        public void ShowOrderInfoRsps(List<OrderInfo> additionalList, int arg1)
        {
            foreach (OrderInfo order in additionalList)
            {
                order.IsSelected = true;
                if (order.NewOrderPrice == null)
                {
                    order.NewOrderPrice = order.LimitPrice;
                }
                if (order.NewOrderVolumeForAdditional == 0)
                {
                    order.NewOrderVolumeForAdditional = order.VolumeTotalOriginal - order.VolumeTraded;
                }
            }
            this.StockOrderHints = new ObservableCollection<OrderInfo>(additionalList);
            this.TotalCount = arg1;
        }

        /// <summary>
        /// The orders to send: one new order a ticked row, of its quantity and price to send, in
        /// the row's account, code, direction and batch.
        /// </summary>
        public List<OrderInfo> GetNewOrderInfo()
        {
            return this.StockOrderHints.Where(p => p.IsSelected).Select(p =>
            {
                OrderInfo order = new OrderInfo(p);
                order.OrderId = 0;
                order.VolumeTotalOriginal = (long)p.NewOrderVolumeForAdditional;
                order.VolumeTraded = 0;
                order.LimitPrice = p.NewOrderPrice ?? p.LimitPrice;
                order.ReturnFlag = false;
                return order;
            }).ToList();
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
