/*
 * Shows a confirmation window for a list of designated repayment rows and, once confirmed, sends
 * one order request per row and collects the replies. The view only manages keyboard focus between
 * its OK and Cancel buttons. The view model holds the rows, texts, visibility flags and counters
 * that the window binds to. ConfirmCommand works in two steps. The first use switches the window
 * into feedback mode, marks every row as sending and submits all rows under one batch number; the
 * second use closes the window. Each asynchronous reply is matched to its row by the send id
 * carried in the request tag, and it updates that row and the success or failure count.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Utility;
using Microsoft.Practices.Prism.Commands;


namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// Interaction logic for DesignatedReturnConfirmView.xaml
    /// </summary>
    public partial class DesignatedReturnConfirmView : LDWindowView
    {
        #region constructor
        /// <summary>
        /// Focuses OK when the window is created and hooks the key handlers that let Tab and the
        /// arrow keys move between the two buttons.
        /// </summary>
        public DesignatedReturnConfirmView()
        {
            InitializeComponent();

            btnOk.Focus();
            btnOk.PreviewKeyDown += new KeyEventHandler(BtnOk_PreviewKeyDown);
            btnCancel.PreviewKeyDown += new KeyEventHandler(BtnCancel_PreviewKeyDown);
        }
        #endregion

        #region event handlers

        /// <summary>
        /// Tab or Right on OK moves focus to Cancel. Setting Handled stops WPF's own Tab navigation
        /// from moving focus a second time, so together with the Cancel handler Tab only toggles
        /// between the two buttons.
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
        /// Mirror of the OK handler: Tab or Left on Cancel sends focus back to OK.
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
    /// Backs the confirmation window: it holds the rows and display state and sends the orders when
    /// the user confirms.
    /// </summary>
    public class DesignatedReturnConfirmViewModel : LDWindowViewModel
    {
        #region private member


        private string _HeaderText = "指定还款还券"; //头部文本

        private Visibility _IsOrdered = Visibility.Collapsed;
        /// <summary>
        /// No initializer, so this starts as Visibility.Visible, the enum's zero value. Before
        /// confirmation the pre-send parts show while the IsOrdered parts stay collapsed.
        /// </summary>
        private Visibility _IsNotOrdered;

        private bool _HaveOrdered = false; //是否已经下单

        private int _TotalCount;            //订单总数量
        private int _FailCount;             //失败总数量
        private int _SuccessCount;          //成功总数量

        //订单列表
        private ObservableCollection<DirectRepaymentVoucherAccount> _OrderList = new ObservableCollection<DirectRepaymentVoucherAccount>();

        /// <summary>
        /// Plain field rather than a notifying property. DoConfirm reads it to tell the first click
        /// (send) from any later click (close).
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

        /// <summary>
        /// Replacing the whole collection goes through SetProperty; changes to rows inside the
        /// current collection rely on ObservableCollection's own events.
        /// </summary>
        public ObservableCollection<DirectRepaymentVoucherAccount> OrderList
        {
            get
            {
                return _OrderList;
            }
            set
            {
                SetProperty(ref _OrderList, value);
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
        public DesignatedReturnConfirmViewModel() { }
        #endregion

        #region command
        DelegateCommand _ConfirmCommand;
        /// <summary>
        /// Created on first access and then reused, so every binding gets the same command
        /// instance.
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
        /// On the first call this sets the flag, switches the header, button text and visibility
        /// into feedback mode, marks each row as sending and then sends. Any later call closes the
        /// window with Close(true). Because the flag is set before sending, a second click while
        /// replies are pending closes the window instead of sending again.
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

                // Every row shows the sending text first; a row keeps it until its reply or a send
                // failure overwrites it.
                foreach (DirectRepaymentVoucherAccount item in OrderList)
                {
                    item.OrderMsg = "订单发送中。。。";
                }


                DoOrder();
            }
            else
            {
                Close(true);
            }
        }


        /// <summary>
        /// Requests a single batch number for the whole list, then builds and sends one order per
        /// row. A result of 0 is treated as failure: it is logged and the method returns with
        /// nothing sent, so every row keeps the sending text.
        /// </summary>
        private void DoOrder()
        {
            Operator Operator = OperatorManager.Instance.GetOperatorInfo();
            int nResult = Operator.GetOrderBatchNo();
            if (nResult == 0)
            {
                MessageLogCenter.Instance.AddErrorMessage("获取批号接口调用失败");
                return;
            }

            // Send ids run 0, 1, 2, … in list order. For example, the third row gets SendId 2 and
            // StrTag "2", which is how the reply callback finds it again.
            int nSendId = 0;
            foreach(DirectRepaymentVoucherAccount item in OrderList)
            {
                item.SendId = nSendId;

                ReqFunctdsecuL_4_130DTO order = new ReqFunctdsecuL_4_130DTO(Operator.CommonDTO);
                order.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(order.CommonDTO.func_code);

                order.order_oper_way = "83";
                order.exch_group_no = item.Exch_group_No;
                order.asset_acco_no = item.AssetAccoNo;
                order.exch_no = item.Exchange_No;
                order.stock_code = item.StockCode;
                order.order_dir = item.Direction;
                // Direction 14 puts the row quantity into order_amt; every other direction puts it
                // into order_qty.
                if (item.Direction == 14)
                {
                    order.order_amt = item.OrderQty;
                }
                else
                {
                    order.order_qty = item.OrderQty;
                }
                order.order_price = 1;
                order.order_batch_no = nResult;
                order.StrTag = nSendId.ToString();
                string message = "";
                // When AsyncSend returns false, the message it filled in is shown on the row and
                // the failure is counted at once.
                if (!Operator.TradeLogic.AsyncSend(order, ref message,  req_OnSpotOrderReceviedCallBack, 5000))
                {
                    item.OrderMsg = message;
                    FailCount++;
                }
                nSendId++;
            }
        }


        /// <summary>
        /// Runs for each reply. It first detaches itself from the request's event, then finds the
        /// row whose SendId text equals the request tag and records ReturnFlag plus either the
        /// success text or ErrorInfo. The success or failure counter changes even when no row
        /// matches.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;

            // FirstOrDefault gives null when no row has that id, and gives the first match when
            // ids repeat.
            DirectRepaymentVoucherAccount orderModel = OrderList.FirstOrDefault(o => { return o.SendId.ToString() == req.StrTag; });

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
