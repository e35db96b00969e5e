/*
 * Drives a second-confirmation window for cancelling a list of margin-trading orders, then reports
 * the result for each order. ShowOrderInfoRsps loads the rows. The first press of the confirm
 * command switches to the feedback layout and sends one cancel request per row, and a second press
 * closes the window. Each response is matched to its row by order id in
 * req_OnSpotOrderReceviedCallBack, which updates SuccessCount or FailCount.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 两融专场集中委托报价撤单框
    /// </summary>
    public class MultiRzrqOrderCancelViewModel : LDWindowViewModel
    {
        private string _HeaderText = "撤单二次确认框";

        public string HeaderText
        {
            get { return _HeaderText; }
            set
            {

                SetProperty(ref _HeaderText, value);
            }
        }
        private Visibility _IsOrdered = Visibility.Collapsed;

        public Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set
            {

                SetProperty(ref _IsOrdered, value);
            }
        }
        /// <summary>
        /// Not initialised, so it starts as Visibility.Visible, the enum's zero value, opposite to
        /// IsOrdered; DoConfirm swaps them.
        /// </summary>
        private Visibility _IsNotOrdered;

        public Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set
            {

                SetProperty(ref _IsNotOrdered, value);
            }
        }
        private bool _HaveOrdered;

        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set
            {

                SetProperty(ref _HaveOrdered, value);
            }
        }

        private int _TotalCount;

        public int TotalCount
        {
            get { return _TotalCount; }
            set
            {

                SetProperty(ref _TotalCount, value);
            }
        }
        private int _FailCount;

        public int FailCount
        {
            get { return _FailCount; }
            set
            {

                SetProperty(ref _FailCount, value);
            }
        }
        private int _SuccessCount;

        public int SuccessCount
        {
            get { return _SuccessCount; }
            set
            {

                SetProperty(ref _SuccessCount, value);
            }
        }
        private ObservableCollection<MultiRzrqOrderModel> _OrderList = new ObservableCollection<MultiRzrqOrderModel>();
        /// <summary>
        /// 编辑订单
        /// </summary>
        public ObservableCollection<MultiRzrqOrderModel> OrderList
        {
            get { return _OrderList; }
            set { SetProperty(ref _OrderList, value); }
        }


        public MultiRzrqOrderCancelViewModel()
        {
        }

        /// <summary>
        /// TotalCount accumulates across calls while OrderList is replaced. Unlike the resubmit
        /// dialog, no ChangeAction is set on the rows.
        /// </summary>
        public void ShowOrderInfoRsps(List<MultiRzrqOrderModel> Orders)
        {
            TotalCount += Orders.Count;
            OrderList = new ObservableCollection<MultiRzrqOrderModel>(Orders);
        }

        private string _ConfirmButtonText = "撤单";

        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set
            {

                SetProperty(ref _ConfirmButtonText, value);
            }
        }
        /// <summary>
        /// A public field with no change notification; it is the flag that separates the sending
        /// press from the closing press in DoConfirm.
        /// </summary>
        public bool HaveConfirm = false;

        private System.Windows.Input.ICommand _ConfirmCommand;

        public System.Windows.Input.ICommand ConfirmCommand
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
        /// Every row gets the in-progress message before the requests are sent, so a row that never
        /// gets a response still shows a status.
        /// </summary>
        private void DoConfirm()
        {
            if (HaveConfirm == false)
            {
                HaveConfirm = true;
                HeaderText = "撤单反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                foreach (MultiRzrqOrderModel ev in OrderList)
                {
                    ev.OrderMsg = "撤单中。。。";
                }
                DoCancelSpotOrder();
            }
            else
            {
                Close(true);
            }
        }



        /// <summary>
        /// Each row gets its own request, identified only by its Order_Date and Order_Id, with no
        /// grouping or batch number.
        /// </summary>
        private void DoCancelSpotOrder()
        {
            Operator opInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_131DTO req;

            string resultMessage;
            foreach (var order in OrderList)
            {
                req = new ReqFunctdsecuL_4_131DTO(opInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_date = order.Order_Date;
                req.order_id = order.Order_Id;
                // The order id text is the key the callback matches against to find this row.
                req.StrTag = order.Order_Id.ToString();
                // A false return from AsyncSend puts its message on the row and adds to FailCount
                // at once, without waiting for a callback.
                if (!opInfo.TradeLogic.AsyncSend(req, out resultMessage, new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(req_OnSpotOrderReceviedCallBack), 5000))
                {
                    order.OrderMsg = resultMessage;
                    FailCount++;
                    continue; ;
                }
            }
        }

        /// <summary>
        /// The handler detaches itself from the request's event, then looks up the row by order id
        /// text. If no row matches, the counters are still updated but no row shows the result. On
        /// failure the row shows ErrorInfo.
        /// </summary>
        void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            var target = OrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (target != null)
                {
                    target.ReturnFlag = req.IsSuccess;
                    target.OrderMsg = "撤单成功";
                }

                SuccessCount++;
            }
            else
            {
                if (target != null)
                {
                    target.ReturnFlag = req.IsSuccess;
                    target.OrderMsg = req.ErrorInfo;
                }

                FailCount++;
            }

        }
    }
}
