/*
 * Backs a grid of stock orders: it rebuilds OrderInfos from the in-stock trading data center's
 * cached orders and keeps it current from pushed updates, passing every order through
 * FilterOrderInfo (operation kind, status checkboxes and operator visibility). Rebuilds and pushes
 * share the static orderLock, and every change to the bound collection is queued to the UI thread.
 * Commands cancel one order or several, modify selected orders through a confirm dialog and then a
 * hint dialog, refresh, export and edit grid columns. Cancel and modify requests go out
 * asynchronously, and each request's callback detaches itself after its first reply. Checkbox
 * states come from a server-side setup template at construction and are saved back on
 * StopWorkEventArg or UnInit. Init loads the list and subscribes to data-center events;
 * SetRadGridView must supply the grid before export, column editing or aggregate updates use it.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.GroupTrade.Dialog;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.GroupTrade
{
    public class StockGroupSellTradeOrderViewModel : LDWindowViewModel
    {
        #region CheckBox管理相关

        /// <summary>
        /// 标记成交复选框
        /// </summary>
        private bool _isTradExeCheck;

        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set
            {
                SetProperty(ref _isTradExeCheck, value);
            }
        }

        /// <summary>
        /// 标记撤补复选框
        /// </summary>
        private bool _isTradCancelCheck;

        /// <summary>
        /// When false, FilterOrderInfo drops orders with status "4" or "7". Setting it does not
        /// rebuild the list; the new value applies from the next GetOrderInfos run and to later
        /// pushed updates. It is persisted as st.IsCancel.
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set
            {
                SetProperty(ref _isTradCancelCheck, value);
            }
        }

        /// <summary>
        /// 标记废单/死单复选框
        /// </summary>
        private bool _isTradDoneCheck;

        /// <summary>
        /// When false, FilterOrderInfo drops orders with status "6". It is persisted as
        /// st.IsTraded.
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set
            {
                SetProperty(ref _isTradDoneCheck, value); 
            }
        }
        #endregion CheckBox管理相关

        /// <summary>
        /// Holds the persisted checkbox values. The constructor replaces it with the result of
        /// LoadFromServer, which IntSetConfig treats as possibly null.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();

        #region 界面初始化相关

        /// <summary>
        /// 由界面控件加载成功后调用
        /// </summary>
        public StockGroupSellTradeOrderViewModel()
        {
            //如果数据库里边没值的，添加一个初始值
            st = DataCenter.SetupTemplateHelper.LoadFromServer(_configtype);

            // Runs after the template is loaded, so the checkbox properties start from the server
            // values.
            IntSetConfig();

            // ForceToSave runs whenever StopWorkEventArg is published, as well as from UnInit.
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>()
            .Subscribe(ForceToSave);
        }

        /// <summary>
        /// Copies IsTraded to IsTradDoneCheck and IsCancel to IsTradCancelCheck. With no template,
        /// both default to true, so no order is hidden by status.
        /// </summary>
        private void IntSetConfig()
        {
            if (st != null)
            {
                IsTradDoneCheck = st.IsTraded;
                IsTradCancelCheck = st.IsCancel;
            }
            else
            {
                IsTradDoneCheck = true;
                IsTradCancelCheck = true;
            }
        }

        /// <summary>
        /// 推出的时候强制保存一次配置
        /// </summary>
        /// <param name="obj"></param>
        private void ForceToSave(StopWorkEventArg obj)
        {
            // The argument is ignored, which lets UnInit pass null. The current checkbox values
            // are written into st before st is saved.
            st.IsCancel = IsTradCancelCheck;
            st.IsTraded = IsTradDoneCheck;
            DataCenter.SetupTemplateHelper.SaveListCheckBoxToServer(st, _configtype);
        }

        RadGridView gridView;

        /// <summary>
        /// Stores the grid used by export, the column dialog and UpdateCalculateAggregates. The
        /// field layout is registered under "StockOrderInfoView", the same key that DoCustomColumn
        /// passes to its dialog.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("StockOrderInfoView", gridView);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the constructor's LoadFromServer
        /// call, and every later save, uses this value.
        /// </summary>
        ConfigType _configtype = ConfigType.CBSWT_1040;

        #endregion 界面初始化相关

        #region 定义

        /// <summary>
        /// Static, so rebuilds and pushed updates in every instance of this view model serialize on
        /// one lock.
        /// </summary>
        readonly static object orderLock = new object();

        private OrderInfo orderInfo;

        public OrderInfo OrderInfo
        {
            get { return orderInfo; }
            set
            {
                SetProperty(ref orderInfo, value);
            }
        }

        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();

        /// <summary>
        /// GetOrderInfos replaces the whole collection, so the change notice from SetProperty is
        /// what makes the grid pick up the new list.
        /// </summary>
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                SetProperty(ref orderInfos, value);
            }
        }

        private ObservableCollection<OrderInfo> _selectorderInfos = new ObservableCollection<OrderInfo>();

        /// <summary>
        /// Has no setter, so the same instance is kept for the object's lifetime; the batch cancel
        /// and modify commands read the rows in it.
        /// </summary>
        public ObservableCollection<OrderInfo> SelectOrderInfos
        {
            get { return _selectorderInfos; }
        }
        #endregion 定义

        #region 命令
        /// <summary>
        /// 自定义列命令
        /// </summary>
        private ICommand customColumnsCommand;
        
        /// <summary>
        /// Each command in this class is created on first read and then reused.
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
            GridParamDlgViewModel vm = new GridParamDlgViewModel("StockOrderInfoView", gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        /// <summary>
        /// 导出
        /// </summary>
        private ICommand _exportDataCommand;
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
            GridViewExportHelper gve = new GridViewExportHelper();
            gve.Export(gridView, this);
        }

        #region 撤单

        private ICommand dBOrderInfoCommand;
        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (dBOrderInfoCommand == null)
                    dBOrderInfoCommand = new DelegateCommand<object>(DoDBOrderInfoCommand);
                return dBOrderInfoCommand;
            }
        }
        /// <summary>
        /// Cancels one order: a null argument is ignored, the status must be "1", "2", "3" or "5",
        /// and the operator must pass the permission check. The user then confirms in a dialog that
        /// lists the order's fields, and DoCancelOrder sends the request.
        /// </summary>
        private void DoDBOrderInfoCommand(object obj)
        {
            if (obj == null)
                return;
            OrderInfo orderInfo = (OrderInfo)obj;
            if (orderInfo.OrderStatus != "1" && orderInfo.OrderStatus != "2" && orderInfo.OrderStatus != "3" && orderInfo.OrderStatus != "5")
            {
                Alert("该订单状态无法撤销");
                return;
            }
            int[] AllowOperList = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // With CanOrderOrther set, the order's operator must be in the allowed list; otherwise
            // it must be the current operator. For example, with CanOrderOrther false and current
            // operator 1001, an order placed by 1002 is rejected.
            if ((ConfigCenter.Instance.CanOrderOrther && !AllowOperList.Contains(orderInfo.Operator_no)) || (!ConfigCenter.Instance.CanOrderOrther && orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                Alert("所选记录不符合撤单要求");
                return;
            }
            string msg = string.Empty;
            msg += "组合代码：" + orderInfo.ComboCode.ToString() + "\t\n";
            msg += "订单编号：" + orderInfo.OrderId.ToString() + "\t\n";
            msg += "证券代码：" + orderInfo.StockCode + "\t\n";
            msg += "订单方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", orderInfo.Direction.ToString()) + "\t\n";
            msg += "订单数量：" + orderInfo.VolumeTotalOriginal.ToString() + "\t\n";
            string msgTitle = "您确认要撤销该笔订单吗?";
            // Both false and null from the dialog count as not confirmed.
            if (ConfirmObject(CreateStackPanel(msgTitle, msg)) != true)
            {
                return;
            }
            DoCancelOrder(orderInfo);
        }
        private ICommand cancelOrderCommand;
        /// <summary>
        /// Calls DoCancelOrder directly, with none of the status, permission or confirmation steps
        /// that DoDBOrderInfoCommand applies.
        /// </summary>
        public ICommand CancelOrderCommand
        {
            get
            {

                if (cancelOrderCommand == null)
                {
                    cancelOrderCommand = new DelegateCommand<OrderInfo>(DoCancelOrder);
                }
                return cancelOrderCommand;
            }
        }

        /// <summary>
        /// Builds a 4_12 request from the order date and id. The menu number is looked up from the
        /// request's function code, and the reply goes to Instance_OnReceviedCallBack.
        /// </summary>
        private void DoCancelOrder(OrderInfo order)
        {
            if (order == null) return;
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(operatorInfo.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.order_date = order.Order_Date;
            req.order_id = order.OrderId;
            string strLog;
            operatorInfo.TradeLogic.AsyncSend(req, out strLog, Instance_OnReceviedCallBack);
            LogHelper.Logger.Info("撤单:" + req);
        }

        /// <summary>
        /// Success shows an alert, marshalled to the UI thread with Dispatcher.Invoke; failure only
        /// adds req.ErrorInfo to the message log.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            //只收一次
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                Dispatcher.Invoke(() => { Alert("撤单请求发送成功！"); });
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            }
        }

        #endregion 撤单

        #region 修改
        /// <summary>
        /// 选中的订单进行修改指令
        /// </summary>
        private ICommand modifySelectOrderCommand;

        /// <summary>
        /// Reused across runs and cleared at the start of each, so only the current selection is
        /// shown.
        /// </summary>
        private List<OrderInfoRsp> orderModifyInfoReps;
        
        public ICommand ModifySelectOrderCommand
        {
            get
            {
                if (modifySelectOrderCommand == null)
                {
                    modifySelectOrderCommand = new DelegateCommand(DoModifySelectOrder);
                }
                return modifySelectOrderCommand;
            }
        }

        /// <summary>
        /// Keeps the selected orders whose status is "1", "2" or "5", silently skipping any that
        /// fail the operator check. The user edits and confirms them, and the edited values are
        /// then sent from the hint dialog.
        /// </summary>
        private void DoModifySelectOrder()
        {
            if (SelectOrderInfos.Count() == 0)
            {
                Alert("请选择订单再操作！");
                return;
            }

            if (orderModifyInfoReps == null) { orderModifyInfoReps = new List<OrderInfoRsp>(); }
            orderModifyInfoReps.Clear();

            foreach (OrderInfo item in SelectOrderInfos.Where(p => p.OrderStatus == "1" || p.OrderStatus == "2" || p.OrderStatus == "5"))
            {
                // The allowed operator list is fetched again for each order.
                int[] AllowOperList = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                if ((ConfigCenter.Instance.CanOrderOrther && !AllowOperList.Contains(item.Operator_no)) || (!ConfigCenter.Instance.CanOrderOrther && item.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
                    continue;
                orderModifyInfoReps.Add(new OrderInfoRsp(item) { OrderMsg = "订单发送中" });
            }

            //没有要发送的订单
            if (orderModifyInfoReps.Count() == 0)
            {
                Alert("可撤补订单数量为0!");
                return;
            }

            var confirmorderInfo = new StockGroupOrderModConfirmViewModel();

            confirmorderInfo.ShowOrderInfoRsps(orderModifyInfoReps, orderModifyInfoReps.Count());
            var result = ShowDialog<StockGroupOrderModConfirmView>(confirmorderInfo);
            if (result != true) return;     //如果没确认，不继续
            // The edited orders from the confirm dialog, not orderModifyInfoReps, are what the
            // hint dialog sends.
            var newOrderInfo = confirmorderInfo.GetNewOrderInfo();
            //点击确认发送后，提示窗口显示结果
            hintModifyVm = new StockGroupOrderModHintViewModel();
            // ShowDialog blocks, so hintModifyVm is non-null only while the hint dialog is open;
            // replies that arrive after it closes are dropped by
            // Instance_OnModifyReceviedCallBack.
            hintModifyVm.OnSendOrderInfo += OnSendModifyInfo;
            hintModifyVm.ShowOrderInfoRsps(newOrderInfo, 0);
            ShowDialog<StockModifyHintView>(hintModifyVm);
            hintModifyVm.OnSendOrderInfo -= OnSendModifyInfo;
            hintModifyVm = null;
        }

        StockGroupOrderModHintViewModel hintModifyVm;

        /// <summary>
        /// Sends one 4_14 request per edited order, with the new price and volume cast to double.
        /// StrTag carries the order id as text on the request that is handed back to the callback.
        /// </summary>
        private void OnSendModifyInfo(List<ModifyOrderInfo> orderInfos)
        {
            foreach (var item in orderInfos)
            {
                var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_14DTO req = new ReqFunctdsecuL_4_14DTO(operatorInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.order_id = item.OrderId;
                req.OperatorID = item.OperatorID;
                req.order_date = item.Order_Date;
                req.modi_order_price = (double)item.NewOrderPrice.Value;
                req.modi_order_qty = (double)item.NewOrderVolume.Value;
                // The price type is set only when the exchange number is 3 or 4.
                if (item.Exchange_no == 3 || item.Exchange_no == 4)
                    req.modi_price_type = item.PriceType;
                req.StrTag = item.OrderId.ToString();
                string strLog;
                operatorInfo.TradeLogic.AsyncSend(req, out strLog, Instance_OnModifyReceviedCallBack);
            }
        }

        /// <summary>
        /// Forwards the reply to the open hint dialog, if there is one.
        /// </summary>
        private void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            //只收一次
            req.OnReceviedCallBack -= Instance_OnModifyReceviedCallBack;
            if (hintModifyVm != null)
                hintModifyVm.Instance_OnReceviedCallBack(req, unpacker);
        }
        #endregion 修改
        #region 订单查询

        private ICommand refreshCommand;

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                if (this.refreshCommand == null)
                {
                    refreshCommand = new DelegateCommand(DoRefreshCommand);
                }
                return this.refreshCommand;
            }
        }

        /// <summary>
        /// Rebuilds immediately from the cached orders and then asks the data center to query
        /// again. When that load finishes, Instance_OnOrderInfosLoad rebuilds the list a second
        /// time, provided Init has subscribed it.
        /// </summary>
        public void DoRefreshCommand()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }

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
        /// Rebuilds from the cached orders without a server query, so the current checkbox filters
        /// take effect.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetOrderInfos();
        }
        #endregion 订单查询
        #endregion 命令

        #region 获取界面显示数据

        /// <summary>
        /// Handles a single pushed order: it updates the list and recomputes the grid aggregates
        /// while holding the lock.
        /// </summary>
        private void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {
            lock (orderLock)
            {
                UpdateOldOrderInfo(obj);
                UpdateCalculateAggregates(gridView);
            }
        }

        /// <summary>
        /// 订单数据初始化完成后，刷新界面；防止订单查询命令，返回的数据时，订单缓存还是旧的
        /// </summary>
        private void Instance_OnOrderInfosLoad()
        {
            GetOrderInfos();
        }

        /// <summary>
        /// 批量更新界面订单，防止计算字段随着列的变化出来的时候会卡顿
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            // The whole batch is applied under one lock, and the aggregates are recomputed once at
            // the end rather than once per order.
            lock (orderLock)
            {
                foreach (var order in obj)
                    UpdateOldOrderInfo(order);
                UpdateCalculateAggregates(gridView);
            }
        }

        /// <summary>
        /// 更新最新的订单信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool UpdateOldOrderInfo(OrderInfo obj)
        {
            bool hasUpdate = false;

            try
            {
                // The filter runs on the calling thread with the checkbox values current at push
                // time, and the closure captures its result.
                hasUpdate = FilterOrderInfo(obj);
                // Matching is by OrderId only. An order already in the list is never replaced or
                // refreshed here; it is only removed when it no longer passes the filter, and a
                // new order that passes is inserted at the top.
                // The lookup and the change are queued to the UI thread, where the grid is bound
                // to OrderInfos, without waiting while orderLock is held; queued in push order, a
                // later push for the same order finds the row.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Example: order 5 is in the list and arrives with status "6" while
                    // IsTradDoneCheck is false, so the filter fails and the row is removed. Order
                    // 9 is absent, arrives with status "2" and passes, so it is inserted at index
                    // 0.
                    var orderInfo = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId);
                    if (orderInfo != null && !hasUpdate)
                    {
                        OrderInfos.Remove(orderInfo);
                    }
                    else if (orderInfo == null && hasUpdate)
                    {
                        OrderInfos.Insert(0, obj);
                    }
                }));
            }
            catch (Exception e)
            {
                // Only exceptions thrown before the action is queued land here; an exception
                // inside the queued action is not caught by this block.
                LogHelper.Logger.Error("界面主推处理异常：" + e.Message);
            }

            // True when the order passes the filter. Neither caller reads the result.
            return hasUpdate;
        }
        /// <summary>
        /// 通知界面解耦查询订单
        /// </summary>
        private void GetOrderInfos()
        {
            // The list is rebuilt off the UI thread and swapped in with BeginInvoke, so the new
            // collection can appear after the lock is released; a live update that arrives in
            // between is queued after the swap and applied to the new collection.
            lock (orderLock)
            {
                List<OrderInfo> _orderInfos = new List<OrderInfo>();
                // A null result leaves the list empty, so the grid is cleared.
                ConcurrentBag<OrderInfo> dc_orderInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
               if (dc_orderInfo != null) { 
                    foreach (var item in dc_orderInfo)
                    {
                        if (FilterOrderInfo(item))
                            _orderInfos.Add(item);
                    }
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Sorted by OrderId descending, which matches the index-0 insertion of live
                    // orders that arrive later.
                    OrderInfos = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
                }));
            }
        }

        /// <summary>
        /// An order passes if its Oper_Kind is blank, "1" or "27", if no checked-off status
        /// excludes it, and if it passes the operator check. That check uses IsShowOrther, whereas
        /// cancel and modify use CanOrderOrther.
        /// </summary>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {
            //boss 界面主推也要过滤
            if (!string.IsNullOrWhiteSpace(orderInfo.Oper_Kind) && orderInfo.Oper_Kind != "1" && orderInfo.Oper_Kind != "27")
                return false;
            if (!IsTradCancelCheck)
            {
                if (orderInfo.OrderStatus == "4" || orderInfo.OrderStatus == "7")
                    return false;
            }
            if (IsTradDoneCheck == false)
            {
                if (orderInfo.OrderStatus == "6")
                    return false;
            }
            int[] AllowOperList = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // Example: with IsShowOrther true and allowed operators [1001, 1002], an order from
            // 1003 is logged at debug level and hidden.
            if ((ConfigCenter.Instance.IsShowOrther && !AllowOperList.Contains(orderInfo.Operator_no)) || (!ConfigCenter.Instance.IsShowOrther && orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                // Orders with operator number 99990001 pass regardless of the operator check.
                if (orderInfo.Operator_no != 99990001)
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.Operator_no + "-" + string.Join(",", AllowOperList));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Does the first load before subscribing. Calling it twice would add each handler twice,
        /// because event += does not check for duplicates.
        /// </summary>
        public void Init()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad += Instance_OnOrderInfosLoad;
        }
        /// <summary>
        /// Saves the checkbox values before detaching the three data-center handlers.
        /// </summary>
        public override void UnInit()
        {
            ForceToSave(null);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -= Instance_OnOrderInfosLoad;
        }

        #endregion 获取界面显示数据

        #region 根据选择的复选框进行列表筛选

        /// <summary>
        /// 取消
        /// </summary>
        private ICommand cancelSelectOrderCommand;

        /// <summary>
        /// The same list feeds both the confirm dialog and the hint dialog, and it is cleared on
        /// each run.
        /// </summary>
        private List<OrderInfoRsp> orderCancelInfoReps;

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
        /// With no selection it alerts. With exactly one, it takes the single-order path. With
        /// more, it cancels only the current operator's orders whose status is "1", "2", "3" or
        /// "5", ignoring CanOrderOrther.
        /// </summary>
        private void DoCancelSelectOrder()
        {
            if (SelectOrderInfos.Count() == 0)
            {
                Alert("请选择订单再操作！");
                return;
            }
            if (SelectOrderInfos.Count() == 1)
            {
                // Passes the OrderInfo property, not the element held in SelectOrderInfos.
                DoDBOrderInfoCommand(OrderInfo);
                return;
            }
            if (orderCancelInfoReps == null) { orderCancelInfoReps = new List<OrderInfoRsp>(); }
            orderCancelInfoReps.Clear();

            // The query is lazy: Count and the foreach each enumerate it and call GetOperatorInfo
            // per row. For example, with three rows selected, one from another operator and one
            // with status "6", a single cancel is listed.
            var enumable = SelectOrderInfos.Where(p => p.Operator_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && (p.OrderStatus == "1" || p.OrderStatus == "2" || p.OrderStatus == "3" || p.OrderStatus == "5"));

            if (enumable.Count() == 0)
            {
                Alert("可撤销订单数量为0!");
                return;
            }

            foreach (OrderInfo item in enumable)
            {
                orderCancelInfoReps.Add(new OrderInfoRsp(item) { OrderMsg = "撤单发送中" });
            }

            //提示确认窗口
            var confirmorderInfo = new StockGroupOrdeCancelConfirmViewModel();
            //显示界面显示数据
            confirmorderInfo.ShowOrderInfoRsps(orderCancelInfoReps, orderCancelInfoReps.Count());
            var result = ShowDialog<StockGroupOrdeCancelConfirmView>(confirmorderInfo);
            if (result != true) return;             //如果没确认，不继续

            //点击确认发送后，提示窗口显示结果
            hintCancelVm = new StockGroupOrdeCancelHintViewModel();
            hintCancelVm.OnSendOrderInfo += OnSendCancelInfo;
            // Unlike the modify path, the hint dialog gets the same list that was confirmed.
            hintCancelVm.ShowOrderInfoRsps(orderCancelInfoReps, 0);
            ShowDialog<StockGroupOrdeCancelHintView>(hintCancelVm);
            hintCancelVm.OnSendOrderInfo -= OnSendCancelInfo;
            hintCancelVm = null;
        }

        StockGroupOrdeCancelHintViewModel hintCancelVm;

        /// <summary>
        /// Sends one 4_12 request per order. Unlike DoCancelOrder, it also sets OperatorID, and it
        /// tags each request with the order id.
        /// </summary>
        private void OnSendCancelInfo(List<OrderInfoRsp> orderInfos)
        {
            foreach (OrderInfoRsp item in orderInfos)
            {
                var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(operatorInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.OperatorID = item.OperatorID;
                req.order_date = item.Order_Date;
                req.order_id = item.OrderId;
                req.StrTag = item.OrderId.ToString();
                string strLog;
                operatorInfo.TradeLogic.AsyncSend(req, out strLog, Instance_OnCancelReceviedCallBack);
            }
        }

        /// <summary>
        /// Forwards the reply to the open cancel hint dialog; once that dialog has closed,
        /// hintCancelVm is null and the reply is dropped.
        /// </summary>
        private void Instance_OnCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            //只收一次
            req.OnReceviedCallBack -= Instance_OnCancelReceviedCallBack;
            if (hintCancelVm != null)
                hintCancelVm.Instance_OnReceviedCallBack(req, unpacker);
        }


        #endregion 根据选择的复选框进行列表筛选
    }
}
