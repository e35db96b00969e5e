/*
 * Runs a two-step window that confirms and then sends a batch of orders held in RzrqOrderList.
 * ShowOrderInfoRsps loads the list and sets TotalCount, and the view's ConfirmCommand runs
 * DoConfirm. The first DoConfirm call switches the window to its result view, marks each row as
 * pending and calls DoRzrqOrder. A later call closes the window. DoRzrqOrder sends one
 * asynchronous request per order in shuffled order. req_OnSpotOrderReceviedCallBack then matches
 * each reply to its row by SendId and updates the row text and the SuccessCount and FailCount
 * tallies, which a send rejected before any reply also raises.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.Rzrq
{
    public class MultiRzrqOrderConfirmViewModel : LDWindowViewModel
    {
        #region MyRegion

        public MultiRzrqOrderConfirmViewModel()
        {
        }
        #endregion
        #region Field
        private string _HeaderText = "订单二次确认框";
        /// <summary>
        /// _IsOrdered starts Collapsed, and _IsNotOrdered takes the Visibility default, Visible, so
        /// the window opens in its pre-send view until DoConfirm swaps the pair.
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;
        private Visibility _IsNotOrdered;
        private bool _HaveOrdered;
        private int _TotalCount;
        private int _FailCount;
        private int _SuccessCount;
        private string _StockCode;
        private string _StockName;
        private string _ExchangeName;
        private ObservableCollection<MultiRzrqOrderModel> _RzrqOrderList = new ObservableCollection<MultiRzrqOrderModel>();
        #endregion
        #region PublicProperty
        /// <summary>
        /// 窗体标题
        /// </summary>
        public string HeaderText
        {
            get { return _HeaderText; }
            set { SetProperty(ref _HeaderText, value, "HeaderText"); }
        }
        /// <summary>
        /// 委托结果界面状态
        /// 可见性
        /// </summary>
        public Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set { SetProperty<Visibility>(ref _IsOrdered, value, "IsOrdered"); }
        }
        /// <summary>
        /// 委托结果界面状态
        /// 可见性
        /// </summary>
        public Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set { SetProperty<Visibility>(ref _IsNotOrdered, value, "IsNotOrdered"); }
        }
        /// <summary>
        /// 委托结果界面是否可见
        /// true为委托结果界面可见
        /// </summary>
        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set { SetProperty<bool>(ref _HaveOrdered, value, "HaveOrdered"); }
        }
        /// <summary>
        /// 委托总数
        /// </summary>
        public int TotalCount
        {
            get
            {
                return _TotalCount;
            }

            set
            {
                SetProperty(ref this._TotalCount, value, "TotalCount");
            }
        }
        /// <summary>
        /// 委托失败数
        /// </summary>
        public int FailCount
        {
            get
            {
                return _FailCount;
            }

            set
            {
                SetProperty(ref this._FailCount, value, "FailCount");
            }
        }
        /// <summary>
        /// 委托成功数
        /// </summary>
        public int SuccessCount
        {
            get
            {
                return _SuccessCount;
            }

            set
            {
                SetProperty(ref this._SuccessCount, value, "SuccessCount");
            }
        }

        public string StockCode
        {
            get
            {
                return _StockCode;
            }

            set
            {
                SetProperty(ref this._StockCode, value, "StockCode");
            }
        }

        public string StockName
        {
            get
            {
                return _StockName;
            }

            set
            {
                SetProperty(ref this._StockName, value, "StockName");
            }
        }

        public string ExchangeName
        {
            get
            {
                return _ExchangeName;
            }

            set
            {
                SetProperty(ref this._ExchangeName, value, "ExchangeName");
            }
        }
        #endregion
        #region Properties - 成员
        /// <summary>
        /// 委托结果列表
        /// </summary>
        public ObservableCollection<MultiRzrqOrderModel> RzrqOrderList
        {
            get { return _RzrqOrderList; }
            set { SetProperty<ObservableCollection<MultiRzrqOrderModel>>(ref _RzrqOrderList, value, "RzrqOrderList"); }
        }
        #endregion
        /// <summary>
        /// Replaces the displayed collection with a new one built from rzrqOrders and overwrites
        /// TotalCount with its size. SuccessCount and FailCount are left as they were.
        /// </summary>
        public void ShowOrderInfoRsps(List<MultiRzrqOrderModel> rzrqOrders)
        {
            TotalCount = rzrqOrders.Count;
            RzrqOrderList = new ObservableCollection<MultiRzrqOrderModel>(rzrqOrders);
        }

        /// <summary>
        /// Public flag that turns DoConfirm from send into close. It is set on the first confirm,
        /// and nothing in this class clears it.
        /// </summary>
        public bool HaveConfirm = false;
        /// <summary>
        /// 确认按钮单击命令函数变量
        /// </summary>
        private ICommand _ConfirmCommand = null;
        /// <summary>
        /// The command is created on first read and cached, so every binding gets the same
        /// DelegateCommand instance.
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

        private string _ConfirmButtonText = "下达";
        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set { SetProperty<string>(ref _ConfirmButtonText, value, "ConfirmButtonText"); }
        }

        /// <summary>
        /// The same button both submits and dismisses. The first call moves every view property to
        /// the result state and sends the orders. Any call after that closes the window with a true
        /// result.
        /// </summary>
        private void DoConfirm()
        {
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = "订单下达反馈";
                IsOrdered = System.Windows.Visibility.Visible;
                IsNotOrdered = System.Windows.Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";

                foreach (var rzrqOrder in RzrqOrderList)
                {
                    // Rows are stamped as in progress before sending. A row whose send is refused
                    // at once is overwritten with its error right after, while the rest wait for
                    // their callbacks.
                    rzrqOrder.OrderMsg = "订单下达中。。。";
                }
                DoRzrqOrder();
            }
            else
            {
                this.Close(true);
            }
        }

        private void DoRzrqOrder()
        {
            //发送订单
            Operator optInfo = OperatorManager.Instance.GetOperatorInfo();
            List<MultiRzrqOrderModel> orderList = new List<MultiRzrqOrderModel>();
            // The seed is the current clock ticks cast to int.
            Random rd = new Random((int)DateTime.Now.Ticks);
            orderList.Clear();
            foreach (var order in RzrqOrderList)
            {
                // Each order is inserted at a random index from 0 to the current count, which
                // builds a randomly ordered copy. For A, B, C: A goes at 0, B at 0 or 1, and C at
                // 0, 1 or 2. Only the send order changes. RzrqOrderList keeps its display order
                // because replies are matched by SendId.
                orderList.Insert(rd.Next(orderList.Count + 1), order);
            }
            foreach (var order in orderList)
            {
                string errorInfo = null;
                // Order_dir 1 or 2 selects the 4_138 request type. Any other direction goes
                // through the 4_130 request, which is filled field for field the same way.
                if (order.Order_dir == 1 || order.Order_dir == 2)
                {
                    ReqFunctdsecuL_4_138DTO reqFunctdsecuL = new ReqFunctdsecuL_4_138DTO(optInfo.CommonDTO);
                    // menu_no is looked up from the function_code the request already carries
                    // after being built from the operator's CommonDTO.
                    reqFunctdsecuL.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunctdsecuL.CommonDTO.function_code);
                    reqFunctdsecuL.order_oper_way = "81";
                    reqFunctdsecuL.exch_group_no = order.Exch_group_No;
                    reqFunctdsecuL.exch_no = order.Exchange_no;
                    reqFunctdsecuL.stock_code = order.StockCode;
                    reqFunctdsecuL.order_dir = order.Order_dir;
                    reqFunctdsecuL.order_qty = order.Order_qty;
                    reqFunctdsecuL.price_type = order.PriceType;
                    reqFunctdsecuL.order_price = order.Order_price;
                    reqFunctdsecuL.order_batch_no = order.OrderBatchNo;
                    reqFunctdsecuL.acco_concat_info = order.Acco_Concat_Info;
                    reqFunctdsecuL.asset_acco_no = order.AssetAccoNo;
                    // StrTag carries the order's SendId cast to int. The callback reads it back to
                    // find this row.
                    reqFunctdsecuL.StrTag = ((int)order.SendId).ToString();
                    // When AsyncSend returns false, errorInfo, filled by the call, becomes the row
                    // message and the order counts as failed at once. When it returns true, the
                    // outcome arrives later through the callback; 5000 is passed as the timeout
                    // argument.
                    if (!optInfo.TradeLogic.AsyncSend(reqFunctdsecuL, ref errorInfo, req_OnSpotOrderReceviedCallBack, 5000))
                    {
                        order.OrderMsg = errorInfo;
                        FailCount++;
                    }

                }
                else
                {
                    ReqFunctdsecuL_4_130DTO reqFunctdsecuL = new ReqFunctdsecuL_4_130DTO(optInfo.CommonDTO);
                    reqFunctdsecuL.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunctdsecuL.CommonDTO.function_code);
                    reqFunctdsecuL.order_oper_way = "81";
                    reqFunctdsecuL.exch_group_no = order.Exch_group_No;
                    reqFunctdsecuL.exch_no = order.Exchange_no;
                    reqFunctdsecuL.stock_code = order.StockCode;
                    reqFunctdsecuL.order_dir = order.Order_dir;
                    reqFunctdsecuL.order_qty = order.Order_qty;
                    reqFunctdsecuL.price_type = order.PriceType;
                    reqFunctdsecuL.order_price = order.Order_price;
                    reqFunctdsecuL.order_batch_no = order.OrderBatchNo;
                    reqFunctdsecuL.acco_concat_info = order.Acco_Concat_Info;
                    reqFunctdsecuL.asset_acco_no = order.AssetAccoNo;
                    reqFunctdsecuL.StrTag = ((int)order.SendId).ToString();
                    if (!optInfo.TradeLogic.AsyncSend(reqFunctdsecuL, ref errorInfo, req_OnSpotOrderReceviedCallBack, 5000))
                    {
                        order.OrderMsg = errorInfo;
                        FailCount++;
                    }
                }


            }
        }
        /// <summary>
        /// Detaches itself from req.OnReceviedCallBack first, then finds the row whose SendId text
        /// equals req.StrTag. On success the row is flagged and SuccessCount rises. On failure the
        /// row gets req.ErrorInfo, the error goes to MessageLogCenter and FailCount rises. Both
        /// counters change even when no row matches.
        /// </summary>
        void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDFastMessageAdapter>(req_OnSpotOrderReceviedCallBack);
            var orderInfo = RzrqOrderList.FirstOrDefault(o => { return o.SendId.ToString() == req.StrTag; });
            if (req.IsSuccess)
            {
                if (orderInfo != null)
                {
                    orderInfo.ReturnFlag = req.IsSuccess;
                    orderInfo.OrderMsg = "订单下达成功";
                }
                SuccessCount++;
                return;
            }
            if (orderInfo != null)
            {
                orderInfo.ReturnFlag = req.IsSuccess;
                orderInfo.OrderMsg = req.ErrorInfo;
            }
            MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            FailCount++;
        }
    }
}
