/*
 * Backs a confirmation dialog that lists order responses sorted by order id and closes with a true
 * result when the user confirms. A caller passes the responses to ShowOrderInfoRsps, which builds
 * a new OrderInfoRsp from each one and publishes them as a fresh collection. ConfirmCommand then
 * ends the dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.TradingInfo;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using LDsdkDefineEx;
using System.Data;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.GroupTrade.Dialog
{
    public class StockGroupOrderConfirmDlgViewModel : LDWindowViewModel
    {
        public StockGroupOrderConfirmDlgViewModel()
        {
        }
        /// <summary>
        /// 声明一个线程锁，用来保护全局的活跃票据信息，当进行添加，修改，移除操作时会禁止其它线程的访问
        /// </summary>
        private static readonly object orderLock = new object();
        /// <summary>
        /// 票据信息
        /// </summary>
        private ObservableCollection<OrderInfoRsp> stockOrderHints = new ObservableCollection<OrderInfoRsp>();
        public ObservableCollection<OrderInfoRsp> StockOrderHints
        {
            get
            {
                return stockOrderHints;
            }
            set
            {
                SetProperty(ref stockOrderHints, value);
            }

        }

        public DelegateCommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand(DoConfirm);
            }
        }

        private void DoConfirm()
        {
            this.Close(true);
        }

        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfoRsps)
        {

            // The lock object is static, so this call is serialized across every instance of this
            // view model, not just this dialog.
            lock (orderLock)
            {
                StockOrderHints.Clear();
                List<OrderInfoRsp> tps = new List<OrderInfoRsp>();
                foreach (OrderInfoRsp oir in orderInfoRsps)
                {
                    OrderInfoRsp tp = new OrderInfoRsp(oir);
                    tps.Add(tp);
                }
                // Assigning a new collection through the property raises a change notification for
                // the whole list. Rows are ordered ascending by OrderId, and an empty input shows
                // an empty list.
                StockOrderHints = new ObservableCollection<OrderInfoRsp>(tps.OrderBy(p => p.OrderId));
            }
        }
    }
}
