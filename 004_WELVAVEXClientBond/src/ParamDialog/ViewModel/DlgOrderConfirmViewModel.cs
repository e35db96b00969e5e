/*
 * Backs the dialog that reports order responses. ShowOrderInfoRsps copies the incoming orders into
 * StockOrderHints, sorted by OrderId, and stores the success and failure totals. It also checks
 * the first order's direction to set IsNeedShow and BolIsNeedShow, which default to "1" and true.
 * ConfirmCommand closes the window by passing true to Close.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using WELVAVEX.Client.TradingInfo;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Mvvm;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    public class DlgOrderConfirmViewModel : LDWindowViewModel
    {
        #region 属性
        /// <summary>
        /// This is a public field, not a notifying property, and it defaults to
        /// ConfigType.STOCK_ORDER_RESULT_CANCEL. Callers can assign it before showing the window.
        /// </summary>
        public ConfigType CallType = ConfigType.STOCK_ORDER_RESULT_CANCEL;  //目前要显示的窗口 1003;
        private ObservableCollection<OrderInfoRsp> stockOrderHints = new ObservableCollection<OrderInfoRsp>();

        /// <summary>
        /// IsNeedShow and BolIsNeedShow move together: "1" with true by default, and "3" with false
        /// once a list whose first order is a buy or sell is shown.
        /// </summary>
        private string _isNeedShow = "1";

        private bool _bolisNeedShow=true;

        private  int failCount;
        /// <summary>
        /// Unlike the other properties, FailCount and SuccessCount set the field directly and raise
        /// no change notification.
        /// </summary>
        public int FailCount
        {
            get { return failCount; }
            set { failCount =value; }
        }

        private int successCount ;
        public int SuccessCount
        {
            get { return successCount; }
            set { successCount = value; }
        }
        private string stockCode;
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {

            get { return stockCode; }
            set { SetProperty(ref stockCode, value, "StockCode"); }
        }
        private string stockName;
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {

            get { return stockName; }
            set { SetProperty(ref stockName, value, "StockName"); }
        }
        private double orderPrice;
        /// <summary>
        /// 委托价格
        /// </summary>
        public double OrderPrice
        {

            get { return orderPrice; }
            set { SetProperty(ref orderPrice, value, "OrderPrice"); }
        }
        private double orderQty;
        /// <summary>
        /// 委托数量
        /// </summary>
        public double OrderQty
        {

            get { return orderQty; }
            set { SetProperty(ref orderQty, value, "OrderQty"); }
        }
        private double orderAmt;
        public double OrderAmt
        {

            get { return orderAmt; }
            set { SetProperty(ref orderAmt, value, "OrderAmt"); }
        }

    
        /// <summary>
        /// 申购或配售明细集合
        /// </summary>
        public ObservableCollection<OrderInfoRsp> StockOrderHints
        {
            get { return stockOrderHints; }
            set { SetProperty(ref stockOrderHints, value, "StockOrderHints"); }
        }

        public string IsNeedShow
        {
            get { return _isNeedShow; }
            set { SetProperty(ref _isNeedShow, value, "IsNeedShow"); }
        }
        public bool BolIsNeedShow
        {
            get { return _bolisNeedShow; }
            set { SetProperty(ref _bolisNeedShow, value, "BolIsNeedShow"); }
        }
        #endregion
        public DlgOrderConfirmViewModel()
        {

        }

        #region 命令

        /// <summary>
        /// 确定命令
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(DoConfirm); }
        }

        #endregion

        #region 命令方法

        private void DoConfirm()
        {
            Close(true);
        }

        #endregion
        /// <summary>
        /// 显示委托回应
        /// </summary>
        /// <param name="orderInfoRsps"></param>
        /// <param name="sucessTotal">委托申购成功总数</param>
        /// <param name="failTotal">委托申购失败总数</param>
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfoRsps, int sucessTotal, int failTotal)
        {
            StockOrderHints.Clear();
            List<OrderInfoRsp> orderInfoRspsSource = new List<OrderInfoRsp>();
            // b is true only on the first pass, so only the first order decides the buttons. For
            // example, directions BUY then another give "3" and false, while another then BUY
            // leaves both unchanged.
            bool b = true;
            foreach (OrderInfoRsp o in orderInfoRsps)
            {

                if (b)
                {
                    if (o.Direction == EntrustDirection.BUY || o.Direction == EntrustDirection.SELL)//这两种不显示确认，取消按钮
                    {
                        // Nothing here sets the values back to "1" and true. Once a call switches
                        // them, a later call whose first order has another direction keeps "3" and
                        // false, and an empty list changes neither.
                        IsNeedShow = "3";
                        BolIsNeedShow = false;
                    }

                }

                b = false;
                // Each order is wrapped in a new OrderInfoRsp built from it before display.
                OrderInfoRsp one = new OrderInfoRsp(o);
                orderInfoRspsSource.Add(one);
            }
            FailCount = failTotal;
            SuccessCount = sucessTotal;
            // Replaces the collection with the copies sorted by OrderId. The earlier Clear only
            // affects a view still bound to the previous instance.
            StockOrderHints = new ObservableCollection<OrderInfoRsp>(orderInfoRspsSource.OrderBy(p => p.OrderId));
        }
    }
}
