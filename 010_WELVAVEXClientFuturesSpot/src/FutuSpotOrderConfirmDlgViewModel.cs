/*
 * A view model for a two-step confirmation dialog that shows up to one futures order and a list of
 * spot orders, then sends them and shows the result of each order in the same window. Each of the
 * three constructors picks a mode. Hedging mode saves basket data after all orders finish.
 * Arbitrage mode records a batch and plan number after all orders finish. Premium mode sends one
 * prebuilt request in place of the orders. ConfirmCommand drives everything: the first press
 * sends, and a later press closes. The send methods and their async callbacks share SuccessCount,
 * FailCount and TotalCount, and the follow-up save runs when SuccessCount plus FailCount reaches
 * TotalCount.
 */
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;
using System.Windows;
using LDsdkDefineEx;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 期现对冲、套利 现货 期货
    /// </summary>
    public class FutuSpotOrderConfirmDlgViewModel : LDWindowViewModel
    {
        #region Property
        /// <summary>
        /// 窗体标题
        /// </summary>
        private string _HeaderText = "订单二次确认框";
        /// <summary>
        /// Starts as the confirmation title; DoConfirm changes it to the feedback title once orders
        /// are sent.
        /// </summary>
        public string HeaderText
        {
            get { return _HeaderText; }
            set
            {
                SetProperty(ref _HeaderText, value);
            }
        }
        /// <summary>
        /// 是否下单成功提醒
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;
        /// <summary>
        /// Collapsed until DoConfirm sends the orders, then visible so the per-order result text
        /// can be seen.
        /// </summary>
        public Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set
            {
                SetProperty(ref _IsOrdered, value);
            }
        }

        /// <summary>
        /// 是否需要再次确认(期现对冲 篮子不显示 期货显示 )
        /// </summary>
        private Visibility _IsNotOrdered = Visibility.Collapsed;
        public Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set
            {
                SetProperty(ref _IsNotOrdered, value);
            }
        }
         
        /// <summary>
        /// 是否需要再次确认(期现对冲 没有订单下达成功之前 期现套利显示 )
        /// </summary>
        private bool _HaveOrdered = false;
        /// <summary>
        /// Set to true by DoConfirm together with IsOrdered, at the moment the dialog switches from
        /// confirming to reporting.
        /// </summary>
        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set
            {
                SetProperty(ref _HaveOrdered, value);
            }
        }
        /// <summary>
        /// 下单总单数
        /// </summary>
        private int _TotalCount = 0;
        /// <summary>
        /// Set only by the constructors: 1 if a futures order is given, plus the number of spot
        /// orders. For example, one futures order and three spot orders give 4, and the follow-up
        /// save starts when the fourth result, success or failure, is counted.
        /// </summary>
        public int TotalCount
        {
            get { return _TotalCount; }
            set
            {
                SetProperty(ref _TotalCount, value);
            }
        }

        /// <summary>
        /// 下单失败
        /// </summary>
        private int _FailCount = 0;
        /// <summary>
        /// Raised both when AsyncSend refuses a request and when a callback reports failure, so a
        /// refused send still counts toward TotalCount.
        /// </summary>
        public int FailCount
        {
            get { return _FailCount; }
            set
            {
                SetProperty(ref _FailCount, value);
            }
        }

        /// <summary>
        /// 下单成功
        /// </summary>
        private int _SuccessCount = 0;
        /// <summary>
        /// Raised only in the futures and spot callbacks when the reply reports success.
        /// </summary>
        public int SuccessCount
        {
            get { return _SuccessCount; }
            set
            {
                SetProperty(ref _SuccessCount, value);
            }
        }


        /// <summary>
        /// 期货所属品种
        /// </summary>
        private string _FutuProduct;
        public string FutuProduct
        {
            get { return _FutuProduct; }
            set
            {
                SetProperty(ref _FutuProduct, value);
            }
        }


        /// <summary>
        /// 期货账户
        /// </summary>
        private string _FutuAccount;
        public string FutuAccount
        {
            get { return _FutuAccount; }
            set
            {
                SetProperty(ref _FutuAccount, value);
            }
        }

        /// <summary>
        /// 期货交易单元
        /// </summary>
        private string _FutuExchangeGroup;
        public string FutuExchangeGroup
        {
            get { return _FutuExchangeGroup; }
            set
            {
                SetProperty(ref _FutuExchangeGroup, value);
            }
        }

        /// <summary>
        /// 期货交易单元列显示或隐藏
        /// </summary>
        private Visibility _IsExchangeGroupVisibility = ConfigDataCenter.IsNotShowExchangeGroup ? Visibility.Collapsed : Visibility.Visible;
        /// <summary>
        /// Read-only; fixed when the view model is created from the configuration flag, so later
        /// changes to that flag do not affect an open dialog.
        /// </summary>
        public Visibility IsExchangeGroupVisibility
        {
            get { return _IsExchangeGroupVisibility; }
        }
        /// <summary>
        /// 升贴水
        /// </summary>
        private double _PremiumDiscountPrice;
        public double PremiumDiscountPrice
        {
            get { return _PremiumDiscountPrice; }
            set
            {
                SetProperty(ref _PremiumDiscountPrice, value);
            }
        }

        /// <summary>
        /// 升贴水列显示或隐藏
        /// </summary>
        private Visibility _IsPremiumDiscount = Visibility.Collapsed;
        /// <summary>
        /// Made visible only by the premium constructor, which also fills PremiumDiscountPrice.
        /// </summary>
        public Visibility IsPremiumDiscount
        {
            get { return _IsPremiumDiscount; }
            set
            {
                SetProperty(ref _IsPremiumDiscount, value);
            }
        }
        /// <summary>
        /// 期货订单
        /// </summary>
        private ObservableCollection<FutuSpotOrderConfirmModel> _FutuOrderList = new ObservableCollection<FutuSpotOrderConfirmModel>();
        /// <summary>
        /// The constructors add at most one item, and DoFutuOrder and its callback always work on
        /// index 0.
        /// </summary>
        public ObservableCollection<FutuSpotOrderConfirmModel> FutuOrderList
        {
            get { return _FutuOrderList; }
            set
            {
                SetProperty(ref _FutuOrderList, value);
            }
        }

        /// <summary>
        /// 现货所属品种
        /// </summary>
        private string _SpotProduct;
        public string SpotProduct
        {
            get { return _SpotProduct; }
            set
            {
                SetProperty(ref _SpotProduct, value);
            }
        }

        /// <summary>
        /// 现货账户
        /// </summary>
        private string _SpotAccount;
        public string SpotAccount
        {
            get { return _SpotAccount; }
            set
            {
                SetProperty(ref _SpotAccount, value);
            }
        }

        /// <summary>
        /// 现货交易单元
        /// </summary>
        private string _SpotExchangeGroup;
        public string SpotExchangeGroup
        {
            get { return _SpotExchangeGroup; }
            set
            {
                SetProperty(ref _SpotExchangeGroup, value);
            }
        }
        /// <summary>
        /// 现货订单
        /// </summary>
        private ObservableCollection<FutuSpotOrderConfirmModel> _SpotOrderList = new ObservableCollection<FutuSpotOrderConfirmModel>();
        /// <summary>
        /// The constructors replace this with a new collection built from the caller's list, so
        /// later changes to that list do not show here.
        /// </summary>
        public ObservableCollection<FutuSpotOrderConfirmModel> SpotOrderList
        {
            get { return _SpotOrderList; }
            set
            {
                SetProperty(ref _SpotOrderList, value);
            }
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        private string _ConfirmButtonText = "下达";
        /// <summary>
        /// After the first press DoConfirm renames the button, because from then on pressing it
        /// closes the dialog.
        /// </summary>
        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set
            {
                SetProperty(ref _ConfirmButtonText, value);
            }
        }
        /// <summary>
        /// Stays false until the first confirmation goes through. After that it stops orders being
        /// sent twice: a later press closes the dialog, or does nothing in premium mode.
        /// </summary>
        public bool HaveConfirm = false;
        /// <summary>
        /// True unless an arbitrage constructor ran. It selects the order_oper_way code and whether
        /// DoSaveBasketHedg or DoAddProjectMonitorOrder runs after the last result.
        /// </summary>
        private bool IsHedging = true;

        /// <summary>
        /// Basket values are set only by the hedging constructor and read only by DoSaveBasketHedg,
        /// which sends zero for several of them when there are no spot orders.
        /// </summary>
        private ulong BasketId;
        private string BasketName;
        private double BasketCopies;
        private double ReplaceCash;
        private double PanKou;
        private double BasketBaseDiff;
        private double NameBaseDiff;
        private double TrackBaseDiff;

        /// <summary>
        /// The hedging constructor keeps this default, while both arbitrage constructors overwrite
        /// it with the caller's value.
        /// </summary>
        public ConfigType CallType = (ConfigType)1047;

        /// <summary>
        /// Non-null only after the premium constructor. When set, DoConfirm sends this request in
        /// place of the futures and spot orders.
        /// </summary>
        private ReqFuncpubL_19_409DTO AddOrder;
        #endregion

        #region
        /// <summary>
        /// 期现对冲
        /// </summary>
        /// <param name="futuOrder"></param>
        /// <param name="spotOrders"></param>
        /// <param name="futuPd"></param>
        /// <param name="futuAc"></param>
        /// <param name="futuEx"></param>
        /// <param name="spotPd"></param>
        /// <param name="spotAc"></param>
        /// <param name="spotEx"></param>
        /// <param name="_BasketId"></param>
        /// <param name="_BasketName"></param>
        /// <param name="_BasketCopies"></param>
        /// <param name="_ReplaceCash"></param>
        /// <param name="_PanKou"></param>
        /// <param name="_BasketBaseDiff"></param>
        /// <param name="_NameBaseDiff"></param>
        /// <param name="_TrackBaseDiff"></param>
        public FutuSpotOrderConfirmDlgViewModel(FutuSpotOrderConfirmModel futuOrder, List<FutuSpotOrderConfirmModel> spotOrders, string futuPd,
            string futuAc, string futuEx, string spotPd, string spotAc, string spotEx,
            ulong _BasketId, string _BasketName, double _BasketCopies, double _ReplaceCash, double _PanKou, double _BasketBaseDiff, double _NameBaseDiff, double _TrackBaseDiff)
        {
            // A null futuOrder leaves the futures side empty, and its product, account and trading
            // unit stay null. spotOrders is read with Count, so callers pass a list that may be
            // empty but not null.
            if (futuOrder != null)
            {
                TotalCount++;
                this.FutuProduct = futuPd;
                this.FutuAccount = futuAc;
                this.FutuExchangeGroup = futuEx;
                this.FutuOrderList.Add(futuOrder);
            }
            if (spotOrders.Count > 0)
            {
                TotalCount += spotOrders.Count;
                this.SpotProduct = spotPd;
                this.SpotAccount = spotAc;
                this.SpotExchangeGroup = spotEx;
                this.SpotOrderList = new ObservableCollection<FutuSpotOrderConfirmModel>(spotOrders);
            }
            // Basket values are stored even when one side is empty; DoSaveBasketHedg decides which
            // of them to send as zero.
            this.BasketId = _BasketId;
            this.BasketName = _BasketName;
            this.BasketCopies = _BasketCopies;
            this.ReplaceCash = _ReplaceCash;
            this.PanKou = _PanKou;
            this.BasketBaseDiff = _BasketBaseDiff;
            this.NameBaseDiff = _NameBaseDiff;
            this.TrackBaseDiff = _TrackBaseDiff;

        }

        /// <summary>
        /// 期现套利
        /// </summary>
        /// <param name="futuOrder"></param>
        /// <param name="spotOrders"></param>
        /// <param name="futuPd"></param>
        /// <param name="futuAc"></param>
        /// <param name="futuEx"></param>
        /// <param name="spotPd"></param>
        /// <param name="spotAc"></param>
        /// <param name="spotEx"></param>
        /// <param name="batchNo"></param>
        /// <param name="projectMonitorNo"></param>
        /// <param name="callType"></param>
        public FutuSpotOrderConfirmDlgViewModel(FutuSpotOrderConfirmModel futuOrder, List<FutuSpotOrderConfirmModel> spotOrders, string futuPd,
            string futuAc, string futuEx, string spotPd, string spotAc, string spotEx,
            int batchNo, ulong projectMonitorNo, ConfigType callType)
        {
            // The order setup matches the hedging constructor; only the mode fields set below
            // differ.
            if (futuOrder != null)
            {
                TotalCount++;
                this.FutuProduct = futuPd;
                this.FutuAccount = futuAc;
                this.FutuExchangeGroup = futuEx;
                this.FutuOrderList.Add(futuOrder);
            }
            if (spotOrders.Count > 0)
            {
                TotalCount += spotOrders.Count;
                this.SpotProduct = spotPd;
                this.SpotAccount = spotAc;
                this.SpotExchangeGroup = spotEx;
                this.SpotOrderList = new ObservableCollection<FutuSpotOrderConfirmModel>(spotOrders);
            }
            // The batch number comes from the caller here. DoConfirm fetches a new batch number
            // only in hedging mode, so this value is used for both the orders and the plan record.
            this.IsHedging = false;
            this.nBatchNo = batchNo;
            this.nProjectMonitorNo = projectMonitorNo;
            this.CallType = callType;
            
        }

        /// <summary>
        /// 期现溢价套利
        /// </summary>
        /// <param name="futuOrder"></param>
        /// <param name="spotOrders"></param>
        /// <param name="futuPd"></param>
        /// <param name="futuAc"></param>
        /// <param name="futuEx"></param>
        /// <param name="spotPd"></param>
        /// <param name="spotAc"></param>
        /// <param name="spotEx"></param>
        /// <param name="batchNo"></param>
        /// <param name="projectMonitorNo"></param>
        /// <param name="callType"></param>
        /// <param name="order"></param>
        /// <param name="PremiumDiscountPrice"></param>
        public FutuSpotOrderConfirmDlgViewModel(FutuSpotOrderConfirmModel futuOrder, List<FutuSpotOrderConfirmModel> spotOrders, string futuPd,
            string futuAc, string futuEx, string spotPd, string spotAc, string spotEx,
            int batchNo, ulong projectMonitorNo, ConfigType callType, ReqFuncpubL_19_409DTO order, double PremiumDiscountPrice)
        {
            // The order setup matches the other constructors; the premium fields set below make
            // DoConfirm skip order sending.
            if (futuOrder != null)
            {
                TotalCount++;
                this.FutuProduct = futuPd;
                this.FutuAccount = futuAc;
                this.FutuExchangeGroup = futuEx;
                this.FutuOrderList.Add(futuOrder);
            }
            if (spotOrders.Count > 0)
            {
                TotalCount += spotOrders.Count;
                this.SpotProduct = spotPd;
                this.SpotAccount = spotAc;
                this.SpotExchangeGroup = spotEx;
                this.SpotOrderList = new ObservableCollection<FutuSpotOrderConfirmModel>(spotOrders);
            }
            // The parameter has the same name as the property, so this refers to the property and
            // raises its change notification.
            this.PremiumDiscountPrice = PremiumDiscountPrice;
            this.IsPremiumDiscount = Visibility.Visible;
            this.IsHedging = false;
            this.nBatchNo = batchNo;
            this.nProjectMonitorNo = projectMonitorNo;
            this.CallType = callType;
            // Storing the request is what sends DoConfirm down its early-return branch.
            this.AddOrder = order;
        }

        #endregion

        #region Event
        /// <summary>
        /// Created lazily on first read, and the same command instance is reused after that.
        /// </summary>
        private ICommand _ConfirmCommand;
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
        /// In hedging mode DoConfirm fills this from the operator's batch number; in the arbitrage
        /// modes the constructor sets it. Every order request and the follow-up save carry it.
        /// </summary>
        private int nBatchNo;
        private ulong nProjectMonitorNo;
        /// <summary>
        /// The sum of the quantities that spot callbacks report as accepted. For example, if orders
        /// of 100 and 200 succeed and one of 300 fails, this is 300. DoSaveBasketHedg sends it as
        /// spot_qty.
        /// </summary>
        private int SpotQty;

        /// <summary>
        /// Premium mode sends AddOrder once, and its callback closes the dialog. Otherwise the
        /// first call switches the window to feedback mode and sends the spot orders, then the
        /// futures order, and the next call closes the window.
        /// </summary>
        private void DoConfirm()
        {
            if (AddOrder != null)
            {
                // Blocks a second press from sending AddOrder again while the first reply is
                // pending.
                if (HaveConfirm)
                {
                    return;
                }
                HaveConfirm = true;
                DoAddNewProjectMonitorOrder();
                return;
            }
            if (!HaveConfirm)
            {
                // Only hedging mode asks for a fresh batch number. A zero result shows an alert
                // and returns before HaveConfirm is set, so the user can press again.
                if (IsHedging)
                {
                    var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                    if (operatorInfo != null)
                    {
                        nBatchNo = operatorInfo.GetOrderBatchNo();

                        if (nBatchNo == 0)
                        {
                            Alert("获取订单批号失败");
                            return;
                        }

                    }
                }
                // The UI switches to feedback state before any request goes out, so callbacks that
                // arrive quickly update a window already showing results.
                HaveConfirm = true;
                HeaderText = "订单下达反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";

                if (SpotOrderList.Count > 0)
                {
                    // Every spot row is marked as in progress before sending, because the callback
                    // for each row later overwrites this text.
                    foreach (var item in SpotOrderList)
                    {
                        item.OrderMsg = "订单下达中。。。";
                    }
                    // Spot orders go out before the futures order, and both use the same batch
                    // number.
                    DoSpotOrder(nBatchNo);
                }
                if (FutuOrderList.Count > 0)
                {
                    FutuOrderList[0].OrderMsg = "订单下达中。。。";
                    DoFutuOrder(nBatchNo);
                }
            }
            else  //关闭
            {
                this.Close(true);
            }

        }
        #endregion


        #region Function
        /// <summary>
        /// 期货下单
        /// </summary>
        private void DoFutuOrder(int BatchNo)
        {
            // Every field of the futures request is copied from the single item at index 0; the
            // operation-way code depends only on IsHedging.
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            var reqFutuOrder = new ReqFunctdfutuL_4_11DTO(operatorInfo.CommonDTO);
            reqFutuOrder.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFutuOrder.CommonDTO.function_code);
            reqFutuOrder.order_oper_way = IsHedging ? "36" : "42";
            reqFutuOrder.hedge_type = FutuOrderList[0].PriceTypeNo;
            reqFutuOrder.exch_group_no = FutuOrderList[0].Exch_group_No;
            reqFutuOrder.asset_acco_no = FutuOrderList[0].AssetAccoNo;
            reqFutuOrder.exch_no = FutuOrderList[0].Exchange_no;
            reqFutuOrder.contrc_code = FutuOrderList[0].StockCode;
            reqFutuOrder.contrc_name = FutuOrderList[0].StockName;
            reqFutuOrder.contrc_dir = FutuOrderList[0].OpenClose;//1开仓2平仓：
            reqFutuOrder.order_dir = FutuOrderList[0].Order_dir;
            reqFutuOrder.order_qty = FutuOrderList[0].Order_qty;
            reqFutuOrder.order_price = FutuOrderList[0].Order_price;
            reqFutuOrder.order_batch_no = BatchNo;

            string strMsg;
            // A false return is handled as a finished failure here. The message goes to the row
            // and FailCount rises. Then the same completion check as in the callback runs, so the
            // follow-up save can still start when every order has an outcome.
            if (!operatorInfo.TradeLogic.AsyncSend(reqFutuOrder, out strMsg, req_OnFutuOrderReceviedCallBack, 5000))
            {
                FutuOrderList[0].OrderMsg = strMsg;
                FailCount++;

                if (IsHedging)
                {//期现对冲
                    if ((SuccessCount + FailCount) == TotalCount)
                    {
                        DoSaveBasketHedg(nBatchNo);
                    }
                    
                }
                else//期现套利、期现溢价套利
                {
                    if ((SuccessCount + FailCount) == TotalCount)
                    {
                        DoAddProjectMonitorOrder();
                    }
                }
            }
        }

        /// <summary>
        /// 异步回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself from the request's event so the handler does not stay attached after
            // this reply.
            req.OnReceviedCallBack -= req_OnFutuOrderReceviedCallBack;

            // ReturnFlag holds the request's outcome. The message text and one of the counters are
            // set below, based on the same flag.
            FutuOrderList[0].ReturnFlag = req.IsSuccess;
            if (req.IsSuccess)
            {
                FutuOrderList[0].OrderMsg = "订单下达成功";
                SuccessCount = SuccessCount + 1;

                if (IsHedging)
                {
                    if (SuccessCount + FailCount == TotalCount)
                    {
                        DoSaveBasketHedg(nBatchNo);
                    }
                }
                else//期现套利、期现溢价
                {
                    if (SuccessCount + FailCount == TotalCount)
                    {
                        DoAddProjectMonitorOrder();
                    }
                }
            }
            else//下单失败
            {
                FutuOrderList[0].OrderMsg = req.ErrorInfo;
                FailCount = FailCount + 1;

                if (IsHedging)
                {
                    if (SuccessCount + FailCount == TotalCount)
                    {
                        DoSaveBasketHedg(nBatchNo);
                    }
                }
                else//期现套利、期现溢价
                {
                    if (SuccessCount + FailCount == TotalCount)
                    {
                        DoAddProjectMonitorOrder();
                    }
                }
            }
        }


        /// <summary>
        /// 现货下单
        /// </summary>
        private void DoSpotOrder(int BatchNo)
        {
            // All spot orders share one callback. StrTag and IntTag on each request carry what the
            // callback needs to find the row and add up the quantity.
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            foreach (var order in SpotOrderList)
            {
                var reqSpotOrder = new ReqFunctdsecuL_4_11DTO(operatorInfo.CommonDTO);
                reqSpotOrder.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqSpotOrder.CommonDTO.function_code);

                reqSpotOrder.order_oper_way = IsHedging ? "36" : "42";
                reqSpotOrder.exch_group_no = order.Exch_group_No;
                reqSpotOrder.asset_acco_no = order.AssetAccoNo;
                reqSpotOrder.exch_no = order.Exchange_no;
                reqSpotOrder.stock_code = order.StockCode;
                reqSpotOrder.order_dir = order.Order_dir;
                reqSpotOrder.order_qty = order.Order_qty;
                reqSpotOrder.order_price = order.Order_price;
                reqSpotOrder.order_batch_no = BatchNo;
                // The quantity is cast to int for the tag, so any fractional part is dropped from
                // the SpotQty total.
                reqSpotOrder.IntTag = (int)order.Order_qty;
                // SendId is the key that req_OnSpotOrderReceviedCallBack uses to match a reply to
                // its row in SpotOrderList.
                reqSpotOrder.StrTag = order.SendId;

                string strMsg;
                // When a spot send is refused it is counted as failed at once, and the loop goes
                // on with the remaining orders.
                if (!operatorInfo.TradeLogic.AsyncSend( reqSpotOrder, out strMsg, req_OnSpotOrderReceviedCallBack, 5000))
                {
                    order.OrderMsg = strMsg;
                    FailCount = FailCount + 1;
                    if (IsHedging)
                    {
                        if ((SuccessCount + FailCount) == TotalCount)
                        {
                            DoSaveBasketHedg(nBatchNo);

                        }

                    }
                    else
                    {
                        if ((SuccessCount + FailCount) == TotalCount)
                        {
                            DoAddProjectMonitorOrder();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 异步回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;

            // Finds the row whose SendId matches the tag. If none matches, the row is left as it
            // is, but the counters and SpotQty are still updated.
            var spotOrder = SpotOrderList.FirstOrDefault(o => o.SendId == req.StrTag);
            if (req.IsSuccess)
            {
                // Only successful replies add to SpotQty; failed replies do not change it.
                SpotQty += req.IntTag;
                if(spotOrder != null)
                {
                    spotOrder.ReturnFlag = req.IsSuccess;
                    spotOrder.OrderMsg = "订单下达成功";
                }
                SuccessCount = SuccessCount + 1;

                if (IsHedging)
                {
                    if (SuccessCount + FailCount == TotalCount)
                    {
                        DoSaveBasketHedg(nBatchNo);

                    }
                }
                else//期现套利、期现溢价套利
                {
                    if (SuccessCount + FailCount == TotalCount)
                    {
                        DoAddProjectMonitorOrder();
                    }
                }
            }
            else
            {
                if(spotOrder != null)
                {
                    spotOrder.ReturnFlag = req.IsSuccess;
                    spotOrder.OrderMsg = req.ErrorInfo;
                }
                FailCount = FailCount + 1;
                if (IsHedging)
                {
                    if (SuccessCount + FailCount == TotalCount)
                    {
                        DoSaveBasketHedg(nBatchNo);
                    }

                }
                else//期现套利、期现溢价套利
                {
                    if (SuccessCount + FailCount == TotalCount)
                    {
                        DoAddProjectMonitorOrder();
                    }
                }
            }
        }
        #endregion

        #region 期现套利、期现溢价保存期现对冲篮子
        /// <summary>
        /// 期现对冲
        /// </summary>
        private void DoAddProjectMonitorOrder()
        {
            // Sent when all arbitrage or premium orders have finished. It records the plan number
            // and batch number, and a failure is only written to the log, so the dialog does not
            // change.
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            var CommonDTO = operatorInfo.CommonDTO;
            var regDTO = new ReqFuncpubL_19_409DTO(CommonDTO);
            regDTO.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(regDTO.CommonDTO.function_code);
            // The ulong plan number is cast to int; by default C# does not check this cast, so a
            // value above int.MaxValue keeps only its low 32 bits.
            regDTO.hedg_plan_no = (int)nProjectMonitorNo;
            regDTO.order_batch_no = nBatchNo;
            string strMsg;
            if (!operatorInfo.TradeLogic.AsyncSend( regDTO, out strMsg, req_OnAddProjectMonitorOrderReceviedCallBack, 5000))
            {
                LogHelper.Logger.Error("对冲信息保存失败" + strMsg);
            }
        }

        /// <summary>
        /// 异步回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnAddProjectMonitorOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnAddProjectMonitorOrderReceviedCallBack;

            if (!req.IsSuccess)
            {
                LogHelper.Logger.Error("对冲信息保存失败" + req.ErrorInfo);
            }
        }
        #endregion

        #region 新增期现同步对冲执行订单 + ProjectMonitorNo、期现套利、期现溢价保存期现对冲篮子 
        /// <summary>
        /// Sends the prebuilt AddOrder. If the send is refused, the alert and close run through the
        /// Dispatcher so the window is touched on its UI thread.
        /// </summary>
        private void DoAddNewProjectMonitorOrder()
        {
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            string strMsg;
            if (!operatorInfo.TradeLogic.AsyncSend( AddOrder, out strMsg, req_OnAddNewProjectMonitorOrderReceviedCallBack, 5000))
            {
                LogHelper.Logger.Error("新增期现同步对冲执行订单失败" + strMsg);
                this.Dispatcher.Invoke(() =>
                {
                    Alert("新增期现同步对冲执行订单失败" + strMsg);
                    this.Close(true);
                });
            }
        }

        /// <summary>
        /// 异步回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnAddNewProjectMonitorOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnAddNewProjectMonitorOrderReceviedCallBack;


            // Whatever the outcome, the user gets an alert and the dialog closes, so premium mode
            // never shows the per-order feedback view.
            if (req.IsSuccess)
            {
                this.Dispatcher.Invoke(() =>
                {
                    Alert("新增期现同步对冲执行订单成功");
                    this.Close(true);
                });
            }
            else
            {
                LogHelper.Logger.Error("新增期现同步对冲执行订单失败" + req.ErrorInfo);
                this.Dispatcher.Invoke(() =>
                {
                    Alert("新增期现同步对冲执行订单失败" + req.ErrorInfo);
                    this.Close(true);
                });
            }
        }


        #endregion

        #region 期现对冲保存期现对冲篮子
        /// <summary>
        /// 期现对冲
        /// </summary>
        private void DoSaveBasketHedg(int BatchNo)
        {
            // Sent when all hedging orders have finished. Basket fields go as zero or empty when
            // there are no spot orders, and the cash and pankou values need both sides. For
            // example, a futures-only hedge sends basket_id 0, an empty name, spot_qty 0, and
            // pankou 0, but keeps name_base_diff and futu_qty.
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            var reqBasketHedg = new ReqFuncpubL_17_125DTO(operatorInfo.CommonDTO);
            reqBasketHedg.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqBasketHedg.CommonDTO.function_code);
            reqBasketHedg.co_no = operatorInfo.CommonDTO.opor_co_no;
            reqBasketHedg.basket_id = SpotOrderList.Count > 0 ? BasketId : 0 ;
            reqBasketHedg.basket_name = SpotOrderList.Count > 0 ? BasketName : "" ;
            reqBasketHedg.basket_copies = SpotOrderList.Count > 0 ? BasketCopies : 0;
            reqBasketHedg.cash_replace_amt = FutuOrderList.Count > 0 && SpotOrderList.Count > 0 ? ReplaceCash : 0;
            // futu_qty is the requested futures quantity whatever the order's outcome, while
            // spot_qty counts only spot quantity that was accepted.
            reqBasketHedg.futu_qty = FutuOrderList.Count == 0 ? 0 : FutuOrderList[0].Order_qty;
            reqBasketHedg.spot_qty = SpotOrderList.Count == 0 ? 0 : SpotQty;
            reqBasketHedg.hedging_pankou = FutuOrderList.Count > 0 && SpotOrderList.Count > 0 ? PanKou : 0;
            reqBasketHedg.basket_base_diff = SpotOrderList.Count > 0 ? BasketBaseDiff : 0;
            reqBasketHedg.name_base_diff = NameBaseDiff;
            reqBasketHedg.track_base_diff = SpotOrderList.Count > 0 ? TrackBaseDiff : 0;
            reqBasketHedg.comm_trd_type = 2;//2期现对冲 4期现套利
            // DoConfirm or the constructor set nBatchNo, and the callers pass it here, so the
            // saved record has the same batch number as the orders.
            reqBasketHedg.record_batch_no = BatchNo;

            string strMsg;
            if (!operatorInfo.TradeLogic.AsyncSend( reqBasketHedg, out strMsg, req_OnSaveBasketReceviedCallBack, 5000))
            {
                LogHelper.Logger.Error("对冲篮子信息保存失败" + strMsg);
            }
        }
        /// <summary>
        /// 异步回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnSaveBasketReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSaveBasketReceviedCallBack;

            // A failed save is only logged; counters and row messages are left as they are.
            if (!req.IsSuccess)
            {
                LogHelper.Logger.Error("对冲篮子信息保存失败" + req.ErrorInfo);
            }
        }
        #endregion
    }
}
