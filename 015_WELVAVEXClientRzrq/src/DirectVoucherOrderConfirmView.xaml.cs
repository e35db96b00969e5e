/*
 * Shows a list of MultiRzrqOrderModel orders for a second confirmation, then sends them and shows
 * the result of each. The view puts first focus on OK or Cancel according to the Dlg_Focus
 * "focus_type" setting. Tab and the arrow keys move focus between just those two buttons. The view
 * model's first confirm switches the dialog into feedback mode and sends every order
 * asynchronously, in a shuffled order. Send failures and server callbacks update each order's
 * message and the success and fail counters. A second confirm closes the window, so
 * ShowOrderInfoRsps must fill the list before the user confirms.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// DirectVoucherOrderConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class DirectVoucherOrderConfirmView : LDWindowView
    {
        /// <summary>
        /// Focus is chosen here from focus_type, which defaults to 1. A value of 1 focuses OK, and
        /// any other value focuses Cancel. ViewLoaded chooses again once the window is loaded.
        /// </summary>
        public DirectVoucherOrderConfirmView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ViewLoaded);

            #region 默认焦点处理
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.Dlg_Focus, "focus_type", 1) == 1)
            {
                btnOk.Focus();
            }
            else
            {
                btnCancel.Focus();
            }
            btnOk.PreviewKeyDown += BtnOk_PreviewKeyDown;
            btnCancel.PreviewKeyDown += BtnCancel_PreviewKeyDown;
            #endregion
        }

        /// <summary>
        /// Tab or Right moves focus to Cancel. Marking the key handled stops WPF's normal Tab
        /// traversal, so focus stays on the two buttons instead of leaving them.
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
        /// This mirrors the OK handler: Tab or Left returns focus to OK, and the key is marked
        /// handled so focus never leaves the button pair.
        /// </summary>
        private void BtnCancel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Left)
            {
                btnOk.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The focus choice is repeated after loading. The rule here differs from the
        /// constructor's: OK is focused first, and Cancel takes focus only when focus_type is
        /// exactly 0. For example, a value of 2 focuses Cancel in the constructor but leaves OK
        /// focused after load.
        /// </summary>
        void ViewLoaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();

            if (ConfigCenter.Instance.GetConfigInt(ConfigType.Dlg_Focus, "focus_type", 1) == 0)
            {
                btnCancel.Focus();
            }
        }
    }

    public class DirectVoucherOrderConfirmViewModel : LDWindowViewModel
    {
        #region 二次确认相关
        private string _HeaderText = "订单二次确认框";
        public string HeaderText
        {
            get { return _HeaderText; }
            set { SetProperty(ref _HeaderText, value); }
        }

        /// <summary>
        /// 是否成功下单界面显示栏
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;
        /// <summary>
        /// 是否成功下单界面显示栏
        /// </summary>
        public Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set { SetProperty(ref _IsOrdered, value); }
        }

        /// <summary>
        /// 是否成功下单界面显示栏
        /// </summary>
        private Visibility _IsNotOrdered;
        /// <summary>
        /// 是否成功下单界面显示栏
        /// </summary>
        public Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set { SetProperty(ref _IsNotOrdered, value); }
        }

        /// <summary>
        /// 已下单界面显示内容
        /// </summary>
        private bool _HaveOrdered;
        /// <summary>
        /// 已下单界面显示内容
        /// </summary>
        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set { SetProperty(ref _HaveOrdered, value); }
        }

        /// <summary>
        /// 总数
        /// </summary>
        private int _TotalCount;
        /// <summary>
        /// 总数
        /// </summary>
        public int TotalCount
        {
            get { return _TotalCount; }
            set { SetProperty(ref _TotalCount, value); }
        }

        /// <summary>
        /// 失败数
        /// </summary>
        private int _FailCount;
        /// <summary>
        /// 失败数
        /// </summary>
        public int FailCount
        {
            get { return _FailCount; }
            set { SetProperty(ref _FailCount, value); }
        }

        /// <summary>
        /// 成功数
        /// </summary>
        private int _SuccessCount;
        /// <summary>
        /// 成功数
        /// </summary>
        public int SuccessCount
        {
            get { return _SuccessCount; }
            set { SetProperty(ref _SuccessCount, value); }
        }

        private string _StockCode;
        public string StockCode
        {
            get { return _StockCode; }
            set { SetProperty(ref _StockCode, value); }
        }

        private string _StockName;
        public string StockName
        {
            get { return _StockName; }
            set { SetProperty(ref _StockName, value); }
        }

        private string _ExchangeName;

        public string ExchangeName
        {
            get { return _ExchangeName; }
            set { SetProperty(ref _ExchangeName, value); }
        }


        /// <summary>
        /// ShowOrderInfoRsps replaces this whole collection. The send loop and the result callback
        /// both read from it, and the callback finds an order by its SendId.
        /// </summary>
        private ObservableCollection<MultiRzrqOrderModel> _RzrqOrderList = new ObservableCollection<MultiRzrqOrderModel>();
        public ObservableCollection<MultiRzrqOrderModel> RzrqOrderList
        {
            get { return _RzrqOrderList; }
            set { SetProperty(ref _RzrqOrderList, value); }
        }

        /// <summary>
        /// 是否需要确定键
        /// </summary>
        public bool HaveConfirm = false;

        private string _ConfirmButtonText = "下达";

        /// <summary>
        /// 确定键显示文本
        /// </summary>
        public String ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set { SetProperty(ref _ConfirmButtonText, value); }
        }

        private ICommand _ConfirmCommand;

        public DirectVoucherOrderConfirmViewModel()
            : base()
        {
        }

        /// <summary>
        /// TotalCount is overwritten with the list size, not added to it. The orders are copied
        /// into a new collection, so later changes to the caller's list do not appear here.
        /// </summary>
        public void ShowOrderInfoRsps(List<MultiRzrqOrderModel> rzrqOrders)
        {
            TotalCount = rzrqOrders.Count;
            RzrqOrderList = new ObservableCollection<MultiRzrqOrderModel>(rzrqOrders);

        }

        /// <summary>
        /// The command is created on first access and reused after that, so every binding shares
        /// one instance.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                {
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                }
                return _ConfirmCommand;
            }
        }


        /// <summary>
        /// The confirm works in two phases. The first call switches headers, visibility and button
        /// text and then sends the orders. Any later call closes the dialog with a true result.
        /// </summary>
        void DoConfirm()
        {
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = "订单下达反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                foreach (var order in RzrqOrderList)
                {
                    // Each order shows an in-progress message until a send failure or the server
                    // callback replaces it.
                    order.OrderMsg = "订单下达中。。。";
                }

                //订单逻辑
                DoRzrqOrder();
            }
            else
            {
                Close(true);
            }
        }

        /// <summary>
        /// Orders are shuffled, then one request per order is sent. Success is counted only in the
        /// callback. A synchronous send failure is counted here instead.
        /// </summary>
        private void DoRzrqOrder()
        {
            var curOperator = OperatorManager.Instance.GetOperatorInfo();
            List<MultiRzrqOrderModel> requestPendingOrders = new List<MultiRzrqOrderModel>();
            // The seed is DateTime.Ticks cast to int, so only the low 32 bits of the tick count
            // affect the shuffle.
            Random rd = new Random((int)DateTime.Now.Ticks);
            requestPendingOrders.Clear();
            foreach (var order in RzrqOrderList)
            {
                // Each order goes in at a random index from 0 to the current count, which builds a
                // random permutation. For example, with orders A, B and C: A lands at 0, B at 0 or
                // 1, and C at 0, 1 or 2.
                requestPendingOrders.Insert(rd.Next(requestPendingOrders.Count + 1), order);
            }

            // The same error string is passed by ref to every send and holds whatever the last
            // failed send wrote.
            string errInfo = null;
            foreach (var order in requestPendingOrders)
            {
                var req = new ReqFunctdsecuL_4_130DTO(curOperator.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_oper_way = "83";
                req.exch_group_no = order.Exch_group_No;
                req.asset_acco_no = order.AssetAccoNo;
                req.exch_no = order.Exchange_no;
                req.stock_code = order.StockCode;
                req.order_dir = order.Order_dir;
                // Direction code 14 puts the quantity into order_amt. Every other direction puts
                // it into order_qty.
                if (order.Order_dir == 14)
                {
                    req.order_amt = order.Order_qty;
                }
                else
                {
                    req.order_qty = order.Order_qty;
                }

                // Every request is sent with a fixed price of 1, whatever price the order model
                // holds.
                req.order_price = 1;
                req.order_batch_no = order.OrderBatchNo;
                // StrTag carries the order's SendId as text, so the callback can find the matching
                // row. If two orders share a SendId, the callback updates the first one it finds.
                req.StrTag = order.SendId.ToString();
                // The callback and a 5000 timeout argument go with the request. A false return
                // means the send failed right away, so the error goes into the row and FailCount,
                // and no callback is expected for that order.
                if (!curOperator.TradeLogic.AsyncSend(req, ref errInfo, req_OnSpotOrderReceviedCallBack, 5000))
                {
                    order.OrderMsg = errInfo;
                    FailCount++;
                }
            }
        }

        /// <summary>
        /// The callback first detaches itself from the request. It then counts the result even when
        /// no row matches the StrTag. In that case only SuccessCount or FailCount changes.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDFastMessageAdapter>(req_OnSpotOrderReceviedCallBack);
            var order = RzrqOrderList.FirstOrDefault(o => o.SendId.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = "订单下达成功";
                }
                SuccessCount++;
            }
            else
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }
        #endregion
    }
}
