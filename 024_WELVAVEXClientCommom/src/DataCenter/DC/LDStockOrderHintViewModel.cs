using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The feedback of the option screens' send (shown in NewStockOrderHintView when the screen
    /// asks for it): it sends the orders given through the order path (RiskModel: securities orders
    /// when IsStock, otherwise as futures-type orders, which carry the option's contract direction
    /// and hedge type) and lists them, each reply setting its order number or message.
    /// </summary>
    public partial class LDStockOrderHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfo> newStockOrderHints = new ObservableCollection<OrderInfo>();

        /// <summary>
        /// The orders of the send, with their outcome.
        /// </summary>
        public ObservableCollection<OrderInfo> NewStockOrderHints
        {
            get { return this.newStockOrderHints; }
            set { this.SetProperty(ref this.newStockOrderHints, value); }
        }

        public void ShowOrderInfos(List<OrderInfo> sendList, int successCount, int failCount, object arg3)
        {
            this.NewStockOrderHints = new ObservableCollection<OrderInfo>(sendList);
            this.SuccessCount = successCount;
            this.FailCount = failCount;
            if (this.IsStock)
            {
                RiskModel.SendSecuOrders(sendList);
            }
            else
            {
                new RiskModel().FutuOrderConfirm(sendList, null, null, 0, true, null);
            }
        }

        public void ShowOrderInfos(List<OrderInfo> sendList, int successCount, int failCount)
        {
            this.ShowOrderInfos(sendList, successCount, failCount, null);
        }
    }
}
