/*
 * Shows the outcome of a batch of orders. ShowOrderInfoRsps receives response objects and totals,
 * rebuilds the bound list sorted by OrderId and stores the counts. ConfirmCommand only closes the
 * window with true.
 */
#region Using directives

using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#endregion Using directives

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgReverseCommandTradeConfirmViewModel : ClientPlugin.LDWindowViewModel
    {
        private int failCount;
        private int successCount;

        /// <summary>
        /// FailCount and SuccessCount set their fields directly and raise no change notification,
        /// so a bound view sees new totals only when it reads the properties again.
        /// </summary>
        public int FailCount
        {
            get { return failCount; }
            set { failCount = value; }
        }

        public int SuccessCount
        {
            get { return successCount; }
            set { successCount = value; }
        }

        private string stockCode;
        public string StockCode
        {
            get { return stockCode; }
            set { SetProperty(ref stockCode, value, nameof(StockCode)); }
        }

        private string stockName;
        public string StockName
        {
            get { return stockName; }
            set { SetProperty(ref stockName, value, nameof(StockName)); }
        }

        private string orderPrice;
        public string OrderPrice
        {
            get { return orderPrice; }
            set { SetProperty(ref orderPrice, value, nameof(OrderPrice)); }
        }

        private string orderQty;
        public string OrderQty
        {
            get { return orderQty; }
            set { SetProperty(ref orderQty, value, nameof(OrderQty)); }
        }

        private string orderAmt;
        public string OrderAmt
        {
            get { return orderAmt; }
            set { SetProperty(ref orderAmt, value, nameof(OrderAmt)); }
        }

        private ObservableCollection<OrderInfoRsp> stockOrderHints = new ObservableCollection<OrderInfoRsp>();

        /// <summary>
        /// 账户指令反馈
        /// </summary>
        public ObservableCollection<OrderInfoRsp> StockOrderHints
        {
            get { return stockOrderHints; }
            set { SetProperty(ref stockOrderHints, value, nameof(StockOrderHints)); }
        }

        public DlgReverseCommandTradeConfirmViewModel() : base() { }

        /// <summary>
        /// Each read creates a new DelegateCommand, so the binding does not get one cached
        /// instance.
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(DoConfirm); }
        }

        /// <summary>
        /// The lock object is static, so calls to ShowOrderInfoRsps on different instances of this
        /// dialog also wait for one another.
        /// </summary>
        private static readonly object orderLock = new object();

        private void DoConfirm()
        {
            this.Close(true);
        }


        /// <summary>
        /// Builds a new OrderInfoRsp from each input and sorts them ascending by OrderId; for
        /// example, ids 7, 3, 5 become 3, 5, 7. It then assigns a fresh collection, which raises
        /// the change notification. Clearing the old collection first empties anything still bound
        /// to it. A null list throws when enumerated.
        /// </summary>
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfoRsps, int sucessTotal, int failTotal)
        {
            lock (orderLock)
            {
                StockOrderHints.Clear();
                List<OrderInfoRsp> newOrderInfoRsps = new List<OrderInfoRsp>();
                foreach (var orderInfoRsp in orderInfoRsps)
                {
                    var newRsp = new OrderInfoRsp(orderInfoRsp);
                    newOrderInfoRsps.Add(newRsp);
                }

                FailCount = failTotal;
                SuccessCount = sucessTotal;
                StockOrderHints = new ObservableCollection<OrderInfoRsp>(newOrderInfoRsps.OrderBy(p => p.OrderId));
            }
        }
    }
}
