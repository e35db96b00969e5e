/*
 * Shows a second-confirmation window for a list of repayment order rows and, once confirmed,
 * submits them as order requests in random order and reports each result. ShowOrderInfoRsps loads
 * the rows and the total. ConfirmCommand sends on its first use and closes the window on its
 * second. Focus placement follows the config entry for this confirmation window. Replies arrive on
 * a callback that finds the row by send id, then updates it and the counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// Interaction logic for DirectRepaymentOrderConfirmView.xaml
    /// </summary>
    public partial class DirectRepaymentOrderConfirmView : LDWindowView
    {
        #region constructor
        /// <summary>
        /// Config focus_type (default 1) picks the first focused button: 1 gives OK, and other
        /// values give Cancel.
        /// </summary>
        public DirectRepaymentOrderConfirmView()
        {
            InitializeComponent();
            // Focus is set again once the window has loaded.
            this.Loaded += new RoutedEventHandler(ViewLoaded);

            if (ConfigCenter.Instance.GetConfigInt(ConfigType.红冲二次确认窗口, "focus_type", 1) == 1)
            {
                btnOk.Focus();
            }
            else
            {
                btnCancel.Focus();
            }
            btnOk.PreviewKeyDown += new KeyEventHandler(BtnOk_PreviewKeyDown);
            btnCancel.PreviewKeyDown += new KeyEventHandler(BtnCancel_PreviewKeyDown);
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Runs after load. It focuses OK and moves to Cancel only for focus_type 0, so a value
        /// like 3 ends on OK here even though the constructor chose Cancel.
        /// </summary>
        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.红冲二次确认窗口, "focus_type", 1) == 0)
            {
                btnCancel.Focus();
            }

        }
        /// <summary>
        /// Tab or Right jumps to Cancel; Handled stops the default Tab move from also running.
        /// </summary>
        private void BtnOk_PreviewKeyDown(object sender, KeyEventArgs e)

        {

            if (e.Key == Key.Tab || e.Key == Key.Right)
            {
                btnCancel.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Tab or Left jumps back to OK, closing the two-button focus loop.
        /// </summary>
        private void BtnCancel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Left)
            {
                btnOk.Focus();
                e.Handled = true;
            }
        }
        #endregion
    }


    /// <summary>
    /// Backs the order confirmation window: it holds the rows and display state and sends the
    /// orders.
    /// </summary>
    public class DirectRepaymentOrderConfirmViewModel : LDWindowViewModel
    {
        #region private member


        private string _HeaderText = "订单二次确认框"; //头部文本

        private Visibility _IsOrdered = Visibility.Collapsed;
        /// <summary>
        /// Starts as Visibility.Visible, the enum's zero value, so the pre-send view is shown
        /// first.
        /// </summary>
        private Visibility _IsNotOrdered;

        private bool _HaveOrdered = false; //是否已经下单

        private int _TotalCount;            //订单总数量
        private int _FailCount;             //失败总数量
        private int _SuccessCount;          //成功总数量

        //订单列表
        private ObservableCollection<WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel> _RzrqOrderList = new ObservableCollection<WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel>();

        /// <summary>
        /// Read by DoConfirm to choose between sending and closing; it is not a bound property.
        /// </summary>
        public bool HaveConfirm;

        private string _ConfirmButtonText = "下达"; //确认按钮显示的文字
        #endregion

        #region public property
        public string HeaderText
        {
            get
            {
                return _HeaderText;
            }
            set
            {
                SetProperty(ref _HeaderText, value);
            }
        }

        public Visibility IsOrdered
        {
            get
            {
                return _IsOrdered;
            }
            set
            {
                SetProperty(ref _IsOrdered, value);
            }
        }

        public Visibility IsNotOrdered
        {
            get
            {
                return _IsNotOrdered;
            }
            set
            {
                SetProperty(ref _IsNotOrdered, value);
            }
        }

        public bool HaveOrdered
        {
            get
            {
                return _HaveOrdered;
            }
            set
            {
                SetProperty(ref _HaveOrdered, value);
            }
        }


        public int TotalCount
        {
            get
            {
                return _TotalCount;
            }
            set
            {
                SetProperty(ref _TotalCount, value);
            }
        }
        public int FailCount
        {
            get
            {
                return _FailCount;
            }
            set
            {
                SetProperty(ref _FailCount, value);
            }
        }
        public int SuccessCount
        {
            get
            {
                return _SuccessCount;
            }
            set
            {
                SetProperty(ref _SuccessCount, value);
            }
        }

        public ObservableCollection<WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel> RzrqOrderList
        {
            get
            {
                return _RzrqOrderList;
            }
            set
            {
                SetProperty(ref _RzrqOrderList, value);
            }
        }

        public string ConfirmButtonText
        {
            get
            {
                return _ConfirmButtonText;
            }
            set
            {
                SetProperty(ref _ConfirmButtonText, value);
            }
        }
        #endregion

        #region constructor
        public DirectRepaymentOrderConfirmViewModel() { }
        #endregion


        /// <summary>
        /// Sets TotalCount from the list size and wraps a copy of the list in a new observable
        /// collection. The row objects themselves stay shared with the caller.
        /// </summary>
        public void ShowOrderInfoRsps(List<WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel> rzrqOrders)
        {
            TotalCount = rzrqOrders.Count;
            RzrqOrderList = new ObservableCollection<WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel>(rzrqOrders);
        }

        #region command
        DelegateCommand _ConfirmCommand;
        /// <summary>
        /// Created lazily and reused for every binding.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                return _ConfirmCommand;
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// Sets the flag before anything else, switches the header, button text and visibility to
        /// feedback mode, marks each row as in progress and sends. Later calls close the window
        /// with Close(true).
        /// </summary>
        private void DoConfirm()
        {
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = "订单下达反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";

                foreach (WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel item in RzrqOrderList)
                {
                    item.OrderMsg = "订单下达中。。。";
                }

                DoRzrqOrder();
            }
            else
            {
                Close(true);
            }
        }
        /// <summary>
        /// Sends one order request per row, in shuffled order rather than display order. The rows
        /// keep their position in the grid, and each row carries its own batch number and send id.
        /// </summary>
        private void DoRzrqOrder()
        {
            WELVAVEX.Client.DataCenter.Operator Operator = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();

            List<WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel> RCOrderList = new List<WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel>();
            // Seeded from the clock. The cast keeps only the low 32 bits of Ticks, so two calls
            // within the same tick would produce the same order.
            Random random = new Random((int)DateTime.Now.Ticks);
            RCOrderList.Clear();
            // Shuffles by inserting each row at a random index from 0 to the current count. For
            // rows A, B, C: A goes to 0 giving [A]; Next(2) returns 0 giving [B, A]; Next(3)
            // returns 2 giving [B, A, C].
            foreach (WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel item in RzrqOrderList)
            {
                RCOrderList.Insert(random.Next(RCOrderList.Count + 1), item);
            }

            foreach (WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel orderItem in RCOrderList)
            {

                WELVAVEX.Client.Contract.ReqFunctdsecuL_4_130DTO order = new WELVAVEX.Client.Contract.ReqFunctdsecuL_4_130DTO(Operator.CommonDTO);
                order.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(order.CommonDTO.function_code);

                order.order_oper_way = "83";
                order.exch_group_no = orderItem.Exch_group_No;
                order.asset_acco_no = orderItem.AssetAccoNo;
                order.exch_no = orderItem.Exchange_no;
                order.stock_code = orderItem.StockCode;
                order.order_dir = orderItem.Order_dir;
                // Direction 14 carries the quantity in order_amt; other directions carry it in
                // order_qty.
                if (orderItem.Order_dir == 14)
                {
                    order.order_amt = orderItem.Order_qty;
                }
                else
                {
                    order.order_qty = orderItem.Order_qty;
                }
                order.order_price = 1;
                // The batch number comes from each row rather than being requested here.
                order.order_batch_no = orderItem.OrderBatchNo;
                // The row's SendId, assigned outside this method, is the tag the reply is matched
                // on; the shuffle does not change it.
                order.StrTag = orderItem.SendId.ToString();
                string message = "";
                // On a false return, the row shows AsyncSend's message and counts as failed
                // immediately.
                if (!Operator.TradeLogic.AsyncSend(order, ref message, req_OnSpotOrderReceviedCallBack, 5000))
                {
                    orderItem.OrderMsg = message;
                    FailCount++;
                }
            }
        }


        /// <summary>
        /// Detaches from the request, then looks up the matching row in the displayed list (not the
        /// shuffled copy) by comparing SendId text with the tag, and records the outcome there. The
        /// counters change even if no row matches.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(WELVAVEX.Client.Contract.ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;

            WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel orderModel = RzrqOrderList.FirstOrDefault(o => { return o.SendId.ToString() == req.StrTag; });

            if (req.IsSuccess)
            {
                if (orderModel != null)
                {
                    orderModel.ReturnFlag = req.IsSuccess;
                    orderModel.OrderMsg = "订单下达成功";
                }
                SuccessCount++;
            }
            else
            {
                if (orderModel != null)
                {
                    orderModel.ReturnFlag = req.IsSuccess;
                    orderModel.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }

        #endregion
    }
}
