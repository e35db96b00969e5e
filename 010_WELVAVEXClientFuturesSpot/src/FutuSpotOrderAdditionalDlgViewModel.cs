/*
 * Drives a dialog that resubmits a batch of futures and spot orders and then reports the result
 * for each order. The constructor copies the two input lists into observable collections, adds
 * their sizes into TotalCount, and hooks each item's ChangeAction to a price-linking handler.
 * Through that hook, editing one order's new price can copy it to other orders in the same list,
 * depending on IsLinkPrice and IsAllLinkPrice. ConfirmCommand works in two stages: the first run
 * switches the header, the button text and the visibility flags to the feedback layout and sends
 * one asynchronous request per order, spot orders first and then futures; the second run closes
 * the window. Each reply callback finds its row by the order id carried in StrTag, then updates
 * the row's message and the success or failure counters.
 */
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Linq;


using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    class FutuSpotOrderAdditionalDlgViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Left at the enum's zero value, which is Visible, so the pre-send content shows until
        /// DoConfirm collapses it. IsOrdered starts Collapsed and acts as its opposite.
        /// </summary>
        private System.Windows.Visibility _IsNotOrdered;

        public System.Windows.Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set { this.SetProperty(ref _IsNotOrdered,value); }
        }

        /// <summary>
        /// Set to true only once, in DoConfirm, together with the visibility switches; nothing here
        /// sets it back to false.
        /// </summary>
        private bool _HaveOrdered;

        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set { this.SetProperty(ref _HaveOrdered,value); }
        }

        /// <summary>
        /// Sum of both input list sizes, fixed in the constructor; for 2 futures and 3 spot orders
        /// it is 5. SuccessCount and FailCount rise once per reply or per immediate send failure,
        /// so their sum can be compared with it.
        /// </summary>
        private int _TotalCount;

        public int TotalCount
        {
            get { return _TotalCount; }
            set { this.SetProperty(ref _TotalCount,value); }
        }

        private int _FailCount;

        public int FailCount
        {
            get { return _FailCount; }
            set { this.SetProperty(ref _FailCount,value); }
        }

        private int _SuccessCount;

        public int SuccessCount
        {
            get { return _SuccessCount; }
            set { this.SetProperty(ref _SuccessCount,value); }
        }

        private string _HeaderText = "订单补单";

        public string HeaderText
        {
            get { return _HeaderText; }
            set { this.SetProperty(ref _HeaderText, value); }
        }

        private System.Windows.Visibility _IsOrdered = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set { this.SetProperty(ref _IsOrdered, value); }
        }

        /// <summary>
        /// Starts as an empty collection, so the constructor's loops and DoConfirm's Count checks
        /// still work when no futures orders are given. The constructor replaces it only when the
        /// input list is non-empty.
        /// </summary>
        private ObservableCollection<FutuSpotOrderAdditionalModel> _FutuOrderList=new ObservableCollection<FutuSpotOrderAdditionalModel>();

        public ObservableCollection<FutuSpotOrderAdditionalModel> FutuOrderList
        {
            get { return _FutuOrderList; }
            set { this.SetProperty(ref _FutuOrderList,value); }
        }

        private ObservableCollection<FutuSpotOrderAdditionalModel> _SpotOrderList=new ObservableCollection<FutuSpotOrderAdditionalModel>();

        public ObservableCollection<FutuSpotOrderAdditionalModel> SpotOrderList
        {
            get { return _SpotOrderList; }
            set { this.SetProperty(ref _SpotOrderList,value); }
        }

        /// <summary>
        /// When true, a price edit on one order is copied to other orders in the same list that
        /// have the same Order_dir and StockCode. It is ignored while IsAllLinkPrice is true.
        /// </summary>
        bool isLinkPrice = false;
        public bool IsLinkPrice
        {
            get { return isLinkPrice; }
            set
            {
                this.SetProperty(ref isLinkPrice, value);
            }
        }

        /// <summary>
        /// When true, a price edit is copied to every order in the same list regardless of
        /// direction or code, and it takes precedence over IsLinkPrice.
        /// </summary>
        bool _isAllLinkPrice = false;

        public bool IsAllLinkPrice
        {
            get { return _isAllLinkPrice; }
            set
            {
                this.SetProperty(ref _isAllLinkPrice, value); 
            }
        }
        Telerik.Windows.Controls.InputMode timeInputMode;

        public Telerik.Windows.Controls.InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { this.SetProperty(ref timeInputMode,value); }
        }
        private string _ConfirmButtonText = "补单";

        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set { this.SetProperty(ref _ConfirmButtonText,value); }
        }

        /// <summary>
        /// Copied into every resubmit request's order_oper_way field; starts as "36" and is always
        /// overwritten by the constructor argument.
        /// </summary>
        string order_oper_way = "36";

        /// <summary>
        /// Both lists must be non-null, because Count is read directly. The handlers are wired
        /// after the collections are replaced, so they attach to the items actually shown. Futures
        /// items get ChangeFutuPrice and spot items get ChangeSpotPrice, which keeps each price
        /// edit inside its own list.
        /// </summary>
        public FutuSpotOrderAdditionalDlgViewModel(List<FutuSpotOrderAdditionalModel> futuOrders, List<FutuSpotOrderAdditionalModel> spotOrders, string orderOperWay = "36")
        {

            if (futuOrders.Count > 0)
            {
                TotalCount += futuOrders.Count;
                FutuOrderList = new ObservableCollection<FutuSpotOrderAdditionalModel>(futuOrders);
            }
            if (spotOrders.Count > 0)
            {
                TotalCount += spotOrders.Count;
                SpotOrderList = new ObservableCollection<FutuSpotOrderAdditionalModel>(spotOrders);
            }
            foreach (var item in FutuOrderList)
            {
                item.ChangeAction = ChangeFutuPrice;
            }
            foreach (var item in SpotOrderList)
            {
                item.ChangeAction = ChangeSpotPrice;
            }

            order_oper_way = orderOperWay;
        }

        /// <summary>
        /// 联动价格
        /// </summary>
        /// <param name="newprice"></param>
        public void ChangeFutuPrice(FutuSpotOrderAdditionalModel newprice) {
            // Items not found in the futures list by Contains are ignored, so a callback from an
            // item outside this dialog changes nothing.
            if (!FutuOrderList.Contains(newprice))
            {
                return;
            }
            // All-link mode also writes the source item's price back onto itself. Every item ends
            // with IsChangeOthers set to true, including items where it was false before.
            if (IsAllLinkPrice)
            {
                foreach (var item in FutuOrderList)
                {
                    //设置当前回调状态为不联动
                    item.IsChangeOthers = false;
                    //设置新的价格
                    item.NewOrder_price = newprice.NewOrder_price;
                    //还原回调状态
                    item.IsChangeOthers = true;
                }
            }
            else if (IsLinkPrice)
            {
                foreach (var item in FutuOrderList)
                {
                    // Only same-side, same-contract siblings are updated. For example, with two
                    // buy orders and one sell order on the same StockCode, editing one buy order's
                    // price updates the other buy order and leaves the sell order unchanged. The
                    // reference comparison skips the source item itself.
                    if (item!=newprice&&item.Order_dir==newprice.Order_dir&&item.StockCode==newprice.StockCode)
                    {
                        //设置当前回调状态为不联动
                        item.IsChangeOthers = false;
                        //设置新的价格
                        item.NewOrder_price = newprice.NewOrder_price;
                        //还原回调状态
                        item.IsChangeOthers = true;
                    }
                }
            }
        }
        /// <summary>
        /// 联动价格
        /// </summary>
        /// <param name="newprice"></param>
        public void ChangeSpotPrice(FutuSpotOrderAdditionalModel newprice) {
            // Mirrors ChangeFutuPrice over SpotOrderList; a spot item never reaches futures
            // orders, and a futures item never reaches spot orders.
            if (!SpotOrderList.Contains(newprice))
            {
                return;
            }
            if (IsAllLinkPrice)
            {
                foreach (var item in SpotOrderList)
                {
                    //设置当前回调状态为不联动
                    item.IsChangeOthers = false;
                    //设置新的价格
                    item.NewOrder_price = newprice.NewOrder_price;
                    //还原回调状态
                    item.IsChangeOthers = true;
                }
            }
            else if (IsLinkPrice)
            {
                foreach (var item in SpotOrderList)
                {
                    if (item != newprice && item.Order_dir == newprice.Order_dir && item.StockCode == newprice.StockCode)
                    {
                        //设置当前回调状态为不联动
                        item.IsChangeOthers = false;
                        //设置新的价格
                        item.NewOrder_price = newprice.NewOrder_price;
                        //还原回调状态
                        item.IsChangeOthers = true;
                    }
                }
            }
        }

        #region  命令
        /// <summary>
        /// Public two-stage flag: false means the next confirm sends the orders, and true means it
        /// closes the window. Nothing resets it, so this command sends the orders at most once per
        /// view model.
        /// </summary>
        public bool HaveConfirm = false;
        /// <summary>
        /// Created lazily on the first read and reused afterwards. It has no CanExecute, so the
        /// command stays enabled in both stages.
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
        private DelegateCommand _ConfirmCommand;



        private void DoConfirm()
        {
            if (HaveConfirm == false)
            {
                HaveConfirm = true;
                this.HeaderText = "订单补单反馈";
                this.IsOrdered = Visibility.Visible;
                this.IsNotOrdered = Visibility.Collapsed;
                this.HaveOrdered = true;
                this.ConfirmButtonText = "确定";
                // Every row's message is set to the sending text before any request goes out. A
                // row whose send fails at once overwrites this with the error, while the other
                // rows wait for their callback. Spot orders are sent before futures orders.
                if (SpotOrderList.Count > 0)
                {

                    foreach (var item in SpotOrderList)
                    {
                        item.OrderMsg = "订单补单发送中。。。";
                    }
                    DoAdditionalSpotOrder();
                }
                if (FutuOrderList.Count > 0)
                {
                    foreach (var item in FutuOrderList)
                    {
                        item.OrderMsg = "订单补单发送中。。。";
                    }
                    DoAdditionalFutuOrder();
                }


            }
            else
            {
                // The second and any later runs close the window, passing true.
                this.Close(true);
            }
        }
        private void DoAdditionalFutuOrder()
        {
            // One operator snapshot supplies the common header, the trade sender and the callback
            // context for every request in the loop.
            Operator onlyOp = OperatorManager.Instance.GetOperatorInfo();
            foreach (var order in FutuOrderList)
            {
                WELVAVEX.Client.Contract.ReqFunctdfutuL_4_11DTO exreq = new ReqFunctdfutuL_4_11DTO(onlyOp.CommonDTO);
                // The menu number is looked up from the function code already set on the request's
                // common header.
                exreq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(exreq.CommonDTO.func_code);
                exreq.order_oper_way = order_oper_way;
                exreq.hedge_type = order.HedgeType;
                exreq.exch_group_no = order.ExchangeGroupNo;
                exreq.asset_acco_no = order.AccountNo;
                exreq.exch_no = order.Exchange_no;
                exreq.contrc_code = order.StockCode;
                exreq.contrc_name = order.StockName;
                exreq.contrc_dir = order.OpenClose;
                exreq.order_dir = order.Order_dir;
                exreq.order_qty = order.NewOrder_qty;
                exreq.order_price = order.NewOrder_price;
                exreq.order_batch_no = order.OrderBatchNo;
                // The order id as a string is the only link from the reply back to its row; the
                // callback matches on it.
                exreq.StrTag = order.Order_Id.ToString();
                string errormsg;
                // A send failure is handled synchronously here: the row gets the returned error
                // and FailCount goes up without waiting for a callback. The value 5000 is passed
                // to AsyncSend as given.
                if (!onlyOp.TradeLogic.AsyncSend(exreq, out errormsg, req_OnFutuOrderReceviedCallBack, 5000))
                {
                    order.OrderMsg = errormsg;
                    FailCount++;
                }
            }
        }

        void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Detaches itself from the request first, so that this request does not invoke the
            // handler again.
            req.OnReceviedCallBack -= req_OnFutuOrderReceviedCallBack;
            // Matches rows by the string form of Order_Id; if ids are duplicated, the first row
            // wins. If no row matches, only the counter changes.
            var order = FutuOrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = "订单补单成功";
                }
                // Counted even when no row matched, so the counters reflect replies rather than
                // updated rows.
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
        private void DoAdditionalSpotOrder()
        {
            // Follows the same flow as the futures sender, using the spot request type. That
            // request has no hedge type, contract name or open/close field, and it also carries
            // ProductNo in IntTag.
            Operator onlyOp = OperatorManager.Instance.GetOperatorInfo();
            foreach (var order in SpotOrderList)
            {
                WELVAVEX.Client.Contract.ReqFunctdsecuL_4_11DTO exreq = new ReqFunctdsecuL_4_11DTO(onlyOp.CommonDTO);
                exreq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(exreq.CommonDTO.func_code);
                exreq.order_oper_way = order_oper_way;
                exreq.exch_group_no = order.ExchangeGroupNo;
                exreq.asset_acco_no = order.AccountNo;
                exreq.exch_no = order.Exchange_no;
                exreq.stock_code = order.StockCode;
                exreq.order_dir = order.Order_dir;
                exreq.order_qty = order.NewOrder_qty;
                exreq.order_price = order.NewOrder_price;
                exreq.order_batch_no = order.OrderBatchNo;
                exreq.StrTag = order.Order_Id.ToString();
                exreq.IntTag = order.ProductNo;
                string errormsg;
                if (!onlyOp.TradeLogic.AsyncSend(exreq, out errormsg, req_OnSpotOrderReceviedCallBack, 5000))
                {
                    order.OrderMsg = errormsg;
                    FailCount++;
                }
            }
        }

        /// <summary>
        /// Uses the same unsubscribe, matching and counting steps as the futures callback, applied
        /// to SpotOrderList.
        /// </summary>
        void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            var order = SpotOrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = "订单补单成功";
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
