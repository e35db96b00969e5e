/*
 * Asks for a second confirmation of a list of DirectRepaymentVoucherAccount rows, then submits
 * them as either commands or orders. ShowOrderInfoRsps loads the rows and, through isCommand,
 * picks the mode. The mode changes the column heading, the status texts and the request type. The
 * first confirm fetches a batch number for the chosen mode and sends each row whose quantity is
 * above 0.000001. Those rows get SendIds numbered from 0 and carried in StrTag. Rows at or near
 * zero are labelled as not sent. The shared callback matches each reply to its row and updates the
 * success and fail counters. A second confirm closes the dialog.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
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
    /// The designated repayment dialog; its view model is FinaDesignatedReturnConfirmViewModel.
    /// </summary>
    public partial class FinaDesignatedReturnConfirmView : LDWindowView
    {
        public FinaDesignatedReturnConfirmView()
        {
            InitializeComponent();
        }
    }

    public class FinaDesignatedReturnConfirmViewModel : LDWindowViewModel
    {
        #region 二次确认相关

        /// <summary>
        /// IsCommand is set only by ShowOrderInfoRsps. It selects the command request
        /// (ReqFunctdsecuL_3_66DTO) over the order request (ReqFunctdsecuL_4_130DTO) and chooses
        /// the matching status texts.
        /// </summary>
        bool IsCommand = false;

        private string _HeaderText = "指定还款";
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

        private ObservableCollection<DirectRepaymentVoucherAccount> _OrderList = new ObservableCollection<DirectRepaymentVoucherAccount>();
        public ObservableCollection<DirectRepaymentVoucherAccount> OrderList
        {
            get { return _OrderList; }
            set { SetProperty(ref _OrderList, value); }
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

        /// <summary>
        /// DirectionName is the heading text for the direction column. It changes to the command
        /// wording when the dialog runs in command mode.
        /// </summary>
        private string _DirectionName = "订单方向";

        public String DirectionName
        {
            get { return _DirectionName; }
            set { SetProperty(ref _DirectionName, value); }
        }

        public FinaDesignatedReturnConfirmViewModel()
            : base()
        {
        }

        /// <summary>
        /// TotalCount adds the new row count to any earlier total, but OrderList is replaced. For
        /// example, loading 3 rows and then 2 gives TotalCount 5 with only 2 rows shown. Passing
        /// isCommand false leaves an earlier true setting in place.
        /// </summary>
        public void ShowOrderInfoRsps(List<DirectRepaymentVoucherAccount> Orders, bool isCommand = false)
        {
            TotalCount = TotalCount + Orders.Count;
            OrderList = new ObservableCollection<DirectRepaymentVoucherAccount>(Orders);
            if (isCommand)
            {
                DirectionName = "指令方向";
                IsCommand = true;
            }
        }

        /// <summary>
        /// The command is built once on first read and cached, so all bindings invoke the same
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


        /// <summary>
        /// The first call switches the dialog into feedback mode, marks every row as sending and
        /// submits the rows. Any later call closes the window with a true result.
        /// </summary>
        void DoConfirm()
        {
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = IsCommand ? "指令下达反馈" : "订单下达反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                foreach (var order in OrderList)
                {
                    order.OrderMsg = IsCommand ? "指令发送中。。。" : "订单发送中。。。";
                }

                //订单逻辑
                DoOrder();
            }
            else
            {
                Close(true);
            }
        }

        /// <summary>
        /// Both branches send one request per row whose quantity is above zero, and all rows in one
        /// submit share the same batch number. Only synchronous send failures are counted here.
        /// Replies are counted in the callback.
        /// </summary>
        private void DoOrder()
        {
            var curOperator = OperatorManager.Instance.GetOperatorInfo();

            if (IsCommand)
            {
                int batchNo = curOperator.GetMaxCommandBatchNo();
                // A batch number of 0 is treated as a failure. The error is logged and the method
                // returns before sending anything. Rows keep the "sending" text, no counter
                // changes, and the zero-quantity labels below are never applied.
                if (batchNo == 0)
                {
                    MessageLogCenter.Instance.AddErrorMessage("获取批号接口调用失败");
                    return;
                }
                // SendId starts at 0 for each submit and goes up for every row attempted,
                // including rows whose send fails. For example, three sendable rows get 0, 1 and
                // 2.
                int sendId = 0;
                string errInfo = null;
                // The filter is copied with ToList before the loop starts. The 0.000001 threshold
                // treats tiny float quantities as zero, so those rows are never sent.
                foreach (var order in OrderList.Where(o => o.OrderQty > 0.000001).ToList())
                {
                    order.SendId = sendId;
                    var req = new ReqFunctdsecuL_3_66DTO(curOperator.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                    req.comm_oper_way = "78";
                    req.co_no = req.CommonDTO.opor_co_no;
                    req.exch_group_no = order.Exch_group_No;
                    req.asset_acco_no = order.AssetAccoNo;
                    req.exch_no = order.Exchange_No;
                    req.stock_code = order.StockCode;
                    req.comm_dir = order.Direction;
                    // Direction 14 sends the quantity as comm_amt, and any other direction sends
                    // it as comm_qty. The order branch follows the same rule with order_amt and
                    // order_qty.
                    if (order.Direction == 14)
                    {
                        req.comm_amt = order.OrderQty;
                    }
                    else
                    {
                        req.comm_qty = order.OrderQty;
                    }
                    // The limit price is fixed at 1.0 for every command. The order branch likewise
                    // sends a fixed order_price of 1.0.
                    req.comm_limit_price = 1.0;
                    req.comm_batch_no = batchNo;
                    // StrTag holds the SendId as text so the callback can match the reply to this
                    // row.
                    req.StrTag = sendId.ToString();
                    if (!curOperator.TradeLogic.AsyncSend(req, ref errInfo, req_OnSpotOrderReceviedCallBack, 5000))
                    {
                        order.OrderMsg = errInfo;
                        FailCount++;
                    }

                    sendId++;
                }
            }
            else
            {
                // Order mode gets its batch number from GetOrderBatchNo, not from the command
                // batch source. A value of 0 aborts in the same way as in command mode.
                int batchNo = curOperator.GetOrderBatchNo();
                if (batchNo == 0)
                {
                    MessageLogCenter.Instance.AddErrorMessage("获取批号接口调用失败");
                    return;
                }
                int sendId = 0;
                string errInfo = null;
                foreach (var order in OrderList.Where(o => o.OrderQty > 0.000001).ToList())
                {
                    order.SendId = sendId;
                    var req = new ReqFunctdsecuL_4_130DTO(curOperator.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                    req.order_oper_way = "83";
                    req.exch_group_no = order.Exch_group_No;
                    req.asset_acco_no = order.AssetAccoNo;
                    req.exch_no = order.Exchange_No;
                    req.stock_code = order.StockCode;
                    req.order_dir = order.Direction;
                    if (order.Direction == 14)
                    {
                        req.order_amt = order.OrderQty;
                    }
                    else
                    {
                        req.order_qty = order.OrderQty;
                    }
                    req.order_price = 1.0;
                    req.order_batch_no = batchNo;
                    req.StrTag = sendId.ToString();
                    if (!curOperator.TradeLogic.AsyncSend(req, ref errInfo, req_OnSpotOrderReceviedCallBack, 5000))
                    {
                        order.OrderMsg = errInfo;
                        FailCount++;
                    }

                    sendId++;
                }
            }

            // This runs after sending and labels the rows skipped for a zero amount. A quantity of
            // exactly 0.000001 matches neither filter, so that row keeps the "sending" text.
            foreach (var order in OrderList.Where(o => o.OrderQty < 0.000001))
            {
                order.OrderMsg = "归还金额为零，未下达";
            }
        }

        /// <summary>
        /// The callback detaches itself, then searches only rows with a positive quantity. Skipped
        /// rows were never given a SendId by this submit, so they cannot match a StrTag. The result
        /// is counted even when no row matches.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDFastMessageAdapter>(req_OnSpotOrderReceviedCallBack);

            var order = OrderList.FirstOrDefault(o => o.OrderQty > 0.000001 && o.SendId.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = IsCommand ? "指令下达成功" : "订单下达成功";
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
