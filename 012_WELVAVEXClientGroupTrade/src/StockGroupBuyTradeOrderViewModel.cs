/*
 * Shows a grid of stock orders for combo trading and keeps it current. It pulls orders from the
 * stock trading data center and filters them by operation kind, by the status checkboxes and by
 * operator visibility. Single and batch pushes are handled under a shared static lock, and every
 * change to the bound collection is queued onto the UI thread. Init loads the list and subscribes
 * to the data center events; UnInit saves the checkbox state and unsubscribes. Cancel and modify
 * requests are sent asynchronously through the operator's trade logic, and batch replies go to a
 * hint dialog's view model while that dialog is open.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GroupTrade.Dialog;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.Collections.Concurrent;
using LDsdkDefineEx;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// 股票成交查询，未成交查询界面ViewModel
    /// </summary>
    public class StockGroupBuyTradeOrderViewModel : LDWindowViewModel
    {
        #region 委托锁

        /// <summary>
        /// Static, so pushes and reloads from every instance of this view model take turns on one
        /// lock. The lock covers filtering and the queuing of UI work; the collection changes
        /// themselves run later on the dispatcher.
        /// </summary>
        private static readonly object orderLock = new object();

        #endregion

        /// <summary>
        /// The constructor replaces this with the template loaded from the server for configtype,
        /// and IntSetConfig handles a null result from that load.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// The key used both to load the checkbox template and to save it in ForceToSave, so the
        /// two calls read and write the same stored entry.
        /// </summary>
        private ConfigType configtype = ConfigType.组合证券委托查询;


        #region field

        bool _isTradExeCheck;
        private RadGridView gridView;

        bool _isTradCancelCheck; //是否含撤单
        /// <summary>
        /// Backs IsTradDoneCheck; when it is false, FilterOrderInfo drops orders with status "6".
        /// </summary>
        bool _isTradDoneCheck;

        /// <summary>
        /// The current grid item; DoCancelSelectOrder passes it to the single-order cancel path
        /// when exactly one order is selected.
        /// </summary>
        private OrderInfo orderInfo;
        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;
        private ICommand dBOrderInfoCommand;
        private ICommand cancelOrderCommand;

        /// <summary>
        /// GetOrderInfos replaces this instance instead of editing it, so the grid follows the
        /// property change raised by SetProperty rather than relying on one collection object.
        /// </summary>
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        /// <summary>
        /// Has no setter, so the same instance serves for the view model's whole lifetime; the
        /// batch cancel and modify commands read it as the user's selection.
        /// </summary>
        private ObservableCollection<OrderInfo> _selectorderInfos = new ObservableCollection<OrderInfo>();

        StockGroupOrderModHintViewModel hintModifyVm = null; //下单提示数据，用于回调用
        /// <summary>
        /// Reused across modify runs and cleared at the start of each run, so it only holds the
        /// orders from the latest attempt.
        /// </summary>
        List<OrderInfoRsp> orderModifyInfoReps;
        private ICommand modifySelectOrderCommand;
        private ICommand refreshCommand;
        private ICommand _orderSelectCmd;
        /// <summary>
        /// Reused across batch cancels in the same way, and cleared before each batch is built.
        /// </summary>
        private List<OrderInfoRsp> orderCancelInfoReps;
        /// <summary>
        /// Non-null only while the batch cancel hint dialog is open; cancel replies that arrive
        /// after it is cleared are dropped.
        /// </summary>
        private StockGroupOrdeCancelHintViewModel hintCancelVm;
        private ICommand cancelSelectOrderCommand;



        /// <summary>
        /// Loads the saved checkbox template, applies it, then subscribes ForceToSave so the
        /// checkbox state is saved when the stop-work event is published.
        /// </summary>
        public StockGroupBuyTradeOrderViewModel()
        {
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();

            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// Copies the saved "include traded" and "include cancelled" flags into the checkboxes.
        /// Without a template, both default to true, so the filter keeps those orders.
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
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set
            {
                SetProperty(ref _isTradExeCheck, value);
            }
        }
        /// <summary>
        /// Ignores its argument, which lets UnInit call it with null. It writes the two current
        /// checkbox values into st and saves them under configtype.
        /// </summary>
        private void ForceToSave(WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg obj)
        {
            st.IsCancel = IsTradCancelCheck;
            st.IsTraded = IsTradDoneCheck; 
            SetupTemplateHelper.SaveListCheckBoxToServer(st,configtype);
        }
        /// <summary>
        /// Custom columns, export and aggregate recalculation all use gridView, so this must be
        /// called before any of them run. The "StockOrderInfoView" key must match the one in
        /// DoCustomColumn.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("StockOrderInfoView", gridView);
        }
   
        #endregion

        #region property
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set
            {
                SetProperty(ref _isTradCancelCheck, value);
            }
        }
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set
            {
                SetProperty(ref _isTradDoneCheck, value);
            }
        }

        public OrderInfo OrderInfo
        {
            get { return orderInfo; }
            set
            {
                SetProperty(ref orderInfo, value);

            }
        }

        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                SetProperty(ref orderInfos, value);
            }
        }

        public ObservableCollection<OrderInfo> SelectOrderInfos
        {
            get { return _selectorderInfos; }
        }

        #endregion

        #region command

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

        /// <summary>
        /// Opens the column settings dialog for the same grid key that SetRadGridView used to
        /// initialise the columns.
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("StockOrderInfoView", gridView);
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
        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (dBOrderInfoCommand == null)
                {
                    dBOrderInfoCommand = new DelegateCommand<object>(DoDBOrderInfoCommand);
                }
                return dBOrderInfoCommand;
            }
        }

        /// <summary>
        /// Cancels one order, for example from a grid double-click. Only statuses "1", "2", "3" and
        /// "5" placed by the logged-in operator pass. For example, an order with status "6" gets
        /// the alert and nothing is sent. A passing order has its combo, order id, stock, direction
        /// name and quantity shown for confirmation before DoCancelOrder sends it.
        /// </summary>
        private void DoDBOrderInfoCommand(object obj)
        {
            if (obj == null)
            {
                return;
            }
            OrderInfo vm = (OrderInfo)obj;

            if (vm.OrderStatus != "1" && vm.OrderStatus != "2" && vm.OrderStatus != "3" && vm.OrderStatus != "5")
            {
                Alert("该订单状态无法撤销");
                return;
            }
            // Compares the order's operator number with the logged-in operator's number, so orders
            // placed by any other operator are refused here.
            if (vm.Operator_no != WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                Alert("所选记录不符合撤单要求");
                return;
            }
            string msgbox = string.Empty;

            msgbox += ("组合代码：" + vm.ComboCode.ToString() + "\t\n");
            msgbox += ("订单编号：" + vm.OrderId.ToString() + "\t\n");
            msgbox += ("证券代码：" + vm.StockCode + "\t\n");
            msgbox += ("订单方向：" + WELVAVEX.Client.DataCenter.DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", vm.Direction.ToString()) + "\t\n");
            msgbox += ("订单数量：" + vm.VolumeTotalOriginal + "\t\n");

            string boxmsg = "您确认要撤销该笔订单吗?";

            // The result is compared with true, so both a "no" answer and a closed dialog leave
            // the order untouched.
            var rtn = ConfirmObject(CreateStackPanel(boxmsg, msgbox), "提示");
            if (rtn == true)
            {
                DoCancelOrder(vm);
            }
        }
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
        /// Builds a cancel request from the order's date and id and sends it asynchronously; the
        /// reply goes to Instance_OnReceviedCallBack. Unlike the batch path, this does not set
        /// OperatorID or StrTag.
        /// </summary>
        private void DoCancelOrder(OrderInfo order)
        {
            if (order == null)
            {
                return;
            }

            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(operatorInfo.CommonDTO);
            // The menu number is looked up from the function code carried in the request's common
            // header.
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.order_date = order.Order_Date;
            req.order_id = order.OrderId;

            string strTag;
            operatorInfo.TradeLogic.AsyncSend(req, out strTag, Instance_OnReceviedCallBack, 5000);
            
            LogHelper.Logger.Info("撤单:"+req.ToString());
        }
        /// <summary>
        /// Detaches itself from the request first, so it handles each reply once. A success alert
        /// is marshalled onto the UI thread with Invoke. A failure is only logged to the message
        /// center, and no dialog is shown.
        /// </summary>
        void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
                req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
                if (req.IsSuccess)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Alert("撤单请求发送成功！");
                    });
                    
                }
                else
                {
                    MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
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
        /// <summary>
        /// Modifies the selected orders in batch. Only statuses "1", "2" and "5" qualify, so status
        /// "3" can be cancelled but not modified. The eligible orders go to a confirm dialog, and
        /// the orders it returns go to a hint dialog that sends them and shows the replies.
        /// </summary>
        private void DoModifySelectOrder()
        {
            if (SelectOrderInfos.Count() == 0)
            {
                Alert("请选择订单再操作！");
                return;
            }
            if (orderModifyInfoReps == null)
            {
                orderModifyInfoReps = new List<OrderInfoRsp>();
            }

            orderModifyInfoReps.Clear();
            foreach (OrderInfo item in SelectOrderInfos.Where(p => p.OrderStatus == "1" || p.OrderStatus == "2" || p.OrderStatus == "5"))
            {
                int[] allowOperNos = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                // The two nested checks work out as follows. When CanOrderOrther is false, the
                // first check passes and the second requires the item to be the operator's own
                // order. When it is true, the first check requires the operator to be in
                // allowOperNos and the second passes. For example, with CanOrderOrther false, own
                // operator 5 and an order from operator 7, the order is skipped.
                if (ConfigCenter.Instance.CanOrderOrther == false || allowOperNos.Contains(item.Operator_no))
                {
                    if (ConfigCenter.Instance.CanOrderOrther == true || item.Operator_no == WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                    {
                        orderModifyInfoReps.Add(new OrderInfoRsp(item) { OrderMsg = "订单发送中" });
                    }
                }
            }

            if (orderModifyInfoReps.Count() == 0)
            {
                Alert("可撤补订单数量为0!");
                return;
            }
            else
            {
                // The confirm dialog receives the list and its count. Only a true result
                // continues, and GetNewOrderInfo then supplies the orders to send.
                StockGroupOrderModConfirmViewModel vm = new StockGroupOrderModConfirmViewModel();
                vm.ShowOrderInfoRsps(orderModifyInfoReps, orderModifyInfoReps.Count());
                var dlgResult = ShowDialog<StockGroupOrderModConfirmView>(vm);
                if (dlgResult != true)
                {
                    return;
                }
                var orderInfos = vm.GetNewOrderInfo();
                // The handler is attached before the modal hint dialog opens, then detached and
                // the field cleared once ShowDialog returns. Modify replies that arrive later find
                // hintModifyVm null and are ignored.
                hintModifyVm = new StockGroupOrderModHintViewModel();
                hintModifyVm.OnSendOrderInfo += OnSendModifyInfo;
                hintModifyVm.ShowOrderInfoRsps(orderInfos, 0, 0);
                ShowDialog<StockModifyHintView>(hintModifyVm);
                hintModifyVm.OnSendOrderInfo -= OnSendModifyInfo;
                hintModifyVm = null;
            }
        }

        /// <summary>
        /// Sends one modify request per item. NewOrderPrice and NewOrderVolume are read through
        /// Value, so every item must carry both. StrTag is set to the order id, and replies go to
        /// Instance_OnModifyReceviedCallBack.
        /// </summary>
        private void OnSendModifyInfo(List<ModifyOrderInfo> orderInfos)
        {
            foreach (ModifyOrderInfo item in orderInfos)
            {
                Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_14DTO req = new ReqFunctdsecuL_4_14DTO(operatorInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.order_id = item.OrderId;
                req.OperatorID = item.OperatorID;
                req.order_date = item.Order_Date;
                req.modi_order_price = item.NewOrderPrice.Value;
                req.modi_order_qty = item.NewOrderVolume.Value;
                // The price type is only set on the request for exchange numbers 3 and 4; for
                // every other exchange it keeps the DTO's default.
                if (item.Exchange_no == 3 || item.Exchange_no == 4)
                {
                    req.modi_price_type = item.PriceType;
                }

                req.StrTag = item.OrderId.ToString();
                string strTag;
                operatorInfo.TradeLogic.AsyncSend(req, out strTag, Instance_OnModifyReceviedCallBack, 5000);
            }
        }
        /// <summary>
        /// Detaches itself, then hands the reply to the hint dialog's view model if that dialog is
        /// still open.
        /// </summary>
        void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnModifyReceviedCallBack;
            if (hintModifyVm != null)
            {
                hintModifyVm.Instance_OnReceviedCallBack(req, unpacker);
            }
        }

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
        /// Rebuilds the grid from the data center's current orders, then asks the data center to
        /// query orders again. Whatever the data center then raises through the subscribed events
        /// reaches the handlers below.
        /// </summary>
        public void DoRefreshCommand()
        {
            GetOrderInfos();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }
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
        /// Re-applies the filter with the current checkbox values to the cached orders, without
        /// querying the server.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetOrderInfos();
        }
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
        /// Batch cancel. No selection shows an alert. Exactly one selection delegates to
        /// DoDBOrderInfoCommand with the current OrderInfo. Two or more selections keep only the
        /// logged-in operator's orders with status "1", "2", "3" or "5", and if none remain, an
        /// alert is shown.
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
                DoDBOrderInfoCommand(OrderInfo);
                return;
            }
           

            if (orderCancelInfoReps == null)
            {
                orderCancelInfoReps = new List<OrderInfoRsp>();
            }
           
            orderCancelInfoReps.Clear();
            // This query is deferred, so Count and the foreach below each evaluate it again,
            // looking up the operator once per item on each pass.
            var items = SelectOrderInfos.Where(p => p.Operator_no == WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && (p.OrderStatus == "1" || p.OrderStatus == "2" || p.OrderStatus == "3" || p.OrderStatus=="5"));
            if (items.Count() == 0)
            {
                Alert("可撤销订单数量为0!");
                return;
            }

            foreach (OrderInfo item in items)
            {
                orderCancelInfoReps.Add(new OrderInfoRsp(item) { OrderMsg = "撤单发送中" });
            }
            StockGroupOrdeCancelConfirmViewModel vm = new StockGroupOrdeCancelConfirmViewModel();
            vm.ShowOrderInfoRsps(orderCancelInfoReps, orderCancelInfoReps.Count());
            var dlgResult = ShowDialog<StockGroupOrdeCancelConfirmView>(vm);
            if (dlgResult != true)
            {
                return;
            }
            // Follows the same pattern as the modify path: attach, show the modal hint dialog,
            // then detach and clear the field so late replies are dropped.
            hintCancelVm = new StockGroupOrdeCancelHintViewModel();
            hintCancelVm.OnSendOrderInfo += OnSendCancelInfo;
            hintCancelVm.ShowOrderInfoRsps(orderCancelInfoReps, 0, 0);
            ShowDialog<StockGroupOrdeCancelHintView>(hintCancelVm);
            hintCancelVm.OnSendOrderInfo -= OnSendCancelInfo;
            hintCancelVm = null;
        }

        /// <summary>
        /// Sends one cancel request per confirmed row, setting OperatorID and a StrTag equal to the
        /// order id.
        /// </summary>
        private void OnSendCancelInfo(List<OrderInfoRsp> orderInfos)
        {
            foreach (OrderInfo item in orderInfos)
            {
                Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(operatorInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.OperatorID = item.OperatorID;
                req.order_date = item.Order_Date;
                req.order_id = item.OrderId;
                req.StrTag = item.OrderId.ToString();
                string strTag;
                operatorInfo.TradeLogic.AsyncSend(req, out strTag, Instance_OnCancelReceviedCallBack, 5000);
            }
        }
        /// <summary>
        /// Detaches itself, then forwards the reply to the cancel hint view model while that dialog
        /// is open.
        /// </summary>
        void Instance_OnCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnCancelReceviedCallBack;
            if (hintCancelVm != null)
            {
                hintCancelVm.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
        #endregion

        #region process

        /// <summary>
        /// Loads the current list first, then subscribes to single pushes, batch updates and full
        /// reloads. UnInit removes the same three handlers, so the two calls must be paired.
        /// </summary>
        public void Init()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad += Instance_OnOrderInfosLoad;
        }

        /// <summary>
        /// Handles one pushed order under orderLock, then recalculates the grid aggregates.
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
        /// A full reload from the data center rebuilds the whole filtered list.
        /// </summary>
        void Instance_OnOrderInfosLoad()
        {
            GetOrderInfos();
        }

        /// <summary>
        /// Applies each pushed order under one lock, then recalculates the aggregates once for the
        /// whole batch instead of once per order.
        /// </summary>
        void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            lock (orderLock)
            {
                foreach (var tmp in obj)
                {
                    UpdateOldOrderInfo(tmp);
                }
                UpdateCalculateAggregates(gridView);
            }
        }

        /// <summary>
        /// The return value is true when the order passes the filter. A new order that passes is
        /// inserted, an order already in the grid that still passes is left untouched, and one
        /// that no longer passes is removed.
        /// </summary>
        bool UpdateOldOrderInfo(OrderInfo obj)
        {
            // FilterOrderInfo runs on the pushing thread, so the decision uses the checkbox values
            // at push time. The catch only covers that call and the queuing; an exception inside
            // the queued action would be raised later on the UI thread.
            bool bUpdate = false;
            try
            {
                bUpdate = FilterOrderInfo(obj);
                // OrderInfos is bound to the grid, so it is read and changed only on the UI thread.
                // BeginInvoke queues the lookup and the change without waiting while orderLock is
                // held; queued in push order, a later push for the same order finds the row.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    //当前表格中有这笔委托,不需要再查找了
                    var item = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId);
                    // For example, suppose order 1001 is in the grid and an update arrives with
                    // status "4" while IsTradCancelCheck is false. bUpdate is false, so the row is
                    // removed. A new order that passes goes to index 0, which keeps the
                    // newest-first order that GetOrderInfos sorts by.
                    if (item != null && !bUpdate)
                    {
                        OrderInfos.Remove(item);
                    }
                    else if (item == null && bUpdate)
                    {
                        OrderInfos.Insert(0, obj);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }
            return bUpdate;

        }

        /// <summary>
        /// Takes the data center's current orders and keeps those that pass FilterOrderInfo. The
        /// list is then sorted by OrderId, highest first, and swapped in on the UI thread. A null
        /// source yields an empty list, which clears the grid.
        /// </summary>
        void GetOrderInfos()
        {
            lock (orderLock)
            {
                List<OrderInfo> _orderInfos = new List<OrderInfo>();

                var itmesConcurrentBag = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();

                if (itmesConcurrentBag != null)
                {
                    foreach (var tmp in itmesConcurrentBag)
                    {
                        if (FilterOrderInfo(tmp))
                        {
                            _orderInfos.Add(tmp);
                        }
                    }
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    OrderInfos = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
                }));
            }
        }

        /// <summary>
        /// The checks run in order and the first failure returns false. A blank Oper_Kind skips the
        /// kind check, while any other kind must be "1" or "26". For example, an order with kind
        /// "26" and status "6" is dropped when IsTradDoneCheck is false.
        /// </summary>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {
            if (!string.IsNullOrWhiteSpace(orderInfo.Oper_Kind))
            {
                //股票买卖
                if (orderInfo.Oper_Kind != "1" && orderInfo.Oper_Kind != "26")
                {
                    return false;
                }
            }
            //是否含撤单
            if (!IsTradCancelCheck)
            {
                if (orderInfo.OrderStatus == "4" || orderInfo.OrderStatus == "7")
                {
                    return false;
                }
            }
            //是否含已成
            if (!IsTradDoneCheck)
            {
                if (orderInfo.OrderStatus == "6")
                {
                    return false;
                }
            }

            int[] allowOperNos = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

            // With IsShowOrther on, the order's operator must be in allowOperNos; with it off, the
            // order must be the logged-in operator's own. For example, with IsShowOrther off and
            // own operator 5, an order from operator 7 fails. An order that fails either test is
            // dropped with a debug log, unless its operator number is 99990001.
            if ((ConfigCenter.Instance.IsShowOrther && (!allowOperNos.Contains(orderInfo.Operator_no))) || (!ConfigCenter.Instance.IsShowOrther && orderInfo.Operator_no != WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (orderInfo.Operator_no != 99990001) //本地下单为99990001
                {
                    Client.Commom.LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.Operator_no + "-" + string.Join(",", allowOperNos));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Saves the checkbox state, then detaches the three data center handlers that Init
        /// attached.
        /// </summary>
        public override void UnInit()
        {
            ForceToSave(null);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -= Instance_OnOrderInfosLoad;
        }
        #endregion
    }
}
