/*
 * Drives a dialog that resubmits a set of margin-trading orders and then shows the result for each
 * order. ShowOrderInfoRsps loads the rows and sets each row's ChangeAction to ChangePrice, which
 * copies an edited price to matching rows when IsLinkPrice is on. The confirm command works in two
 * stages. The first press switches the header, button text and visibility flags to the feedback
 * layout and sends one request per row through DoAdditionalOrder, and the second press closes the
 * window. Responses arrive in req_OnOrderReceviedCallBack, which finds the row by order id and
 * updates SuccessCount or FailCount.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    internal class MultiRzrqOrderAdditionalDlgViewModel : LDWindowViewModel
    {


        private string _HeaderText = "订单补单";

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
        /// Not initialised, so it starts as Visibility.Visible, the enum's zero value, while
        /// IsOrdered starts Collapsed; DoConfirm swaps the two.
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

        private bool isLinkPrice;
        /// <summary>  
        /// 联动价格  
        /// </summary>  
        public bool IsLinkPrice
        {
            get { return isLinkPrice; }
            set { SetProperty(ref isLinkPrice, value); }
        }
        private InputMode timeInputMode;
        public InputMode TimeInputMode
        {
            get
            {
                return timeInputMode;
            }
            set
            {
                SetProperty(ref timeInputMode, value);
            }
        }
        public MultiRzrqOrderAdditionalDlgViewModel()
        {
        }

        /// <summary>
        /// TotalCount is added to rather than set, so two calls with 3 and then 2 orders give 5,
        /// though OrderList then holds only the 2 new rows. The list is replaced, not appended to,
        /// and each new row gets ChangePrice as its ChangeAction.
        /// </summary>
        public void ShowOrderInfoRsps(List<MultiRzrqOrderModel> Orders)
        {
            TotalCount += Orders.Count;
            OrderList = new ObservableCollection<MultiRzrqOrderModel>(Orders);
            foreach (MultiRzrqOrderModel ev in OrderList)
            {
                ev.ChangeAction = new Action<MultiRzrqOrderModel>(ChangePrice);
            }
        }

        /// <summary>
        /// Rows not in the current OrderList are ignored. With IsLinkPrice on, the edited row's
        /// NewOrder_price is copied to every other row with the same Order_dir and StockCode. For
        /// example, with three rows for one stock (two buys and one sell), editing one buy changes
        /// only the other buy. IsChangeOthers is false during the copy and true afterward on every
        /// row touched.
        /// </summary>
        public void ChangePrice(MultiRzrqOrderModel newprice)
        {
            if (OrderList.Contains(newprice))
            {
                if (IsLinkPrice)
                {
                    foreach (MultiRzrqOrderModel model in OrderList)
                    {
                        if ((model != newprice) && (model.Order_dir == newprice.Order_dir) && (model.StockCode == newprice.StockCode))
                        {
                            model.IsChangeOthers = false;
                            model.NewOrder_price = newprice.NewOrder_price;
                            model.IsChangeOthers = true;
                        }
                    }
                }
            }
        }

        private string _ConfirmButtonText = "补单";

        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set
            {

                SetProperty(ref _ConfirmButtonText, value);
            }
        }
        /// <summary>
        /// A public field, not a property, so it raises no change notification; DoConfirm uses it
        /// to tell the first press from the second.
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
        /// Every row is marked as sending before any request goes out, so rows whose requests are
        /// never sent or never answered still show a status.
        /// </summary>
        private void DoConfirm()
        {
            if (HaveConfirm == false)
            {
                HaveConfirm = true;
                HeaderText = "订单补单反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                foreach (MultiRzrqOrderModel ev in OrderList)
                {
                    ev.OrderMsg = "订单补单发送中。。。";
                }
                DoAdditionalOrder();
            }
            else
            {
                // Second press: the window closes, with true passed to Close.
                Close(true);
            }
        }

        /// <summary>
        /// Rows are grouped by their existing OrderBatchNo, and each group gets one fresh number
        /// from GetOrderBatchNo. Rows with batch numbers 7, 7 and 9 therefore cause two calls, and
        /// the two batch-7 rows share one new number.
        /// </summary>
        private void DoAdditionalOrder()
        {

            Operator opInfo = OperatorManager.Instance.GetOperatorInfo();
            int newbatchno;
            ReqFunctdsecuL_4_130DTO req;
            string resultMessage;
            foreach (var value in OrderList.GroupBy(p => p.OrderBatchNo))
            {
                var batchno = value.FirstOrDefault().OrderBatchNo;
                newbatchno = opInfo.GetOrderBatchNo();
                // A zero batch number counts as failure: an error is logged and the whole group is
                // skipped, so its rows keep the sending message and are not added to FailCount.
                if (newbatchno == 0)
                {
                    string str = MessageLogCenter.FormatErrorText("获取批号接口调用失败", 0, 0, null, null, false);
                    MessageLogCenter.Instance.AddErrorMessage(str);
                    continue;
                }


                // Filtering OrderList by the group's batch number yields the same rows as the
                // group itself.
                foreach (var order in OrderList.Where(o => o.OrderBatchNo == batchno))
                {
                    req = new ReqFunctdsecuL_4_130DTO(opInfo.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                    req.order_oper_way = "81";
                    req.exch_group_no = order.Exch_group_No;
                    req.asset_acco_no = order.AssetAccoNo;
                    req.exch_no = order.Exchange_no;
                    req.stock_code = order.StockCode;
                    req.order_dir = order.Order_dir;
                    req.order_qty = order.NewOrder_qty;
                    req.order_price = order.NewOrder_price;
                    req.price_type = order.PriceType;
                    req.order_batch_no = newbatchno;
                    // The callback uses this order id text to find the row again.
                    req.StrTag = order.Order_Id.ToString();
                    // If AsyncSend returns false, its message is shown on the row and counted as a
                    // failure straight away.
                    if (!opInfo.TradeLogic.AsyncSend(req, out resultMessage, new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(req_OnOrderReceviedCallBack), 5000))
                    {
                        order.OrderMsg = resultMessage;
                        FailCount++;
                        continue; ;
                    }
                }
            }
        }

        /// <summary>
        /// The handler first detaches itself from the request's OnReceviedCallBack event. The row
        /// is found by comparing its order id text with StrTag. If no row matches, the counter
        /// still changes but no row is updated. ReturnFlag mirrors IsSuccess, and on failure the
        /// row shows ErrorInfo.
        /// </summary>
        void req_OnOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnOrderReceviedCallBack;
            var target = OrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (target != null)
                {
                    target.ReturnFlag = req.IsSuccess;
                    target.OrderMsg = "订单补单成功";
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
