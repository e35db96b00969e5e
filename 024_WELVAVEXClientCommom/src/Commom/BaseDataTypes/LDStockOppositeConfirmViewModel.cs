using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.BaseDataTypes
{
    /// <summary>
    /// The confirmation before the order grids' reversal (StockOppositeConfirmView): the reverse
    /// order of each given order that has one (buy 1 and sell 2 swapped; for OrderWay.Stock_Opposite
    /// the order's quantity not cancelled, for Stock_OppositeStrike the traded quantity, at the
    /// order's price), all ticked; OK closes it with true, Cancel with false. GetNewOrderInfo gives
    /// the ticked reverse orders (none: the caller doesn't show the dialog).
    /// </summary>
    public partial class LDStockOppositeConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfo> stockOrderHints = new ObservableCollection<OrderInfo>();
        private int totalCount;

        public LDStockOppositeConfirmViewModel(bool arg0)
        {
            this.TitilText = "订单反向确认";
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

        public void ShowOrderInfoRsps(List<OrderInfo> batchOperatorAward, int arg1, object stock_Opposite)
        {
            bool strike = object.Equals(stock_Opposite, (object)OrderWay.Stock_OppositeStrike);
            if (strike)
            {
                this.TitilText = "成交反向确认";
            }
            var opposites = new List<OrderInfo>();
            foreach (OrderInfo order in batchOperatorAward)
            {
                if (order.Direction != 1 && order.Direction != 2)
                {
                    continue;
                }
                double qty = strike ? order.VolumeTraded : order.VolumeTotalOriginal - order.CancelAmount;
                if (qty <= 0)
                {
                    continue;
                }
                var opposite = new OrderInfo(order);
                opposite.Direction = order.Direction == 1 ? 2 : 1;
                opposite.VolumeTotalOriginal = (long)qty;
                opposite.VolumeTraded = 0;
                opposite.CancelAmount = 0;
                opposite.OrderId = 0;
                opposite.ReturnFlag = false;
                opposite.IsSelected = true;
                opposites.Add(opposite);
            }
            this.StockOrderHints = new ObservableCollection<OrderInfo>(opposites);
            this.TotalCount = opposites.Count;
        }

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
