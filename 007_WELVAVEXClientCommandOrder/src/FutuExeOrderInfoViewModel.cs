/*
 * Keeps a filtered, newest-first list of futures orders for a command-trading view, and lets the
 * user cancel one order by double-click or several orders as a batch. Orders come from the shared
 * futures trading data center in two ways: GetOrderInfos rebuilds the whole list, and
 * UpdateOldOrderInfo handles each incoming order. Both pass orders through FilterOrderInfo, which
 * keeps only orders whose batch number was published in a FutuCommBatchNoListEventArg and applies
 * the two status checkbox flags. Every change recomputes and publishes order totals, and a
 * 3-second timer recalculates grid aggregates after updates. Init subscribes and starts the timer;
 * UnInit undoes this and saves the checkbox flags to the server.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuExeOrderInfoViewModel : LDWindowViewModel
    {
        private bool _isTradExeCheck;
        private RadGridView gridView;
        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;
        private OrderInfo orderInfo;
        /// <summary>
        /// Holds the stored settings for configtype. The constructor replaces this default with the
        /// server copy, and ForceToSave writes the two checkbox flags back into it.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// One key serves two purposes: it selects the server-stored settings template and the
        /// ConfigCenter lookup of "is_befor_cancel_confirm".
        /// </summary>
        ConfigType configtype = ConfigType.FutuCommandInput;
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set { SetProperty(ref _isTradExeCheck, value); }
        }
        public FutuExeOrderInfoViewModel()
        {
            // Settings are loaded before anything reads the flags. If the load returns null,
            // IntSetConfig leaves both checkbox flags false.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            // ForceToSave runs each time StopWorkEventArg is published. UnInit also calls it
            // directly with a null argument, which it never reads.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        void IntSetConfig()
        {
            if(st!=null)
            {
                IsTradDoneCheck = st.IsTraded;
                IsTradCancelCheck = st.IsCancel;
            }
        }
        /// <summary>
        /// Copies the current checkbox flags into st and sends st to the server under configtype.
        /// The argument is ignored.
        /// </summary>
        void ForceToSave(StopWorkEventArg obj)
        {
            st.IsCancel = IsTradCancelCheck;
            st.IsTraded = IsTradDoneCheck;           
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }
        /// <summary>
        /// The grid must be supplied here before the column dialog, export or timer can use it;
        /// until then the timer skips aggregate recalculation. The key "ExeOrderInfoView" is the
        /// same one DoCustomColumn passes to its dialog.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("ExeOrderInfoView", gridView);
        }

        /// <summary>
        /// Each command property builds its DelegateCommand on first access and returns that cached
        /// instance afterwards.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // Passing the same key and grid as InitGridField makes the dialog edit the column set
            // this grid was initialised with.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("ExeOrderInfoView", gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }

        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }
        public OrderInfo OrderInfo
        {
            get { return orderInfo; }
            set { SetProperty(ref orderInfo, value); }
        }
        
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        /// <summary>
        /// GetOrderInfos replaces the whole collection, so the bound view depends on SetProperty's
        /// change notification. Single updates insert at index 0 to keep the newest-first order.
        /// </summary>
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set { SetProperty(ref orderInfos, value); }
        }
        private ObservableCollection<OrderInfo> _selectorderInfos = new ObservableCollection<OrderInfo>();
        /// <summary>
        /// There is no setter, so whatever fills the selection must modify this instance.
        /// DoCancelSelectOrder reads it as the set of orders to cancel.
        /// </summary>
        public ObservableCollection<OrderInfo> SelectOrderInfos
        {
            get { return _selectorderInfos; }
        }
        private bool _isTradCancelCheck;
        /// <summary>
        /// When false, FilterOrderInfo drops orders with status "4", "7" or "8". When
        /// IsTradDoneCheck is false, it drops status "6".
        /// </summary>
        public bool IsTradCancelCheck
        {
            get {return _isTradCancelCheck; }
            set { SetProperty(ref _isTradCancelCheck, value); }
        }
        private bool _isTradDoneCheck;
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty(ref _isTradDoneCheck, value); }
        }
        #region 交易状态切换
        private ICommand _orderSelectCmd;
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_orderSelectCmd == null)
                {
                    _orderSelectCmd = new DelegateCommand(DoCheckStatusCommand);
                }
                return _orderSelectCmd;
            }
        }
        /// <summary>
        /// Rebuilds the list from the cache, so changing either checkbox flag and then running this
        /// command applies FilterOrderInfo to every cached order again.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetOrderInfos();
        }
        #endregion
        #region 刷新
        private ICommand refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new DelegateCommand(DoRefreshCommand);
                }
                return refreshCommand;
            }
        }
        /// <summary>
        /// The list is first rebuilt from the data center's current cache, and then QueryOrder is
        /// issued; this method does not wait for that query.
        /// </summary>
        public void DoRefreshCommand()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryOrder();
        }
        #endregion
        #region 历史委托：双击撤单
        private ICommand dBOrderInfoCommand;
        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (dBOrderInfoCommand == null)
                {
                    dBOrderInfoCommand = new DelegateCommand<OrderInfo>(DoDBOrderInfoCommand);
                }
                return dBOrderInfoCommand;
            }
        }

        /// <summary>
        /// Only statuses "1", "2", "3" and "5" can be cancelled; any other status shows an alert
        /// and nothing is sent. GetConfigBool receives true as its third argument when deciding
        /// whether to ask for confirmation.
        /// </summary>
        private void DoDBOrderInfoCommand(OrderInfo OrderInfo )
        {
            if (OrderInfo == null) return;
            if (OrderInfo.OrderStatus != "1"
                && OrderInfo.OrderStatus != "2"
                && OrderInfo.OrderStatus != "3"
                && OrderInfo.OrderStatus != "5"
                )
            {
                Alert("所选记录订单状态均不符合撤销操作！");
                return;
            }
            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_befor_cancel_confirm", true))
            {
                string message = string.Empty;
                string vol = string.Empty;
                // The quantity unit is chosen from StockType ranges 1–19, 21–49 and 51–69. For
                // example, StockType 25 with VolumeTotalOriginal 10 shows "10张". A value outside
                // these ranges, such as 20 or 70, leaves vol empty, so only the bare number is
                // shown.
                if (OrderInfo.StockType >= 1 && OrderInfo.StockType <= 19)
                {
                    vol = "股";
                }
                else if (OrderInfo.StockType >= 21 && OrderInfo.StockType <= 49)
                {
                    vol = "张";
                }
                else if (OrderInfo.StockType >= 51 && OrderInfo.StockType <= 69)
                {
                    vol = "份";
                }
                message += "订单编号：" + OrderInfo.OrderId + "\t\n";
                message += "证券代码：" + OrderInfo.StockCode + "\t\n";
                message += "交易市场：" + OrderInfo.Exchange_name + "\t\n";
                message += "订单方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", OrderInfo.Direction.ToString()) + "\t\n";
                // The expression is evaluated left to right from a string, so the quantity is
                // turned into text before vol is appended; no arithmetic takes place.
                message += "订单数量：" + OrderInfo.VolumeTotalOriginal+vol + "\t\n";
                string caption = "您确认要撤销该笔订单吗?";
                // Any result other than an explicit true stops here without sending the cancel.
                if (true != ConfirmObject(CreateStackPanel(caption, message), "提示", default(CreateMessageBoxEventArg.DefaultButtonFocus), false))
                {
                    return;
                }
            }
            DoCancelOrder(OrderInfo);
        }

        /// <summary>
        /// Builds a cancel request from the current operator's common DTO. The menu number is
        /// looked up from the request's function code, and the order is identified by its date and
        /// id. The request is sent asynchronously with a timeout argument of 5000, and the log
        /// entry is written after the send call returns.
        /// </summary>
        private void DoCancelOrder(OrderInfo order)
        {
            if (order == null) return;
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdfutuL_4_12DTO req = new ReqFunctdfutuL_4_12DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.order_date = order.Order_Date;
            req.order_id = order.OrderId;            
            string errorInfo;
            op.TradeLogic.AsyncSend(req, out errorInfo, Instance_OnReceviedCallBack, 5000);
            LogHelper.Logger.Info("撤单:" + req.ToString());
        }
        /// <summary>
        /// The handler detaches itself from the request's OnReceviedCallBack event so the same
        /// request cannot invoke it again. On success an alert is shown through Dispatcher.Invoke;
        /// a failure only adds req.ErrorInfo to the message log, with no alert.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                Dispatcher.Invoke(() => { Alert("撤单成功！"); });
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            }
        }
        #endregion
        #region 批量委托：批量撤单
        private ICommand cancelSelectOrderCommand;
        public ICommand CancelSelectOrderCommand
        {
            get
            {
                if (cancelSelectOrderCommand == null)
                {
                    cancelSelectOrderCommand = new DelegateCommand(DoCancelSelectOrder);
                }
                return cancelSelectOrderCommand;
            }
        }

        /// <summary>
        /// Reused across batch cancels: it is created once and cleared at the start of each run,
        /// and it holds only the selections whose status allows cancelling.
        /// </summary>
        private List<OrderInfoRsp> orderCancelInfoReps;
        private void DoCancelSelectOrder()
        {
            if (SelectOrderInfos == null || SelectOrderInfos.Count == 0)
            {
                Alert("请选择订单记录！");
                return;
            }
            if (orderCancelInfoReps == null)
            {
                orderCancelInfoReps = new List<OrderInfoRsp>();
            }
            else
            {
                orderCancelInfoReps.Clear();
            }
            // Each selection is wrapped in an OrderInfoRsp, and only those with status "1", "2",
            // "3" or "5" are kept. For example, selecting three orders with statuses "2", "6" and
            // "5" keeps two.
            foreach (var query in SelectOrderInfos)
            {
                OrderInfoRsp info = new OrderInfoRsp(query);
                info.OrderMsg = "撤单发送中";
                if (info.OrderStatus != "1"
                    && info.OrderStatus != "2"
                    && info.OrderStatus != "3"
                    && info.OrderStatus != "5"
                    )
                {
                    info.OrderMsg = "订单状态为 " + DataDictionaryCenter.Instance.GetNameByFieldValue("order_status", info.OrderStatus) + "不能撤单！";
                }
                else
                {
                    orderCancelInfoReps.Add(info);
                }
            }
            if (orderCancelInfoReps == null || orderCancelInfoReps.Count == 0)
            {
                Alert("所选记录订单状态均不符合撤销操作！");
                return;
            }

            // The confirmation dialog lists only the eligible orders. Only a dialog result of true
            // continues to the sending step.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_befor_cancel_confirm", true))
            {
                StockCancelConfirmViewModel confirmVm = new StockCancelConfirmViewModel();
                confirmVm.ShowOrderInfoRsps(orderCancelInfoReps, orderCancelInfoReps.Count());
                if (true != ShowDialog<StockCancelConfirmView>(confirmVm))
                {
                    return;
                }
            }

            // The field keeps the hint view model reachable while its dialog is open, so
            // Instance_OnCancelReceviedCallBack can forward replies to it. The hint raises
            // OnSendOrderInfo to start OnSendCancelInfo. Once the dialog closes, the handler is
            // removed and the field is cleared, so later replies are dropped by the null check.
            hintCancelVm = new StockCancelHintViewModel();
            hintCancelVm.OnSendOrderInfo += OnSendCancelInfo;
            hintCancelVm.ShowOrderInfoRsps(orderCancelInfoReps);
            ShowDialog<StockCancelHintView>(hintCancelVm);
            hintCancelVm.OnSendOrderInfo -= OnSendCancelInfo;
            hintCancelVm = null;
        }
        private StockCancelHintViewModel hintCancelVm;
        /// <summary>
        /// Sends one cancel request per order, with its own AsyncSend call. OperatorID comes from
        /// each order instead of the current operator. StrTag carries the order id as text, on the
        /// same request object that the callback forwards to hintCancelVm.
        /// </summary>
        private void OnSendCancelInfo(List<OrderInfoRsp> orderInfos)
        {

            foreach (var debi in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdfutuL_4_12DTO req = new ReqFunctdfutuL_4_12DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.OperatorID = debi.OperatorID;
                req.order_date = debi.Order_Date;
                req.order_id = debi.OrderId;
                req.StrTag = debi.OrderId.ToString();
                string errorInfo;
                op.TradeLogic.AsyncSend(req, out errorInfo, Instance_OnCancelReceviedCallBack, 5000);
            }
        }

        private void Instance_OnCancelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnCancelReceviedCallBack;
            if (hintCancelVm != null)
            {
                hintCancelVm.Instance_OnReceviedCallBack(req, unpacker);
            }
        }

        #endregion
        /// <summary>
        /// Must be paired with UnInit, which removes every subscription made here and stops the
        /// timer. The timer fires every 3000 ms and repeats because AutoReset is true.
        /// </summary>
        public void Init()
        {
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied += Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosUpdated += Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosLoad += Instance_OnOrderInfosLoad;
            pTimer = new System.Timers.Timer(3000);
            pTimer.Elapsed += new System.Timers.ElapsedEventHandler(pTimer_Elapsed);
            pTimer.AutoReset = true;
            pTimer.Enabled = true;

            EventAggregator.GetEvent<PubSubEvent<FutuCommBatchNoListEventArg>>().Subscribe(SetCommandInputInfoByArgs);
            
        }
        /// <summary>
        /// Removing a newly created delegate works because delegate equality compares the target
        /// and the method. Any exception is only logged.
        /// </summary>
        private void stoppTimer()
        {
            try
            {
                if (pTimer != null)
                {
                    pTimer.Stop();
                    pTimer.Elapsed -= new System.Timers.ElapsedEventHandler(pTimer_Elapsed);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.Message);
            }
        }
        /// <summary>
        /// Because the field is static, this re-entry guard is shared by every instance of the view
        /// model, so overlapping ticks in any two instances skip each other.
        /// </summary>
        private static int intTimer = 0;
        System.Timers.Timer pTimer;
        /// <summary>
        /// Set by UpdateOldOrderInfo and cleared on the UI thread after CalculateAggregates has
        /// run.
        /// </summary>
        bool OrderUpdate = false;
        private void pTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Exchange returns the previous value. 0 means this tick took the guard, while a tick
            // that overlaps a running one sees 1 and does nothing. The guard is released as soon
            // as the UI work is queued, not after it finishes.
            if (Interlocked.Exchange(ref intTimer, 1) == 0)
            {
                if (gridView != null && OrderUpdate)
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        gridView.CalculateAggregates();
                        OrderUpdate = false;
                    }));
                }
                Interlocked.Exchange(ref intTimer, 0);
            }            
        }

        int selectOperatorID = -1;
        List<int> CommandBatchNos = new List<int>();
        /// <summary>
        /// Replaces the batch-number list with the one in the event. Setting selectOperatorID to 1
        /// enables the bulk load and update handlers. The reload runs on a worker thread, and
        /// GetOrderInfos uses Dispatcher.Invoke for the collection swap.
        /// </summary>
        public void SetCommandInputInfoByArgs(FutuCommBatchNoListEventArg OrderInfos)
        {
            if (OrderInfos != null)
            {
                LogHelper.Logger.Debug("指令交易-指令切换Order收到" + Environment.TickCount);
                CommandBatchNos.Clear();
                selectOperatorID = 1;
                foreach (var debi in OrderInfos.BatchNoList)
                {
                    CommandBatchNos.Add(debi);
                }
                Task.Run(() =>
                {
                    //处理指令切换初始化的时候没有登录完成
                    GetOrderInfos();
                    LogHelper.Logger.Debug("指令交易-指令切换Order收到ok" + Environment.TickCount);
                });
            }
        }

        private void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {
            this.myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
            });
        }
        private void Instance_OnOrderInfosLoad()
        {
            // selectOperatorID stays -1 until the first batch list arrives; until then bulk loads
            // and bulk updates are ignored.
            if (selectOperatorID == -1) return;
            GetOrderInfos();
        }
        private void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            if (selectOperatorID == -1) return;
            this.myDispatachInvoke(() =>
            {
                foreach (var d in obj)
                {
                    UpdateOldOrderInfo(d);
                }
            });
        }
        /// <summary>
        /// OrderUpdate is set before filtering, so even an order that is filtered out causes
        /// aggregates to be recalculated on the next tick. An id already in the list only sets
        /// NeedUpdate. A new order gets a label and is inserted at the top: Product_Name "P",
        /// Exch_Group_Name "G" and Asset_Account_Name "A" give "P-G-A", and a null Product_Name
        /// gives just "A".
        /// </summary>
        private void UpdateOldOrderInfo(OrderInfo obj)
        {
            OrderUpdate = true;
            if (!FilterOrderInfo(obj)) return;
            OrderInfo info = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId);
            if (info != null)
            {
                NeedUpdate = true;
            }
            else
            {
                if (obj.Product_Name != null)
                {
                    obj.Str_Temp = obj.Product_Name + "-" + obj.Exch_Group_Name + "-" + obj.Asset_Account_Name;
                }
                else
                {
                    obj.Str_Temp = obj.Asset_Account_Name;
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    OrderInfos.Insert(0, obj); 
                }));
            }
            // Totals are refreshed asynchronously after every accepted order, whether it was new
            // or already listed.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                UpdateAccountTotalOrderAmtQty();
            }));
        }

        /// <summary>
        /// Takes a snapshot of the data center's ConcurrentBag and filters it off the UI thread. It
        /// then swaps in a new collection sorted by descending OrderId and recomputes totals on the
        /// UI thread. A null bag yields an empty list and zero totals.
        /// </summary>
        private void GetOrderInfos()
        {
            List<OrderInfo> _orderInfos = new List<OrderInfo>();
            ConcurrentBag<OrderInfo> infos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos();
            if (infos != null)
            {
                foreach (var debi in infos)
                {
                    if (FilterOrderInfo(debi))
                    {
                        _orderInfos.Add(debi);
                    }
                }
            }
            Dispatcher.Invoke(new Action(() =>
            {
                OrderInfos = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
                UpdateAccountTotalOrderAmtQty();
            }));
        }

        /// <summary>
        /// Quantities are net of cancellations. For example, VolumeTotalOriginal 10, CancelAmount
        /// 4, LimitPrice 3500, contrc_unit 10 and MarginRatio 0.1 give a volume of 6 and a balance
        /// of 6×3500×10×0.1 = 21000. An empty list still publishes zeros.
        /// </summary>
        private void UpdateAccountTotalOrderAmtQty()
        {

            double totalCommBalance = 0, totalCommVol = 0;
            if (OrderInfos != null && OrderInfos.Count > 0)
            {
                totalCommVol = OrderInfos.Sum(p => (p.VolumeTotalOriginal - p.CancelAmount));
                totalCommBalance = OrderInfos.Sum(p => (p.VolumeTotalOriginal - p.CancelAmount) * p.LimitPrice * p.contrc_unit * p.MarginRatio);
            }
            CommOrderAmtEventArg arg = new CommOrderAmtEventArg(totalCommBalance, totalCommVol);
            EventAggregator.GetEvent<PubSubEvent<CommOrderAmtEventArg>>().Publish(arg);
        }

        /// <summary>
        /// The batch check comes first, so an empty CommandBatchNos rejects every order. For
        /// example, status "7" with IsTradCancelCheck false is hidden, and status "6" appears only
        /// when IsTradDoneCheck is true.
        /// </summary>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {   

            if (!CommandBatchNos.Contains(orderInfo.Command_Batch_no))
            {
                return false;
            }
            if (!IsTradCancelCheck)
            {
                if (orderInfo.OrderStatus == "4"
                    || orderInfo.OrderStatus == "8"
                    || orderInfo.OrderStatus == "7"
                    )
                {
                    return false;
                }
            }
            if (!IsTradDoneCheck)
            {
                if (orderInfo.OrderStatus == "6")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stops the timer first, then removes every subscription made in the constructor and in
        /// Init, and saves the checkbox flags before the base class tears down.
        /// </summary>
        public override void UnInit()
        {
            stoppTimer();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied -= Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosUpdated -= Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosLoad -= Instance_OnOrderInfosLoad;
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<FutuCommBatchNoListEventArg>>().Unsubscribe(SetCommandInputInfoByArgs);
            ForceToSave(null);
            base.UnInit();
        }
    }
}
