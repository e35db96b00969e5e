using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Helper
{
    /// <summary>
    /// The feedback of the order grids' cancel (StockCancelHintView): it cancels each order given
    /// (OrderInfo.DoCancel) and lists them, each reply marking its row (a refusal keeps the
    /// server's message) and counting it.
    /// </summary>
    public partial class LDStockCancelHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfo> newStockOrderHints = new ObservableCollection<OrderInfo>();

        /// <summary>
        /// The orders being cancelled, with their outcome.
        /// </summary>
        public ObservableCollection<OrderInfo> NewStockOrderHints
        {
            get { return this.newStockOrderHints; }
            set { this.SetProperty(ref this.newStockOrderHints, value); }
        }

        public void ShowOrderInfoRsps(List<OrderInfo> cancelList, int arg1, int arg2)
        {
            this.NewStockOrderHints = new ObservableCollection<OrderInfo>(cancelList);
            this.SuccessCount = arg1;
            this.FailCount = arg2;
            foreach (OrderInfo order in cancelList)
            {
                order.DoCancel((taken, row) =>
                {
                    order.ReturnFlag = taken;
                    if (taken)
                    {
                        order.OrderMsg = "撤单请求发送成功";
                    }
                    this.CountReply(taken);
                });
            }
        }

        public void ShowOrderInfoRsps(List<OrderInfo> cancelList)
        {
            this.ShowOrderInfoRsps(cancelList, 0, 0);
        }
    }
}
