/*
 * Shows the logged-in operator's cancellable orders in a grid and sends cancel requests for one
 * order, the selected orders or all of them. The view passes grid selection, configurable shortcut
 * keys and Delete hot keys to the view model. The view model keeps OrderInfos in step with the
 * trading data center: a full reload is filtered by FilterOrder and sorted newest first, and later
 * pushes insert, keep or remove single rows. A single cancel goes through DoCancelOrder, with an
 * optional confirm, to SendCancel. A batch builds OrderInfoRsp rows, shows a confirm dialog and a
 * hint dialog, and routes replies to the hint view model while it exists. The iscancelfirst and
 * iscancelall flags must be set just before calling CancelOneOrder or CancelOrderInfos, which
 * clear them when they use them.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.ObjectModel;
using System.Collections.Generic;


namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    /// Carries no data; publishing it on the event aggregator is only a signal, and this view
    /// answers it by reloading its shortcut keys.
    /// </summary>
    public class ReSetParamForPanelArgs
    {
        public ReSetParamForPanelArgs()
        {
        }
    }

    /// <summary>
    /// T0OrderInfoForCancelView.xaml 的交互逻辑
    /// </summary>
    [ExportMetadata("PluginName", "T0OrderInfoForCancelView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(PluginBase))]
    public partial class T0OrderInfoForCancelView : PluginBase
    {
        /// <summary>
        /// Created with the view, so each view instance owns its own view model and its own
        /// data-center subscriptions.
        /// </summary>
        private T0OrderInfoForCancelViewModel viewModel = new T0OrderInfoForCancelViewModel();

        public T0OrderInfoForCancelView()
        {
            InitializeComponent();
            this.Title = "可撤订单";
            this.DataContext = viewModel;
            // Must come before Init, because push updates pass this grid to
            // UpdateCalculateAggregates and the custom-column and export commands also use it.
            viewModel.SetRadGridView(stockOrderDataGrid);
            // The grid's chosen rows can't be bound; the batch cancel reads them from SelectOrderInfos.
            stockOrderDataGrid.SelectionChanged += (s, e) =>
            {
                viewModel.SelectOrderInfos.Clear();
                foreach (var item in stockOrderDataGrid.SelectedItems)
                {
                    if (item is OrderInfo order)
                    {
                        viewModel.SelectOrderInfos.Add(order);
                    }
                }
            };
            // Init loads the current orders and subscribes to pushes; InitShortKey reads the
            // configured keys before the key handler is attached.
            viewModel.Init();
            InitShortKey();
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ReSetParamForPanelArgs>>().Subscribe(reSetParam);
            this.PreviewKeyDown += new KeyEventHandler(T0OrderInfoView_PreviewKeyDown);
        }

        #region 快捷键处理

        /// <summary>
        /// Key.None, the enum default, until InitShortKey finds a configured value.
        /// </summary>
        Key KeyQuickCancel;
        Key KeyQuickCancelAll;

        string ShortKeyCancel;
        string ShortKeyCancelAll;

        /// <summary>
        /// PreviewKey确认委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void T0OrderInfoView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // If both settings name the same key, only the single cancel runs because of the
            // return; e.Handled is never set, so the key still reaches other handlers.
            if (e.Key == KeyQuickCancel)
            {
                //当天A股撤单
                if (viewModel != null)
                {
                    // Cancels the first row, which is the newest order given the descending sort.
                    viewModel.CancelByShortKey();
                    return;
                }
            }


            if (e.Key == KeyQuickCancelAll)
            {
                //当天A股全撤
                if (viewModel != null)
                {
                    // Sends a cancel for every row without any confirmation dialog.
                    viewModel.CancelAllByShortKey();
                    return;
                }
            }
        }

        /// <summary>
        /// 重新设置参数
        /// </summary>
        /// <param name="obj"></param>
        private void reSetParam(ReSetParamForPanelArgs obj)
        {
            // Re-reads both settings so a changed shortcut takes effect without rebuilding the
            // view.
            InitShortKey();

        }

        private void InitShortKey()
        {

            // An empty or whitespace setting leaves the key as None. "ESC" is mapped to the Escape
            // member name, and any other value must already be a Key member name, e.g. "F5" gives
            // Key.F5; otherwise Enum.Parse throws ArgumentException.
            ShortKeyCancel = ConfigCenter.Instance.GetConfigStr(ConfigType.StockOrderView, "quick_cancel_shortcut_type");
            if (ShortKeyCancel != null && !string.IsNullOrWhiteSpace(ShortKeyCancel))
            {
                if (ShortKeyCancel == "ESC")
                {
                    ShortKeyCancel = " Escape";
                }
                KeyQuickCancel = (Key)Enum.Parse(typeof(Key), ShortKeyCancel);
            }
            else
            {
                KeyQuickCancel = Key.None;
            }


            // The cancel-all key follows the same rules as the single-cancel key.
            ShortKeyCancelAll = ConfigCenter.Instance.GetConfigStr(ConfigType.StockOrderView, "quick_cancel_all");
            if (ShortKeyCancelAll != null && !string.IsNullOrWhiteSpace(ShortKeyCancelAll))
            {
                if (ShortKeyCancelAll == "ESC")
                {
                    ShortKeyCancelAll = " Escape";
                }
                KeyQuickCancelAll = (Key)Enum.Parse(typeof(Key), ShortKeyCancelAll);
            }
            else
            {
                KeyQuickCancelAll = Key.None;
            }


        }

        #endregion

        public override void SubAllHotKey(TriggerHotKeyArg e)
        {
            // Ctrl+Delete cancels every listed order through the batch path, plain Delete cancels
            // the newest order, and other keys are ignored here.
            if (e.KeyEventArgs.Key == Key.Delete)
            {
                if ((e.KeyEventArgs.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    // Set right before the call; CancelOrderInfos clears it and then uses
                    // OrderInfos instead of the selection.
                    viewModel.iscancelall = true;
                    viewModel.CancelOrderInfos();
                }
                else
                {
                    // Makes CancelOneOrder ignore its argument and pick the newest order. This
                    // flag is reset inside CancelOneOrder when it is used.
                    viewModel.iscancelfirst = true;
                    viewModel.CancelOneOrder(null);
                }
                return;
            }
        }

        public override bool UnInit()
        {
            // Detaches the data-center handlers so the closed view stops receiving order pushes.
            viewModel.UnInit();
            return true;
        }

    }

    /// <summary>
    /// Holds the cancellable-order list and every cancel action for the view. Orders come from the
    /// trading data center, and cancel requests go out through the current operator's trade logic.
    /// </summary>
    public class T0OrderInfoForCancelViewModel : LDWindowViewModel
    {
        private readonly object orderlock = new object();

        private Telerik.Windows.Controls.RadGridView gridView;

        /// <summary>
        /// Replaced as a whole by GetOrderInfos and edited in place by pushes; kept newest first by
        /// OrderId.
        /// </summary>
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();

        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set { SetProperty(ref orderInfos, value, "OrderInfos"); }
        }
        //选择订单
        private ObservableCollection<OrderInfo> _selectedorderInfos = new ObservableCollection<OrderInfo>();

        /// <summary>
        /// Filled by the view's SelectionChanged handler; with no setter, the same instance is
        /// always cleared and refilled.
        /// </summary>
        public ObservableCollection<OrderInfo> SelectOrderInfos
        {
            get
            {
                return _selectedorderInfos;
            }
        }
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            this.gridView = grid;
            // Uses the same grid key that DoCustomColumn passes to the column dialog.
            GridFieldManager.InitGridField("T0OrderInfoView", gridView);
        }

        #region 自定义列

        /// <summary>
        /// 自定义列
        /// </summary>
        private ICommand customColumnsCommand;

        public ICommand CustomColumnsCommand
        {
            get
            {
                if (this.customColumnsCommand == null)
                {
                    // Created on first use by the binding and reused afterwards.
                    this.customColumnsCommand = new DelegateCommand(this.DoCustomColumn);
                }

                return this.customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel("T0OrderInfoView", gridView, null);
            this.ShowDialog<GridParamDlgView>(viewModel);
        }

        #endregion

        #region 导出数据

        /// <summary>
        /// 导出委托信息
        /// </summary>
        private ICommand _exportDataCommand;

        /// <summary>
        /// 导出委托信息
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                if (this._exportDataCommand == null)
                {
                    this._exportDataCommand = new DelegateCommand(this.ExportData);
                }

                return this._exportDataCommand;
            }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper viewHelper = new GridViewExportHelper();
            viewHelper.Export(gridView, this);
        }

        #endregion

        #region 撤单

        private ICommand cancelOrderCommand;
        public ICommand CancelOrderCommand
        {
            get
            {
                if (this.cancelOrderCommand == null)
                {
                    // The Telerik DelegateCommand passes the command parameter, so the bound row
                    // arrives as obj in CancelOneOrder.
                    this.cancelOrderCommand = new Telerik.Windows.Controls.DelegateCommand(CancelOneOrder);
                }

                return this.cancelOrderCommand;
            }
        }


        /// <summary>
        /// When true, the next CancelOneOrder call ignores its argument and cancels the newest
        /// order.
        /// </summary>
        public bool iscancelfirst = false;
        /// <summary>
        /// 一键撤单
        /// </summary>
        /// <param name="obj"></param>
        public void CancelOneOrder(object obj)
        {

            if (!iscancelfirst)
            {
                // With the flag false, obj must be an OrderInfo; anything else becomes null and
                // DoCancelOrder does nothing.
                OrderInfo orderInfo = obj as OrderInfo;
                DoCancelOrder(orderInfo);
            }
            else
            {
                // Both flags are cleared before use so the next call returns to normal behaviour.
                iscancelall = false;
                iscancelfirst = false;
                //获取最新的一笔订单进行撤单
                var neworder = OrderInfos.FirstOrDefault(o => o.OrderId == OrderInfos.Max(p => p.OrderId));
                // The newest order is the one with the largest OrderId, e.g. ids 101, 105 and 103
                // give 105. On an empty list the predicate never runs, so Max is not called and
                // null reaches DoCancelOrder, which returns.
                DoCancelOrder(neworder);
            }
        }

        private void DoCancelOrder(OrderInfo orderInfo)
        {
            // A missing row, a non-OrderInfo parameter or an empty list all end here silently.
            if (orderInfo == null)
            {
                return;
            }

            // Builds the confirm text from the id, code and name, the direction label from the
            // data dictionary, and the original volume.
            string strContent = string.Empty;
            strContent += "订单编号：" + orderInfo.OrderId + "\t\n";
            strContent += "证券代码：" + orderInfo.StockCode + "(" + orderInfo.StockName + ")\t\n";
            strContent += "订单方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", orderInfo.Direction.ToString()) + "\t\n";
            strContent += "订单数量：" + orderInfo.VolumeTotalOriginal + "\t\n";

            string strContentMessage = "您确认要撤销该笔订单吗?";

            // The setting defaults to true; when false, the cancel goes out without a prompt. A
            // closed or declined dialog (null or false) aborts.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.StockOrderView, "befor_cancel_confirm", true))
            {
                bool? result = this.ConfirmObject(this.CreateStackPanel(strContentMessage, strContent), "提示", CreateMessageBoxEventArg.DefaultButtonFocus.Yes, false);

                if (result != true)
                {
                    return;
                }
            }

            SendCancel(orderInfo);

        }

        private void SendCancel(OrderInfo orderInfo)
        {
            // Each cancel is a new request built from the operator's common fields; only the order
            // date and id identify the order.
            Operator oper = OperatorManager.Instance.GetOperatorInfo();

            ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(oper.CommonDTO);
            // The menu number is looked up from the request's function code before sending.
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);

            req.order_date = orderInfo.Order_Date;
            req.order_id = orderInfo.OrderId;


            string msg;
            // The reply is handled later by Instance_OnReceviedCallBack, one callback per request.
            oper.TradeLogic.AsyncSend(req, out msg, Instance_OnReceviedCallBack, 5000);
            LogHelper.Logger.Info("撤单:" + req.ToString());
        }

        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself from the request so it runs once for that request.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                // The success alert appears only when after_cancel_confirm is true (the default);
                // failures always show the error message, and both alerts run through
                // Dispatcher.Invoke.
                if (ConfigCenter.Instance.GetConfigBool(ConfigType.StockOrderView, "after_cancel_confirm", true))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        this.Alert("撤单成功！");
                    }));
                }

            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert(req.ErrorMessage);
                }));

            }
        }

        #endregion

        #region 批量撤单

        private ICommand cancelSelectOrderCommand;
        public ICommand CancelSelectOrderCommand
        {
            get
            {
                if (this.cancelSelectOrderCommand == null)
                {
                    // Cancels the grid selection, since iscancelall is false unless set just
                    // before.
                    this.cancelSelectOrderCommand = new DelegateCommand(CancelOrderInfos);
                }

                return this.cancelSelectOrderCommand;
            }
        }


        private ICommand cancelAllOrderCommand;
        public ICommand CancelAllOrderCommand
        {
            get
            {
                if (this.cancelAllOrderCommand == null)
                {
                    this.cancelAllOrderCommand = new DelegateCommand(() =>
                    {
                        // The flag makes CancelOrderInfos use every listed order, and
                        // CancelOrderInfos clears it again.
                        iscancelall = true;
                        CancelOrderInfos();
                    });
                }

                return this.cancelAllOrderCommand;
            }
        }
        public bool iscancelall = false;
        /// <summary>
        /// 批量撤单
        /// </summary>
        public void CancelOrderInfos()
        {
            // With the flag false the selection is used; otherwise the flag is cleared first and
            // the full list is used.
            if (!iscancelall)
            {
                DoCancelSelectOrder(SelectOrderInfos);
            }
            else
            {
                iscancelall = false;
                DoCancelSelectOrder(OrderInfos);
            }
        }
        //存储撤销记录
        private List<OrderInfoRsp> orderCancelInfoReps;
        /// <summary>
        /// Non-null only inside DoCancelSelectOrder, from its creation until after the hint dialog,
        /// so only replies arriving in that window reach it.
        /// </summary>
        private StockCancelHintViewModel hintCancelVm;

        private void DoCancelSelectOrder(ObservableCollection<OrderInfo> SelectOrderInfos)
        {
            // Empty input shows an alert and stops before the record list is touched.
            if (SelectOrderInfos.Count() == 0)
            {
                this.Alert("请选择订单再操作！");
                return;
            }

            if (orderCancelInfoReps == null)
            {
                orderCancelInfoReps = new List<OrderInfoRsp>();
            }

            orderCancelInfoReps.Clear();


            //可撤订单显示过滤
            var orders = SelectOrderInfos.Where(p =>
            p.OrderStatus == "1" ||
            p.OrderStatus == "2" ||
            p.OrderStatus == "3" ||
            p.OrderStatus == "5");

            // Only statuses "1", "2", "3" and "5" count, the same set FilterOrder uses. For
            // example, a selection with statuses "2", "6" and "5" leaves two orders and takes the
            // batch path, while a single passing order goes through the one-order confirm instead.
            if (orders.Count() == 0)
            {
                Alert("可撤销订单记录数量为0!");
                return;
            }
            else if (orders.Count() == 1)
            {
                DoCancelOrder(orders.FirstOrDefault());
                return;
            }

            foreach (var order in orders)
            {
                // The record list is reused across batches and was cleared above; each row starts
                // with a pending message.
                orderCancelInfoReps.Add(new OrderInfoRsp(order) { OrderMsg = "撤单发送中" });
            }

            StockCancelConfirmViewModel vm = new StockCancelConfirmViewModel();
            vm.ShowOrderInfoRsps(orderCancelInfoReps, orderCancelInfoReps.Count());

            if (ConfigCenter.Instance.GetConfigBool(ConfigType.StockOrderView, "befor_cancel_confirm", true))
            {
                // Shown only if befor_cancel_confirm is true (the default); any result other than
                // true aborts.
                var result = this.ShowDialog<StockCancelConfirmView>(vm);

                if (result != true)
                {
                    return;
                }
            }

            hintCancelVm = new StockCancelHintViewModel();
            // Batch cancels are sent only by OnSendCancelInfo, which is attached here and runs
            // when the hint view model raises OnSendOrderInfo.
            hintCancelVm.OnSendOrderInfo += OnSendCancelInfo;
            //发送页面
            hintCancelVm.ShowOrderInfoRsps(orderCancelInfoReps, 0, 0);

            if (ConfigCenter.Instance.GetConfigBool(ConfigType.StockOrderView, "after_cancel_confirm", true))
            {
                // When after_cancel_confirm is false the dialog is not shown, and the handler is
                // removed right after being attached.
                this.ShowDialog<StockCancelHintView>(hintCancelVm);
            }

            // Detaching and nulling make later replies fall through the callback's null check.
            hintCancelVm.OnSendOrderInfo -= OnSendCancelInfo;
            hintCancelVm = null;
        }

        private void OnSendCancelInfo(List<OrderInfoRsp> orderInfos)
        {
            foreach (var order in orderInfos)
            {
                // One request per record; the operator id, date and order id come from the record,
                // and StrTag holds the order id as text.
                Operator oper = OperatorManager.Instance.GetOperatorInfo();

                ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(oper.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);

                req.OperatorID = order.OperatorID;
                req.order_date = order.Order_Date;
                req.order_id = order.OrderId;
                req.StrTag = order.OrderId.ToString();

                string msg;
                // Replies go to Instance_OnCancelReceviedCallBack rather than the single-cancel
                // callback.
                oper.TradeLogic.AsyncSend(req, out msg, Instance_OnCancelReceviedCallBack, 5000);
            }
        }

        private void Instance_OnCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnCancelReceviedCallBack;
            // Replies that arrive after the hint view model was released are ignored.
            if (hintCancelVm != null)
            {
                hintCancelVm.Instance_OnReceviedCallBack(req, unpacker);
            }
        }

        #endregion


        #region 快捷键撤单

        public void CancelByShortKey()
        {
            //快捷键
            if (OrderInfos != null && OrderInfos.Count > 0)
            {
                // The first row is the newest, because of the descending sort and inserts at index
                // 0.
                var odr = OrderInfos.FirstOrDefault();
                if (odr != null)
                {
                    DoCancelOrder(odr);
                }
            }

        }
        internal void CancelAllByShortKey()
        {
            #region 快捷键批量撤单
            if (OrderInfos != null && OrderInfos.Count > 0)
            {
                // Non-null rows are copied into a separate list first; each then gets its own
                // SendCancel with its own reply alert.
                List<OrderInfo> cancelorders = new List<OrderInfo>();

                foreach (var item in OrderInfos)
                {
                    if (item != null)
                    {
                        cancelorders.Add(item);
                    }
                }

                foreach (var order in cancelorders)
                {
                    SendCancel(order);

                }

            }
            #endregion
        }


        #endregion


        #region --刷新--

        public void Init()
        {
            // Loads the current list before subscribing to pushes.
            this.GetOrderInfos();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += new Action<OrderInfo>(Instance_OnOrderInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += new Action<List<OrderInfo>>(Instance_OnOrderInfosUpdated);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad += new Action(Instance_OnOrderInfosLoad);
        }

        private void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {
            // Single and list pushes both go through UpdateOldOrderInfo.
            myDispatachInvoke(()=> {
                this.UpdateOldOrderInfo(obj);
            }, "Instance_OnOrderInfoRecevied", @"E:\投资端打包Ex\153生产\tradeclient\WELVAVEX.Client.T0Trade\T0OrderInfoForCancelViewModel.cs", 377);
        }

        private void Instance_OnOrderInfosLoad()
        {
            // A full reload event rebuilds the list from the data-center snapshot.
            GetOrderInfos();
        }

        private void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(()=> {
                foreach (var order in obj)
                {
                    UpdateOldOrderInfo(order);
                }
            }, "Instance_OnOrderInfosUpdated", @"E:\投资端打包Ex\153生产\tradeclient\WELVAVEX.Client.T0Trade\T0OrderInfoForCancelViewModel.cs", 390);
        }

        private void UpdateOldOrderInfo(OrderInfo obj)
        {
            try
            {
                // Rows are matched by OrderId. An existing row that now fails FilterOrder is
                // removed; one that still passes stays, and only the grid aggregates are
                // recalculated. A new order that passes is inserted at index 0, which keeps newest
                // first; any other new order is logged and dropped.
                var orderInfo = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId);
                if (orderInfo != null)
                {
                    if (!FilterOrder(obj))
                    {
                        // Removal is queued at Background priority, while insertion below uses a
                        // synchronous Invoke.
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                        {
                            this.OrderInfos.Remove(orderInfo);
                            LogHelper.Logger.Debug("T0ForCancelT0移除订单" + obj.OrderId + "-" + obj.OrderStatus + "-" + obj.Operator_no + "-" + obj.Oper_Kind);

                        }));
                    }
                    else
                    {
                        this.UpdateCalculateAggregates(this.gridView);
                        LogHelper.Logger.Debug("T0ForCancelT0更新订单" + obj.OrderId + "-" + obj.OrderStatus + "-" + obj.Operator_no + "-" + obj.Oper_Kind);

                    }
                }
                else
                {
                    if (FilterOrder(obj))
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            this.OrderInfos.Insert(0, obj);
                            LogHelper.Logger.Debug("T0ForCancelT0新增订单" + obj.OrderId + "-" + obj.OrderStatus + "-" + obj.Operator_no + "-" + obj.Oper_Kind);

                        }));
                    }
                    else
                    {
                        LogHelper.Logger.Debug("T0ForCancel过滤订单" + obj.OrderId + "-" + obj.OrderStatus + "-" + obj.Operator_no + "-" + obj.Oper_Kind);
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so one bad push does not escape the handler.
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }


        }

        private void GetOrderInfos()
        {
            List<OrderInfo> _orderInfos = new List<OrderInfo>();

            // The snapshot is read on the calling thread; filtering runs inside myDispatachInvoke,
            // and the replacement is queued at Background priority.
            var orderModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();

            myDispatachInvoke(()=> {
                if (orderModels != null)
                {
                    foreach (var item in orderModels)
                    {
                        if (FilterOrder(item))
                        {
                            _orderInfos.Add(item);
                        }
                    }
                }


                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    // The collection is replaced rather than cleared, so SetProperty raises the
                    // OrderInfos change; e.g. ids 7, 9 and 8 become 9, 8, 7.
                    this.OrderInfos = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
                }));
            }, "GetOrderInfos", @"E:\投资端打包Ex\153生产\tradeclient\WELVAVEX.Client.T0Trade\T0OrderInfoForCancelViewModel.cs", 448);
        }

        private bool FilterOrder(OrderInfo _order)
        {
            // An order passes only if its Oper_Kind is in T0OrderView, it belongs to the logged-in
            // operator (this check is skipped when no operator info exists), and its status is
            // "1", "2", "3" or "5". For example, status "3" passes and status "4" fails.
            if (!OrderOperKindConstType.T0OrderView.Contains(_order.Oper_Kind))
            {
                return false;
            }
            var _operInfo = OperatorManager.Instance.GetOperatorInfo();
            if (_operInfo != null && _order.Operator_no != _operInfo.CommonDTO.operator_no)
            {
                return false;
            }
            if (_order.OrderStatus != "1" && _order.OrderStatus != "2" && _order.OrderStatus != "3" && _order.OrderStatus != "5")
            {
                return false;
            }

            return true;
        }

        public override void UnInit()
        {
            // The new Action wrappers still remove the earlier handlers, since delegate equality
            // compares target and method.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= new Action<OrderInfo>(Instance_OnOrderInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= new Action<List<OrderInfo>>(Instance_OnOrderInfosUpdated);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -= new Action(Instance_OnOrderInfosLoad);
            base.UnInit();
        }

        #endregion
    }

}
