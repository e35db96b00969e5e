/*
 * Runs a two-stage confirmation dialog for designated securities return. ShowOrderInfoRsps loads
 * the rows and chooses order or command mode. The first ConfirmCommand execution switches the
 * dialog to feedback mode and sends one asynchronous request per row with a positive quantity. The
 * second execution closes the window. Each request carries the row's SendId as text in StrTag, and
 * the shared callback uses that tag to find the row, write the outcome into OrderMsg and
 * ReturnFlag, and increment SuccessCount or FailCount. ShowOrderInfoRsps must run before
 * confirming, because DoOrder reads OrderList and IsCommand.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Rzrq;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;

using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资融券->指定还券确认和订单/指令下达界面
    /// </summary>
    public class LoanDesignatedReturnConfirmViewModel : LDWindowViewModel
    {
        private string _HeaderText = "指定还券";

        public string HeaderText
        {
            get { return _HeaderText; }
            set { SetProperty(ref _HeaderText, value); }
        }

        /// <summary>
        /// Starts collapsed and becomes Visible on the first confirm. IsNotOrdered below has no
        /// initializer, so it starts as Visible (the enum's zero value) and is collapsed at that
        /// point, swapping the two views.
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;

        public Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set { SetProperty(ref _IsOrdered, value); }
        }

        private Visibility _IsNotOrdered;

        public Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set { SetProperty(ref _IsNotOrdered, value); }
        }

        /// <summary>
        /// Set to true once sending starts and never cleared, so the dialog stays in feedback mode.
        /// </summary>
        private bool _HaveOrdered;

        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set { SetProperty(ref _HaveOrdered, value); }
        }

        /// <summary>
        /// TotalCount includes rows with zero quantity, which are never sent. FailCount grows both
        /// on local send rejections and on failed callbacks. SuccessCount grows only from
        /// successful callbacks.
        /// </summary>
        private int _TotalCount;

        public int TotalCount
        {
            get { return _TotalCount; }
            set { SetProperty(ref _TotalCount, value); }
        }

        private int _FailCount;

        public int FailCount
        {
            get { return _FailCount; }
            set { SetProperty(ref _FailCount, value); }
        }

        private int _SuccessCount;

        public int SuccessCount
        {
            get { return _SuccessCount; }
            set { SetProperty(ref _SuccessCount, value); }
        }

        private ObservableCollection<DirectRepaymentVoucherAccount> _OrderList = new ObservableCollection<DirectRepaymentVoucherAccount>();

        public ObservableCollection<DirectRepaymentVoucherAccount> OrderList
        {
            get { return _OrderList; }
            set { SetProperty(ref _OrderList, value); }
        }

        private string _ConfirmButtonText = "下达";

        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set { SetProperty(ref _ConfirmButtonText, value); }
        }

        private string _DirectionName = "订单方向";

        public string DirectionName
        {
            get { return _DirectionName; }
            set { SetProperty(ref _DirectionName, value); }
        }
        /// <summary>
        /// Chooses between the command request and the order request in DoOrder and in the feedback
        /// texts. Only ShowOrderInfoRsps sets it, and only to true.
        /// </summary>
        private bool IsCommand = false;
        /// <summary>
        /// 展示指定还券订单/指令二次确认框内容
        /// </summary>
        /// <param name="Orders"></param>
        public void ShowOrderInfoRsps(List<DirectRepaymentVoucherAccount> Orders, bool isCommand = false)
        {
            // TotalCount accumulates across calls while OrderList is replaced. For example, calls
            // with 3 rows and then 2 rows leave TotalCount at 5 and a list of 2.
            TotalCount += Orders.Count;
            OrderList = new ObservableCollection<DirectRepaymentVoucherAccount>(Orders);
            if (isCommand)
            {
                DirectionName = "指令方向";
                IsCommand = true;
            }
        }
        /// <summary>
        /// A plain field, not a notifying property, that gates DoConfirm: false means the next
        /// execution sends, true means it closes.
        /// </summary>
        public bool HaveConfirm = false;

        private ICommand _ConfirmCommand = null;
        /// <summary>
        /// Created lazily on first access and then reused, so every binding shares one command
        /// instance.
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

        void DoConfirm()
        {
            // On the first execution the UI switches to feedback and the requests are sent. The
            // early return keeps this click from also closing the window. Any later execution
            // falls through to Close(true).
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = IsCommand ? "指令下达反馈" : "订单下达反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                // Every row, including zero-quantity rows, first gets the sending text. DoOrder
                // later overwrites the zero-quantity rows.
                foreach(var item in OrderList)
                {
                    item.OrderMsg = IsCommand ? "指令发送中。。。" : "订单发送中。。。";
                }
                DoOrder();
                return;
            }
            Close(true);
        }
        //下达订单
        private void DoOrder()
        {
            Operator o = OperatorManager.Instance.GetOperatorInfo();
            if (IsCommand)
            {
                // A batch number of zero is treated as a failure: an error is logged and nothing
                // is sent, so every row keeps its sending text and the counters stay unchanged.
                int BatchNo = o.GetMaxCommandBatchNo();
                if (BatchNo == 0)
                {
                    MessageLogCenter.Instance.AddErrorMessage("获取批号接口调用失败");
                    return;
                }
                // Numbers only the rows that are sent, counting up from 0. With quantities 100, 0
                // and 50, the first row gets SendId 0, the third gets 1, and the middle row keeps
                // whatever SendId it already had.
                int sendId = 0;
                //控制不发送数量为零的订单
                foreach (var order in OrderList.Where(item => { return item.OrderQty > 0.000001; }).ToList())
                {
                    ///赋值发送订单的标志
                    order.SendId = sendId;
                    // Each request is built from the operator's CommonDTO, and menu_no is looked
                    // up from that request's function code.
                    ReqFunctdsecuL_3_66DTO Rzrq_Command = new ReqFunctdsecuL_3_66DTO(o.CommonDTO);
                    Rzrq_Command.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(Rzrq_Command.CommonDTO.func_code);
                    Rzrq_Command.comm_oper_way = "78";
                    Rzrq_Command.co_no = Rzrq_Command.CommonDTO.opor_co_no;
                    Rzrq_Command.exch_group_no = order.Exch_group_No;
                    Rzrq_Command.asset_acco_no = order.AssetAccoNo;
                    Rzrq_Command.exch_no = order.Exchange_No;
                    Rzrq_Command.stock_code = order.StockCode;
                    Rzrq_Command.comm_dir = order.Direction;
                    //金额订单
                    if (order.Direction == 14)
                    {
                        Rzrq_Command.comm_amt = order.OrderQty;
                    }
                    else
                    {
                        Rzrq_Command.comm_qty = order.OrderQty;
                    }
                    // Every request uses a fixed limit price of 1.0, whatever the stock.
                    Rzrq_Command.comm_limit_price = (double)1.000;
                    Rzrq_Command.comm_batch_no = BatchNo;
                    // The callback finds this row by comparing StrTag with SendId.ToString(), so
                    // the two must stay in step.
                    Rzrq_Command.StrTag = sendId.ToString();
                    string MsgFeedback = string.Empty;
                    // A false return means the request was rejected before sending: MsgFeedback
                    // becomes the row's message and FailCount grows. A true return leaves the
                    // result to the callback, which fires for this request within the 5000 timeout
                    // or reports failure. sendId advances in both cases.
                    if (!o.TradeLogic.AsyncSend(Rzrq_Command, ref MsgFeedback, req_OnSpotOrderReceviedCallBack, 5000))
                    {
                        order.OrderMsg = MsgFeedback;                        
                        FailCount++;
                    }
                    sendId++;
                }
            }
            else
            {
                // Mirrors the command branch, but takes its batch number from GetOrderBatchNo and
                // fills the order fields of the order request.
                int BatchNo = o.GetOrderBatchNo();
                if (BatchNo == 0)
                {
                    MessageLogCenter.Instance.AddErrorMessage("获取批号接口调用失败");
                    return;
                }
                int sendId = 0;
                //控制不发送数量为零的订单
                foreach (var order in OrderList.Where(item => { return item.OrderQty > 0.000001; }).ToList())
                {
                    ///赋值发送订单的标志
                    order.SendId = sendId;
                    ReqFunctdsecuL_4_130DTO Rzrq_Order = new ReqFunctdsecuL_4_130DTO(o.CommonDTO);
                    Rzrq_Order.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(Rzrq_Order.CommonDTO.func_code);
                    Rzrq_Order.order_oper_way = "83";
                    Rzrq_Order.exch_group_no = order.Exch_group_No;
                    Rzrq_Order.asset_acco_no = order.AssetAccoNo;
                    Rzrq_Order.exch_no = order.Exchange_No;
                    Rzrq_Order.stock_code = order.StockCode;
                    Rzrq_Order.order_dir = order.Direction;
                    //金额订单
                    if (order.Direction == 14)
                    {
                        Rzrq_Order.order_amt = order.OrderQty;
                    }
                    else
                    {
                        Rzrq_Order.order_qty = order.OrderQty;
                    }
                    Rzrq_Order.order_price = (double)1.000;
                    Rzrq_Order.order_batch_no = BatchNo;
                    Rzrq_Order.StrTag = sendId.ToString();
                    string MsgFeedback = string.Empty;
                    if (!o.TradeLogic.AsyncSend(Rzrq_Order, ref MsgFeedback, req_OnSpotOrderReceviedCallBack, 5000))
                    {
                        order.OrderMsg = MsgFeedback;
                        FailCount++;
                    }
                    sendId++;
                }
            }
            //重置订单状态
            foreach (var order in OrderList.Where(item => { return item.OrderQty < 0.000001; }))
            {
                // Overwrites the sending text on rows that were filtered out before sending, so
                // they don't appear to be pending.
                order.OrderMsg = "归还数量为零，未下达";
            }
        }

        /// <summary>
        /// Detaches itself first so this handler does not run again for the same request object.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            // The row is matched by the SendId text held in StrTag. Rows that were skipped still
            // hold their default SendId, so only rows that were sent are matched.
            var order = OrderList.FirstOrDefault(o => { return o.OrderQty > 0.000001 && o.SendId.ToString() == req.StrTag; });
            // The counters are updated even when no row matches the tag, so SuccessCount plus
            // FailCount can count responses without a visible row.
            if (req.IsSuccess)
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = IsCommand ? "指令下达成功" : "订单下达成功";
                }
                SuccessCount++;
            }
            else//否则会返回错误信息
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }
    }
}
