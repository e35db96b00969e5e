/*
 * Runs a two-step cancel dialog for a batch of direct-repayment orders. ShowOrderInfoRsps fills
 * OrderList and adds to TotalCount. The first confirm switches the dialog to feedback mode and
 * sends one cancel request per order, keyed by order date and id; the second confirm closes the
 * window. Replies come back to req_OnSpotOrderReceviedCallBack, which finds the order whose
 * Order_Id text equals the request's StrTag, writes the result onto it, and adds to SuccessCount
 * or FailCount. Sends that AsyncSend rejects are counted as failures at once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Rzrq
{
    public class DirectRepaymentVoucherOrderCancelViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    { 
        /// <summary>
        /// Dialog title; DoConfirm switches it to the feedback title.
        /// </summary>
        private string _HeaderText = "撤单二次确认框";
        public string HeaderText
        {
            get
            {
                return _HeaderText;
                 
            }
            set
            {
                SetProperty(ref _HeaderText, value, () => HeaderText);
            }
        }


        /// <summary>
        /// Column label for the order value; it changes to the quantity label when the first
        /// order's Order_dir is 15.
        /// </summary>
        private string _OrderName = "订单金额";
        public string OrderName
        {
            get { return _OrderName; }
            set
            {
                SetProperty(ref _OrderName, value, () => OrderName);
            }
        }


        /// <summary>
        /// Hidden until confirm. DoConfirm shows it and collapses IsNotOrdered, which starts at the
        /// enum default, Visible.
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;
        public Visibility IsOrdered
        {
            get
            {
                return _IsOrdered;
            }
            set
            {
                SetProperty(ref _IsOrdered, value, () => IsOrdered);
            }
        }

        private Visibility _IsNotOrdered;
        public Visibility IsNotOrdered
        {
            get 
            {
                return _IsNotOrdered;
            }
            set
            {
                SetProperty(ref _IsNotOrdered, value, () => IsNotOrdered);
            }
        }


        private bool _HaveOrdered;
        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set
            {
                SetProperty(ref _HaveOrdered, value, () => HaveOrdered);
            }
        }


        /// <summary>
        /// Accumulates across calls to ShowOrderInfoRsps instead of being reset, while OrderList is
        /// replaced each time.
        /// </summary>
        private int _TotalCount = 0;
        public int TotalCount
        {
            get { return _TotalCount; }
            set
            {
                SetProperty(ref _TotalCount, value, () => TotalCount);
            }
        }


        /// <summary>
        /// Counts both immediate send rejections and failed replies.
        /// </summary>
        private int _FailCount = 0;
        public int FailCount
        {
            get { return _FailCount; }
            set
            {
                SetProperty(ref _FailCount, value, () => FailCount);
            }
        }


        private int _SuccessCount = 0;
        public int SuccessCount
        {
            get { return _SuccessCount; }
            set
            {
                SetProperty(ref _SuccessCount, value, () => SuccessCount);
            }
        }


        /// <summary>
        /// Bound rows; the reply handler looks up orders here by Order_Id, so replacing the list
        /// while cancels are pending leaves later replies without a row to update.
        /// </summary>
        private ObservableCollection<MultiRzrqOrderModel> _OrderList = new ObservableCollection<MultiRzrqOrderModel>();
        public ObservableCollection<MultiRzrqOrderModel> OrderList
        {
            get { return _OrderList; }
            set
            {
                SetProperty(ref _OrderList, value, () => OrderList);
            }
        }

        private string _ConfirmButtonText = "撤单";
        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set
            {
                SetProperty(ref _ConfirmButtonText, value, () => ConfirmButtonText);
            }
        }

        /// <summary>
        /// Set on the first confirm so that the next confirm closes the dialog instead of sending
        /// again. It is a field, not a notifying property.
        /// </summary>
        public bool HaveConfirm = false;

        private ICommand _ConfirmCommand;

        public DirectRepaymentVoucherOrderCancelViewModel()
        {
        }
        /// <summary>
        /// Copies the orders into a new bound collection. Example: with TotalCount at 0 and 2
        /// orders whose first has Order_dir 15, TotalCount becomes 2 and the label reads quantity;
        /// any other first direction keeps the amount label.
        /// </summary>
        public void ShowOrderInfoRsps(List<MultiRzrqOrderModel> Orders)
        {
            TotalCount += Orders.ToList().Count;
            this.OrderList = new ObservableCollection<MultiRzrqOrderModel>(Orders);  
            var ordercommand = Orders.FirstOrDefault();
            
            if (ordercommand.Order_dir == 15)
            {
                this.OrderName = "订单数量";
            }
        }

        /// <summary>
        /// Created lazily once and then reused.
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
        /// The first press updates the title, visibility, button text and row messages to the
        /// feedback state, and then sends the cancels, so a send error replaces the pending text. A
        /// second press calls base.Close(true).
        /// </summary>
        private void DoConfirm()
        {
            if (HaveConfirm == false)
            {
                HaveConfirm = true;
                this.HeaderText = "撤单反馈";
                this.IsOrdered = Visibility.Visible;
                this.IsNotOrdered = Visibility.Collapsed;
                this.HaveOrdered = true;
                this.ConfirmButtonText = "确定";

                foreach (var one in OrderList)
                {
                    one.OrderMsg = "撤单中。。。";
                }

                DoCancelSpotOrder();
            }
            else
            {
                base.Close(true);
            } 
        }

        #region 撤单

        /// <summary>
        /// Builds one cancel request per order for the current operator. The menu number is looked
        /// up from the request's own function code, the order is identified by order_date and
        /// order_id, and StrTag holds the id text used to match the reply.
        /// </summary>
        private void DoCancelSpotOrder()
        {
            IOperator oper = OperatorManager.Instance.GetOperatorInfo();

            ReqFunctdsecuL_4_131DTO req = null;
            
            foreach (var order in OrderList)
            {
                string strError;
                req = new ReqFunctdsecuL_4_131DTO(oper.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_date = order.Order_Date;
                req.order_id = order.Order_Id;
                req.StrTag = order.Order_Id.ToString();
                // A false return means the request was not sent; the error is shown on the row and
                // FailCount goes up at once.
                if (!oper.TradeLogic.AsyncSend(req, out strError, req_OnSpotOrderReceviedCallBack))
                {
                    order.OrderMsg = strError;
                    FailCount += 1;
                }
            }
        }

        /// <summary>
        /// Processes the reply for one cancel. It unhooks itself from the request's
        /// OnReceviedCallBack and finds the first order whose Order_Id text equals StrTag. On
        /// success the row shows the success text; otherwise it shows req.ErrorInfo. The counters
        /// change even when no row matches.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            MultiRzrqOrderModel orderInfo = OrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);

            if (req.IsSuccess)
            {
                if (orderInfo != null)
                {
                    orderInfo.ReturnFlag = req.IsSuccess;
                    orderInfo.OrderMsg = "撤单成功";
                }
                SuccessCount += 1;
            }
            else
            {
                if (orderInfo != null)
                {
                    orderInfo.ReturnFlag = req.IsSuccess;
                    orderInfo.OrderMsg = req.ErrorInfo;
                }
                FailCount += 1;
            }
        } 

        #endregion
    }
}
