/*
 * Backs a grid of stock-combination orders: it builds a filtered, newest-first list from the
 * trading data center's order snapshot and keeps it current from pushed single and batch order
 * updates, serialised by one static lock. Which orders show depends on two checkbox flags, loaded
 * from and saved to a server-side setup template, and on operator visibility settings. Commands
 * cancel one order after a confirmation, or cancel or modify several selected orders through a
 * confirm dialog and then a hint dialog whose send event fires async requests; replies are
 * forwarded to that hint view model. Init loads and subscribes, UnInit saves the flags and
 * unsubscribes, and the grid given to SetRadGridView is what column setup, export and aggregate
 * refresh act on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.GroupTrade.Dialog;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.EventArgs;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.GroupTrade
{
    public class StockGroupPosiTradeOrderViewModel : LDWindowViewModel
    {
        //存储菜单序列化保存对象
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// This key is used both for the load in the constructor and for the save in ForceToSave,
        /// so the checkbox state round-trips under the same template type.
        /// </summary>
        private ConfigType configtype = ConfigType.股票组合持仓TAB订单;
        /// <summary>
        /// The template is loaded before IntSetConfig because IntSetConfig reads st. ForceToSave is
        /// subscribed to StopWorkEventArg so the flags are also saved whenever that event is
        /// published, not only on UnInit.
        /// </summary>
        public StockGroupPosiTradeOrderViewModel()
        {
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }            
        /// <summary>
        /// When the server returns no template, both flags default to true, which means
        /// FilterOrderInfo drops no order on account of its status.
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
        private bool _isTradExeCheck;
        /// <summary>
        /// 是否订单执行checkbox
        /// </summary>
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set { SetProperty(ref _isTradExeCheck, value); }
        }
      
        /// <summary>
        /// 强制保存界面的字段
        /// </summary>
        /// <param name="obj"></param>
        private void ForceToSave(StopWorkEventArg obj)
        {
            if (st == null)
                st = new SetupTemplateModel();
            st.IsCancel = IsTradCancelCheck;
            st.IsTraded = IsTradDoneCheck;           
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        /// <summary>
        /// 订单列表
        /// </summary>      
        RadGridView gridView;
        /// <summary>
        /// Uses the same layout key as DoCustomColumn, so columns chosen in that dialog apply to
        /// this grid's saved field setup.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            WELVAVEX.Client.SetParamDlg.GridFieldManager.InitGridField("StockOrderInfoView", gridView);
        }
        private bool _isTradCancelCheck;
        /// <summary>
        /// 是否已撤checkbox
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set { SetProperty(ref _isTradCancelCheck, value); }
        }

        private bool _isTradDoneCheck;
        /// <summary>
        /// 是否已成checkbox
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty(ref _isTradDoneCheck, value); }
        }
        #region 数据

        /// <summary>
        /// Read by DoCancelSelectOrder when exactly one row is selected; that path passes this
        /// property rather than the item inside SelectOrderInfos.
        /// </summary>
        private OrderInfo orderInfo;
        public OrderInfo OrderInfo
        {
            get { return orderInfo; }
            set
            {
                SetProperty(ref orderInfo, value);
            }            
        }


        /// <summary>
        /// GetOrderInfos replaces this collection outright, and pushes insert into or remove from
        /// it on the UI thread; the setter raises a change so the grid rebinds to the new instance.
        /// </summary>
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                SetProperty(ref orderInfos, value);
            }
        }
        /// <summary>
        /// Read-only and never reassigned; nothing in this class adds to it, and the multi-order
        /// commands only read it to decide what to cancel or modify.
        /// </summary>
        private ObservableCollection<OrderInfo> _selectorderInfos =new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> SelectOrderInfos
        {
            get { return _selectorderInfos; }
        }
        #endregion
        #region 自定义列
        /// <summary>
        /// 定义结果列
        /// </summary>
        private ICommand customColumnsCommand;
        /// <summary>
        /// Each command property builds its command once, on first read, so bindings always get the
        /// same instance.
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
            var vm = new WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel("StockOrderInfoView", gridView, null);
            ShowDialog<WELVAVEX.Client.SetParamDlg.GridParamDlgView>(vm);
        }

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
        /// <summary>
        /// Exports whatever the grid set by SetRadGridView currently holds.
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper exp = new GridViewExportHelper();
            exp.Export(gridView, this);
        }

        #endregion
        #region 【详情查看】
        private ICommand dBOrderInfoCommand;
        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (dBOrderInfoCommand == null)
                {
                    dBOrderInfoCommand = new DelegateCommand<Object>(DoDBOrderInfoCommand);
                }
                return dBOrderInfoCommand;
            }
        }

        /// <summary>
        /// Runs the single-order cancel path: null is ignored, any non-OrderInfo argument makes the
        /// cast throw, and the order must pass the status check, the operator check and a
        /// confirmation before DoCancelOrder is called.
        /// </summary>
        void DoDBOrderInfoCommand(Object obj)
        {
            if (obj == null)
                return;
            var order = (OrderInfo)obj;
            // Only statuses "1", "2", "3" and "5" may be cancelled here; any other value,
            // including null, shows an alert. The multi-order path in DoCancelSelectOrder accepts
            // only "1", "2" and "5".
            if (order.OrderStatus != "1" && order.OrderStatus != "2" && order.OrderStatus != "3" && order.OrderStatus != "5")
            {
                Alert("该订单状态无法撤销");
                return;
            }

            // When CanOrderOrther is true the order's operator must be in the allowed list; when
            // false it must equal the logged-in operator. Example: with CanOrderOrther false,
            // logged-in operator 1001 and an order from 1002, the alert is shown and nothing is
            // sent.
            var allowOperator = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if ((WELVAVEX.Client.DataCenter.ConfigCenter.Instance.CanOrderOrther && !allowOperator.Contains(order.Operator_no)) ||
                (!WELVAVEX.Client.DataCenter.ConfigCenter.Instance.CanOrderOrther && (order.Operator_no != Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)))
            {
                Alert("所选记录不符合撤单要求");
                return;
            }

            // Builds the detail text for the confirmation; the direction code is turned into a
            // display name through the order_dir data dictionary.
            String msgInfo = string.Empty;
            msgInfo += "组合代码：" + order.ComboCode.ToString() + "\t\n";
            msgInfo += "订单编号：" + order.OrderId.ToString() + "\t\n";
            msgInfo += "证券代码：" + order.StockCode + "\t\n";
            msgInfo += "订单方向：" + Client.DataCenter.DataDictionaryCenter.Instance.GetNameByFieldValue(EnumField.order_dir.ToString(), order.Direction.ToString()) + "\t\n";
            msgInfo += "订单数量：" + order.VolumeTotalOriginal.ToString() + "\t\n";
            string msg = "您确认要撤销该笔订单吗?";

            // Only an explicit true continues, so closing the dialog counts as a refusal.
            if (ConfirmObject(CreateStackPanel(msg, msgInfo), "提示") != true)
                return;

            DoCancelOrder(order);
        }
        #endregion

        #region 【撤单】

        private ICommand cancelOrderCommand;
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
        /// Sends one cancel request built from the current operator's common DTO, with the menu
        /// number looked up from the request's function code and the order's date and id. AsyncSend
        /// is given a 5000 ms timeout, and the reply goes to Instance_OnReceviedCallBack. The log
        /// line is written after AsyncSend returns.
        /// </summary>
        private void DoCancelOrder(OrderInfo order)
        {

            if (order == null)
                return;

            var op = Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(op.CommonDTO);
            req.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.order_date = order.Order_Date;
            req.order_id = order.OrderId;
            string strTag;
            op.TradeLogic.AsyncSend(req, out strTag, Instance_OnReceviedCallBack, 5 * 1000);
            LogHelper.Logger.Info("撤单:" + req.ToString());
        }

        /// <summary>
        /// Detaches itself from the request first so it runs once per request. Success is announced
        /// through Dispatcher.Invoke so the alert runs on the UI thread; a failure only goes to the
        /// message log.
        /// </summary>
        void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                //处理成功逻辑
                Dispatcher.Invoke(() => { Alert("撤单请求发送成功！"); });
            }
            else
            {
                //处理错误信息逻辑
                Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            }
        }
        #endregion

        #region【状态勾选刷新】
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
        /// Ticking a checkbox does not refilter existing rows by itself; this command rebuilds the
        /// whole list with the current flag values.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetOrderInfos();
        }

        private ICommand modifySelectOrderCommand;

        #endregion
        #region 【刷新】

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
        /// Rebuilds from the snapshot already held, then asks the data center to query orders
        /// again.
        /// </summary>
        public void DoRefreshCommand()
        {
            GetOrderInfos();
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }
        #endregion        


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
        /// Reused between runs and cleared each time; the same list instance is handed to both the
        /// confirm and the hint dialog.
        /// </summary>
        private List<OrderInfoRsp> orderCancelInfoReps;
        /// <summary>
        /// Holds a value only while the hint dialog is open; the reply handler checks it for null,
        /// so replies arriving after the dialog closes are dropped.
        /// </summary>
        StockGroupOrdeCancelHintViewModel hintCancelVm;
        /// <summary>
        /// No selection gives an alert, and exactly one selection goes to the single-order path.
        /// For more, only orders of the logged-in operator with status "1", "2" or "5" are kept,
        /// and CanOrderOrther is not consulted. newOrders is a deferred query, so it is re-run by
        /// Count and again by the foreach.
        /// </summary>
        private void DoCancelSelectOrder()
        {          
            if ((from a in SelectOrderInfos select a).Count() == 0)
            {
                Alert("请选择订单再操作！");
                return;
            }
            if ((from a in SelectOrderInfos select a).Count() == 1)
            {
                DoDBOrderInfoCommand(OrderInfo);
                return;
            }
            if (orderCancelInfoReps == null)
            {
                orderCancelInfoReps = new List<OrderInfoRsp>();
            }
            orderCancelInfoReps.Clear();
            var newOrders = from p in SelectOrderInfos 
                            where p.Operator_no == WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no 
                               && (p.OrderStatus == "1" || p.OrderStatus == "2" || p.OrderStatus == "5")
                            select p;
            if (newOrders.Count()==0)
            {
                Alert("可撤销订单数量为0!");
                return;
            }

            foreach (var p in newOrders)
            {
                orderCancelInfoReps.Add(new OrderInfoRsp(p) { OrderMsg = "撤单发送中" });
            }
            // The confirm dialog gets the list and its count; anything but an explicit true result
            // stops here without sending.
            StockGroupOrdeCancelConfirmViewModel vm = new StockGroupOrdeCancelConfirmViewModel();
            vm.ShowOrderInfoRsps(orderCancelInfoReps,orderCancelInfoReps.Count);

            bool? result = ShowDialog<StockGroupOrdeCancelConfirmView>(vm);
            if (result != true)
                return;
            // The send handler is attached only around the ShowDialog call, and the field is
            // cleared afterwards so late replies are ignored. Every row starts with the "sending"
            // message set above.
            this.hintCancelVm = new StockGroupOrdeCancelHintViewModel();
            this.hintCancelVm.OnSendOrderInfo += OnSendCancelInfo;
            hintCancelVm.ShowOrderInfoRsps(orderCancelInfoReps, 0, 0);
            ShowDialog<StockGroupOrdeCancelHintView>(hintCancelVm);
            this.hintCancelVm.OnSendOrderInfo -= OnSendCancelInfo;
            this.hintCancelVm = null;
        }
        /// <summary>
        /// Sends one cancel request per item, each with a 5000 ms timeout. Unlike DoCancelOrder it
        /// also sets OperatorID, and StrTag carries the order id on the request that the hint view
        /// model later receives.
        /// </summary>
        void OnSendCancelInfo(List<OrderInfoRsp> orderInfos)
        {
            foreach (var info in orderInfos)
            {
                var op = Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(op.CommonDTO);
                req.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.OperatorID = info.OperatorID;
                req.order_date = info.Order_Date;
                req.order_id = info.OrderId;
                req.StrTag = info.OrderId.ToString();
                string strTag;

                op.TradeLogic.AsyncSend(req, out strTag, Instance_OnCancelReceviedCallBack, 5 * 1000);
            }
        }
        /// <summary>
        /// Detaches itself, then forwards the reply to the open hint view model so that it can
        /// update the matching row.
        /// </summary>
        void Instance_OnCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnCancelReceviedCallBack;

            if (hintCancelVm != null)
            {
                hintCancelVm.Instance_OnReceviedCallBack(req, unpacker);
            }
        }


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
        private List<OrderInfoRsp> orderModifyInfoReps;
        StockGroupOrderModHintViewModel hintModifyVm;
        /// <summary>
        /// Keeps selected orders with status "1", "2" or "5", then applies the same CanOrderOrther
        /// operator rule as the single cancel path, silently skipping orders that fail it. The
        /// allowed list is fetched again on every loop pass. Unlike cancelling, a single selection
        /// also goes through the dialogs.
        /// </summary>
        private void DoModifySelectOrder()
        {
            if ((from a in SelectOrderInfos select a).Count() == 0)
            {
                Alert("请选择订单再操作！");
                return;
            }
            if (orderModifyInfoReps == null)
            {
                orderModifyInfoReps = new List<OrderInfoRsp>();
            }
            orderModifyInfoReps.Clear();
            var newOrders = from a in SelectOrderInfos
                            where (a.OrderStatus == "1" || a.OrderStatus == "2" || a.OrderStatus == "5")
                            select a;
            foreach (var p in newOrders)
            {
                var allowOperator = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                if ((WELVAVEX.Client.DataCenter.ConfigCenter.Instance.CanOrderOrther && !allowOperator.Contains(p.Operator_no)) ||
                    (!WELVAVEX.Client.DataCenter.ConfigCenter.Instance.CanOrderOrther && (p.Operator_no != Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)))
                {
                    continue;
                }
                orderModifyInfoReps.Add(new OrderInfoRsp(p) { OrderMsg = "订单发送中" });
            }
            // Example: three selected orders whose statuses are all outside "1", "2" and "5" leave
            // the list empty, so the alert is shown and no dialog opens.
            if (orderModifyInfoReps.Count() == 0)
            {
                Alert("可撤补订单数量为0!");
                return;
            }
            StockGroupOrderModConfirmViewModel vm = new StockGroupOrderModConfirmViewModel();
            vm.ShowOrderInfoRsps(orderModifyInfoReps, orderModifyInfoReps.Count);

            bool? result = ShowDialog<StockGroupOrderModConfirmView>(vm);
            if (result != true)
                return;
            // The hint dialog is fed the edited orders returned by the confirm dialog, not
            // orderModifyInfoReps, so the new price and volume entered there are what gets sent.
            var windata = vm.GetNewOrderInfo();
            this.hintModifyVm = new StockGroupOrderModHintViewModel();
            this.hintModifyVm.OnSendOrderInfo += OnSendModifyInfo;
            hintModifyVm.ShowOrderInfoRsps(windata, 0, 0);
            ShowDialog<StockModifyHintView>(hintModifyVm);
            this.hintModifyVm.OnSendOrderInfo -= OnSendModifyInfo;
            this.hintModifyVm = null;
        }
        /// <summary>
        /// Builds one modify request per item, taking the menu number from func_code. NewOrderPrice
        /// and NewOrderVolume must both have values, or .Value throws and the items after it are
        /// not sent. The price type is set only for exchange numbers 3 and 4 and is otherwise left
        /// at the request's default.
        /// </summary>
        void OnSendModifyInfo(List<ModifyOrderInfo> orderInfos)
        {
            foreach (var info in orderInfos)
            {
                var op = Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_14DTO req = new ReqFunctdsecuL_4_14DTO(op.CommonDTO);
                req.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.order_id = info.OrderId;
                req.OperatorID = info.OperatorID;
                req.order_date = info.Order_Date;
                req.modi_order_price = (double)info.NewOrderPrice.Value;
                req.modi_order_qty = (double)info.NewOrderVolume.Value;
                if (info.Exchange_no == 3
                    || info.Exchange_no == 4)
                {
                    req.modi_price_type = info.PriceType;
                }
                req.StrTag = info.OrderId.ToString();
                string strTag;

                op.TradeLogic.AsyncSend(req, out strTag, Instance_OnModifyReceviedCallBack, 5 * 1000);
            }
        }
        /// <summary>
        /// Same pattern as the cancel reply handler, forwarding to the modify hint view model while
        /// its dialog is open.
        /// </summary>
        void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnModifyReceviedCallBack;
            if (hintModifyVm != null)
            {
                hintModifyVm.Instance_OnReceviedCallBack(req, unpacker);
            }
        }

        #region 获取订单列表数据
        /// <summary>
        /// Loads the list first, then attaches the three data center handlers; UnInit removes the
        /// same three.
        /// </summary>
        public void Init()
        {
            GetOrderInfos();
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnOrderInfoRecevied;
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnOrderInfosUpdated;
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad += Instance_OnOrderInfosLoad;
        }


        //客户端订单数据排队
        //解决逐笔主推积压和数据查询过程中丢失的问题
        static readonly object orderLock = new object();
        /// <summary>
        /// A single pushed order is filtered, its insert or removal is queued to the UI thread, and
        /// the grid aggregates are refreshed, all under the lock.
        /// </summary>
        void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {
            lock (orderLock)
            {
                UpdateOldOrderInfo(obj);
                UpdateCalculateAggregates(gridView);
            }
        }
        /// <summary>
        /// A full load from the data center is answered with a full rebuild rather than incremental
        /// updates.
        /// </summary>
        void Instance_OnOrderInfosLoad()
        {
            GetOrderInfos();
        }

        /// <summary>
        /// Applies each order of the batch in list order, then refreshes the aggregates once for
        /// the whole batch instead of once per order.
        /// </summary>
        void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            lock (orderLock)
            {
                foreach (var p in obj)
                {
                    UpdateOldOrderInfo(p);
                }
                UpdateCalculateAggregates(gridView);
            }
        }
        /// <summary>
        /// 逐笔主推更新已有的订单和过滤不符合要求的订单
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool UpdateOldOrderInfo(OrderInfo obj)
        {
            var isInsert = false;
            try
            {
                isInsert = FilterOrderInfo(obj);
                // The collection is bound to the grid, so it is read and changed on the UI thread.
                // BeginInvoke queues the lookup and the change without waiting while the lock is
                // held; queued in push order, a later push for the same order finds the row.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var order_OLD = this.OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId);
                    if (order_OLD != null && !isInsert)
                    {
                        this.OrderInfos.Remove(order_OLD);
                    }
                    else if (order_OLD == null && isInsert)
                    {
                        this.OrderInfos.Insert(0, obj);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }
            return isInsert;
        }

        /// <summary>
        /// 获取快照后定期交易记录订单
        /// </summary>
        private void GetOrderInfos()
        {
            // A null snapshot yields an empty list, so the grid is cleared. Passing orders are
            // sorted by OrderId descending before the swap; for example ids 3, 7 and 5 become 7,
            // 5, 3.
            lock (orderLock)
            {
                List<OrderInfo> _orderInfos = new List<OrderInfo>();
                var value = WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
                if (value != null)
                {
                    foreach (var p in value)
                    {
                        //filter

                        if (FilterOrderInfo(p))
                        {
                            _orderInfos.Add(p);
                        }
                    }
                }
                // BeginInvoke returns before the swap runs, so the lock is released before
                // OrderInfos is replaced. A push arriving in that gap is queued after the swap and
                // applies to the new collection.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.OrderInfos = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
                }));
            }
        }
        /// <summary>
        /// 过滤订单显示内容
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {
            if (!string.IsNullOrWhiteSpace(orderInfo.Oper_Kind) && orderInfo.Oper_Kind != "1" && orderInfo.Oper_Kind != "28")
                return false;

            if (!IsTradCancelCheck)
            {
                if ((orderInfo.OrderStatus == "4") ||
                    (orderInfo.OrderStatus == "7"))
                    return false;
            }

            if (!IsTradDoneCheck)
            {
                if (orderInfo.OrderStatus == "6")
                    return false;
            }

            //控制订单数据显示范围
            var allowOperator = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // Operator 99990001 is exempt from the visibility rule. Example: with IsShowOrther
            // false and logged-in operator 1001, an order from 1002 is logged and dropped, while
            // one from 99990001 is kept.
            if ((WELVAVEX.Client.DataCenter.ConfigCenter.Instance.IsShowOrther && !allowOperator.Contains(orderInfo.Operator_no)) ||
                (!WELVAVEX.Client.DataCenter.ConfigCenter.Instance.IsShowOrther && (orderInfo.Operator_no != Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)))
            {
                //过滤非本地的委托
                if(orderInfo.Operator_no != 99990001)
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.Operator_no + "-" + string.Join(",", allowOperator));
                    return false;
                }
                
            }
            return true;
        }

        #endregion





        #region 退出界面回收内存
        /// <summary>
        /// Saves the checkbox flags first (the null argument is ignored), then detaches the three
        /// handlers attached in Init so no further pushes reach this instance.
        /// </summary>
        public override void UnInit()
        {
            ForceToSave(null);
            //反注册事件
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnOrderInfoRecevied;
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnOrderInfosUpdated;
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -= Instance_OnOrderInfosLoad;
        }
        #endregion
    }
}
