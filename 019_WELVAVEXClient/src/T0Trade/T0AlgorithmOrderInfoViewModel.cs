/*
 * Backs the T0 algorithm order detail grid. OrderInfos is a filtered, newest-first view of the
 * order cache held by the in-stock trading data center, and the user can cancel orders from it.
 * The filter scope comes from two published events: a selected mother order, matched by strategy
 * ids, or a selected position row, matched by product, exchange group, asset account and stock
 * code. Each selection rebuilds the list through GetOrderInfos, while pushed order updates are
 * applied one at a time through UpdateOldOrderInfo using the same FilterOrderInfo test. The
 * cancelled and traded check boxes feed that filter and are loaded from, and saved to, a
 * server-side template.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Utility;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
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
using System.Linq;
using Telerik.Windows.Controls;


namespace WELVAVEX.Client.T0Trade
{
    /// <summary>
    /// T0委托明细的ViewModel
    /// </summary>
    public class T0AlgorithmOrderInfoViewModel : LDWindowViewModel
    {
        #region 界面设置
        private bool _isTradExeCheck = false;
        /// <summary>
        /// st holds the setup template. The constructor replaces this default instance with what
        /// LoadFromServer returns, and ForceToSave writes the two check-box values back into it.
        /// </summary>
        private WELVAVEX.Client.DataCenter.SetupTemplateModel st = new WELVAVEX.Client.DataCenter.SetupTemplateModel();
        /// <summary>
        /// configtype keys the template load and save and also the is_befor_cancel_confirm lookup,
        /// so changing it moves all of these settings together.
        /// </summary>
        private WELVAVEX.Client.DataCenter.ConfigType configtype = DataCenter.ConfigType.T0AlgorithmOrderInfoView;
        private int selectOperatorID = -1;
        private List<int> select_order_batch_no = new List<int>();
        /// <summary>
        /// Strategy ids of the mother-order selection. FilterOrderInfo admits an order whose
        /// Strategy_id is in this list whatever selectposition holds. Each selection event replaces
        /// the list with a fresh one, and a position selection leaves it empty.
        /// </summary>
        private List<ulong> select_strategy_id = new List<ulong>();

        /// <summary>
        /// 委托单列表
        /// </summary>
        RadGridView gridView;

        /// <summary>
        /// 客户列表上的右键菜单栏的列设置命令
        /// </summary>
        private System.Windows.Input.ICommand customColumnsCommand;

        /// <summary>
        /// 导出命令
        /// </summary>
        private System.Windows.Input.ICommand _exportDataCommand;

        /// <summary>
        /// 选择的T0头寸
        /// </summary>
        private WELVAVEX.Client.DataCenter.T0PositionInfo selectposition;

        /// <summary>
        /// T0订单集合【实际界面显示】
        /// </summary>
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();

        /// <summary>
        /// 选中的委托集合
        /// </summary>
        private ObservableCollection<OrderInfo> _selectorderInfos = new ObservableCollection<OrderInfo>();

        /// <summary>
        /// 委托模型
        /// </summary>
        private WELVAVEX.Client.DataCenter.OrderInfo orderInfo;

        /// <summary>
        /// 表示是不是【显示已撤单】
        /// </summary>
        private bool _isTradCancelCheck;

        /// <summary>
        /// 表示是不是【显示已成交】
        /// </summary>
        private bool _isTradDoneCheck;

        /// <summary>
        /// 刷新命令
        /// </summary>
        private System.Windows.Input.ICommand refreshCommand;
        //双击查看详细界面
        private System.Windows.Input.ICommand dBOrderInfoCommand;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public T0AlgorithmOrderInfoViewModel()
        {
            //从服务器获取模板配置
            st = DataCenter.SetupTemplateHelper.LoadFromServer(configtype);
            // Must run after st is loaded. It copies the saved IsTraded and IsCancel flags into
            // the check-box properties that FilterOrderInfo reads.
            IntSetConfig();
            // ForceToSave runs when the stop-work event is published, so the check-box states are
            // written back on exit.
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);//退出时写入配置

            // Both data-center handlers are detached in UnInit. An event subscription holds a
            // reference to this view model, so the long-lived data center would otherwise keep it
            // reachable after its window closes.
            DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += new Action<DataCenter.OrderInfo>(InStockTradingDataCenter_OnOrderInfoRecevied);
            DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += new Action<List<DataCenter.OrderInfo>>(InStockTradingDataCenter_OnOrderInfosUpdated);

            //消息的接收
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<T0AlgorithmMotherOrderInfoViewModel>>().Subscribe(OnSelectMotherOrder);
            //T0头寸汇总表,【T0头寸汇总表】选中事件的订阅
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SelectedT0AlgorithmPositionInfo>>().Subscribe(OnSelectPositionInfo);
        }


        /// <summary>
        /// 界面控件绑定的集合
        /// </summary>
        private void IntSetConfig()
        {
            // When the server returns no template, the check boxes keep their default false, so
            // cancelled and traded orders stay hidden.
            if (st != null)
            {
                IsTradDoneCheck = st.IsTraded;
                IsTradCancelCheck = st.IsCancel;
            }
        }


        #region 显示设置

        /// <summary>
        /// 表示不显示是不是选中执行价格
        /// </summary>
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set { SetProperty(ref _isTradExeCheck, value); }
        }



        #endregion



        /// <summary>
        /// 强制保存配置
        /// </summary>
        /// <param name="obj"></param>
        private void ForceToSave(StopWorkEventArg obj)
        {
            st.IsCancel = this.IsTradCancelCheck;
            st.IsTraded = this.IsTradDoneCheck;
            // Only IsCancel and IsTraded are changed on st here; the rest of the template is
            // passed back as it was loaded.
            DataCenter.SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        #endregion

        #region 公共方法
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {

        }

        /// <summary>
        /// 析构函数
        /// </summary>
        public override void UnInit()
        {
            // Removing with a new delegate instance works because delegate equality compares
            // target and method, so this detaches the handlers added in the constructor.
            DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= new Action<DataCenter.OrderInfo>(InStockTradingDataCenter_OnOrderInfoRecevied);
            DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= new Action<List<DataCenter.OrderInfo>>(InStockTradingDataCenter_OnOrderInfosUpdated);

            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<T0AlgorithmMotherOrderInfoViewModel>>().Unsubscribe(OnSelectMotherOrder);//注销母单的选中事件
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SelectedT0AlgorithmPositionInfo>>().Unsubscribe(OnSelectPositionInfo);

            base.UnInit();
        }

        #endregion


        #region 委托单部分


        private void InStockTradingDataCenter_OnOrderInfoRecevied(DataCenter.OrderInfo obj)
        {

            // The order is applied through myDispatachInvoke. Aggregates are then recalculated in
            // a separately queued dispatcher call, placed after the changes UpdateOldOrderInfo
            // posts, so the totals include them.
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
                Dispatcher.BeginInvoke(new Action(() => { gridView.CalculateAggregates(); }), "InStockTradingDataCenter_OnOrderInfoRecevied");
            }, "InStockTradingDataCenter_OnOrderInfoRecevied");
        }

        private void InStockTradingDataCenter_OnOrderInfosUpdated(List<DataCenter.OrderInfo> obj)
        {
            // Batch form of the handler above: each order takes the same incremental path, and
            // aggregates are recalculated only once after the whole list.
            myDispatachInvoke(() =>
            {
                foreach (var p in obj)
                {
                    UpdateOldOrderInfo(p);
                }
                Dispatcher.BeginInvoke(new Action(() => { gridView.CalculateAggregates(); }), "InStockTradingDataCenter_OnOrderInfosUpdated");
           }, "InStockTradingDataCenter_OnOrderInfosUpdated");
        }

        public void OnSelectMotherOrder(T0AlgorithmMotherOrderInfoViewModel args)
        {
            // A mother-order selection resets both scopes. The strategy list is rebuilt from
            // SelectedStrategyInfos and selectposition is cleared, so only strategy ids decide
            // membership.
            select_strategy_id = new List<ulong>();
            this.selectposition = null;
             if (args.MotherOrderInfo != null && args.SelectedStrategyInfos!=null)
            {
                 foreach (var p in args.SelectedStrategyInfos)
                 {
                     select_strategy_id.Add(p.strategy_id);
                 }
                // Example: with strategies 11 and 12 selected, select_strategy_id becomes [11,
                // 12]. GetOrderInfos then keeps only orders whose Strategy_id is 11 or 12 and that
                // also pass the status and operator checks.
                selectOperatorID = args.MotherOrderInfo.OperatorID; GetOrderInfos();
            }
            else
            {
                // With no mother order or no strategy selection, the list is emptied in place.
                // Because select_strategy_id is already empty and selectposition is null,
                // FilterOrderInfo rejects every later push until a new selection arrives.
                OrderInfos.Clear();
            }
        }

        public void OnSelectPositionInfo(SelectedT0AlgorithmPositionInfo args)
        {
            // A null payload is ignored, and the previous scope stays in force.
            if (args != null)
            {
                // Clearing the strategy list makes the position the only scope: orders must then
                // match its four key fields.
                select_strategy_id = new List<ulong>();
                this.selectposition = args.SelectedItem;
                GetOrderInfos();
            }
        }
        #endregion

        #region 委托单区域
        public void SetRadGridView(RadGridView grid)
        {
            // gridView is assigned only here. The push handlers, export and column dialog all use
            // it, so the view must call this before any of those run.
            gridView = grid;
            GridFieldManager.InitGridField(WindowType.T0AlgorithmOrderInfoView.ToString(), this.gridView);
        }

        /// <summary>
        /// 列配置
        /// </summary>
        public System.Windows.Input.ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                    customColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }

        /// <summary>
        /// 列配置
        /// </summary>
        private void DoCustomColumn()
        {
            // The dialog edits the columns of this same grid under the same window-type key that
            // SetRadGridView passed to InitGridField.
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel(WindowType.T0AlgorithmOrderInfoView.ToString(), this.gridView, null);
            ShowDialog<GridParamDlgView>(viewModel);
        }

        /// <summary>
        /// 导出命令
        /// </summary>
        public System.Windows.Input.ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                    _exportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);
        }

        /// <summary>
        /// 委托模型
        /// </summary>
        public WELVAVEX.Client.DataCenter.OrderInfo OrderInfo
        {
            get { return orderInfo; }
            set { SetProperty(ref orderInfo, value); }
        }

        /// <summary>
        /// T0委托单集合【界面显示】
        /// </summary>
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            // GetOrderInfos replaces the whole collection through this setter, so the change
            // notification rebinds the grid. UpdateOldOrderInfo instead edits the current instance
            // in place.
            set { SetProperty(ref orderInfos, value); }
        }

        /// <summary>
        /// 选中的集合
        /// </summary>
        public ObservableCollection<OrderInfo> SelectOrderInfos
        {
            // Exposed without a setter, so any binding must modify this instance.
            // DoCancelSelectOrder reads it as the set of rows to cancel.
            get { return _selectorderInfos; }
        }

        /// <summary>
        /// 表示不显示是不是选中已撤单
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set { SetProperty(ref _isTradCancelCheck, value); }
        }

        /// <summary>
        /// 表示不显示是不是选中已成交
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty(ref _isTradDoneCheck, value); }
        }

        /// <summary>
        /// 显示【已撤单】或【已成交】的委托订单时调用
        /// </summary>
        private System.Windows.Input.ICommand _orderSelectCmd;

        /// <summary>
        /// 显示【已撤单】或【已成交】的委托订单时调用
        /// </summary>
        public System.Windows.Input.ICommand OrderSelectCmd
        {
            get
            {
                if (_orderSelectCmd == null)
                    _orderSelectCmd = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoCheckStatusCommand);
                return _orderSelectCmd;
            }
        }

        /// <summary>
        /// 多选状态委托按钮
        /// </summary>
        private void DoCheckStatusCommand()
        {
            // Re-runs the full filter over the data-center cache, so a check-box change affects
            // the rows already shown and not only later pushes.
            GetOrderInfos();
        }
        /// <summary>
        /// 委托单列表刷新命令
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                    refreshCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoRefreshCommand);
                return refreshCommand;
            }
        }
        /// <summary>
        /// 刷新委托单列表
        /// </summary>
        public void DoRefreshCommand()
        {
            // Does not rebuild OrderInfos itself. Rows change only through the order events this
            // view subscribes to or a later GetOrderInfos.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }
        /// <summary>
        /// 双击委托单列表响应
        /// </summary>
        public System.Windows.Input.ICommand DBOrderInfoCommand
        {
            get
            {
                // The generic command passes the double-clicked row in as its parameter.
                if (dBOrderInfoCommand == null)
                    dBOrderInfoCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<OrderInfo>(DoDBOrderInfoCommand);
                return dBOrderInfoCommand;
            }
        }

        /// <summary>
        /// 双击委托单列表响应
        /// </summary>
        /// <param name="OrderInfo"></param>
        private void DoDBOrderInfoCommand(OrderInfo OrderInfo)
        {
            if (OrderInfo == null)
            {
                return;
            }
            // Only statuses "1", "2" and "5" can be cancelled. Any other status writes the reason
            // into the row's OrderMsg and shows an alert instead of sending.
            if (OrderInfo.OrderStatus != "1" && OrderInfo.OrderStatus != "2" && OrderInfo.OrderStatus != "5")
            {
                OrderInfo.OrderMsg = "订单状态为 " + DataDictionaryCenter.Instance.GetNameByFieldValue("order_status", OrderInfo.OrderStatus) + "不能撤单！";
                Alert("所选记录订单状态均不符合撤销操作！");
                return;
            }

            // Confirmation is on unless the is_befor_cancel_confirm setting for this window is
            // false; the default argument true applies when the setting is absent.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_befor_cancel_confirm", true))
            {
                string s = string.Empty;
                string stockunit = string.Empty;
                // Picks the quantity unit from StockType ranges. For example, StockType 25 falls
                // in 21–49 and shows 张, while values in the gaps, such as 20 or 50, get no unit.
                if (OrderInfo.StockType >= 1 && OrderInfo.StockType <= 19)
                {
                    stockunit = "股";
                }
                else if (OrderInfo.StockType >= 21 && OrderInfo.StockType <= 49)
                {
                    stockunit = "张";
                }
                else if (OrderInfo.StockType >= 51 && OrderInfo.StockType <= 69)
                {
                    stockunit = "份";
                }
                s += "订单编号：" + OrderInfo.OrderId + "\t\n";
                s += "证券代码：" + OrderInfo.StockCode + "\t\n";
                s += "订单方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", OrderInfo.Direction.ToString()) + "\t\n";
                s += "订单数量：" + OrderInfo.VolumeTotalOriginal.ToString() + stockunit + "\t\n";
                string strInfo = "您确认要撤销该笔订单吗?";
                bool? value = ConfirmObject(CreateStackPanel(strInfo, s));
                // A null result, as when the dialog is closed, counts as a refusal just like
                // false.
                if (value != true)
                {
                    return;
                }
            }
            DoCancelOrder(OrderInfo);
        }

        /// <summary>
        /// 执行撤单
        /// </summary>
        /// <param name="order"></param>
        private void DoCancelOrder(OrderInfo order)
        {
            if (order == null) return;
            // The request is built from the current operator's common DTO. Its menu number is
            // looked up from that DTO's function code, and order_date plus order_id identify the
            // order to cancel.
            Operator _operator = DataCenter.OperatorManager.Instance.GetOperatorInfo();

            ReqFunctdsecuL_4_12DTO reqOrder = new ReqFunctdsecuL_4_12DTO(_operator.CommonDTO);
            reqOrder.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqOrder.CommonDTO.function_code);
            reqOrder.order_date = order.Order_Date;
            reqOrder.order_id = order.OrderId;

            string errinfo;
            // The result arrives asynchronously in Instance_OnReceviedCallBack; the log line is
            // written right after the send call, whatever its outcome.
            _operator.TradeLogic.AsyncSend(reqOrder, out errinfo, Instance_OnReceviedCallBack);
            LogHelper.Logger.Info("撤单:" + reqOrder.ToString());
        }

        /// <summary>
        /// 撤单操作的返回处理
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself first so the same request object does not invoke this handler again.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;

            if (req.IsSuccess)
            {
                // Success is marshalled onto the dispatcher thread for the alert. Failures only go
                // to the message log, without a popup.
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("撤单成功！");
                }));
            }
            else
            {
                //主推信息中返回类型和原因
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
        }

        /// <summary>
        /// 撤销所选委托
        /// </summary>
        private System.Windows.Input.ICommand cancelSelectOrderCommand;
        /// <summary>
        /// 撤销所选委托
        /// </summary>
        public System.Windows.Input.ICommand CancelSelectOrderCommand
        {
            get
            {
                if (cancelSelectOrderCommand == null)
                {
                    cancelSelectOrderCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoCancelSelectOrder);
                }
                return cancelSelectOrderCommand;
            }
        }
        /// <summary>
        /// 委托列表
        /// </summary>
        List<OrderInfoRsp> orderCancelInfoReps;
        /// <summary>
        /// 撤单结果提示
        /// </summary>
        StockCancelHintViewModel hintCancelVm;
        /// <summary>
        /// 撤销所选委托
        /// </summary>
        private void DoCancelSelectOrder()
        {
            if (SelectOrderInfos == null || SelectOrderInfos.Count == 0)
            {
                Alert("请选择订单记录！");
                return;
            }
            // orderCancelInfoReps is reused across calls and cleared here, so it holds only this
            // run's candidates. The same list is later passed to both dialogs.
            if (orderCancelInfoReps == null)
            {
                orderCancelInfoReps = new List<OrderInfoRsp>();
            }
            else
            {
                orderCancelInfoReps.Clear();
            }

            foreach (var item in SelectOrderInfos)
            {
                // Each selected row is looked up again by OrderId so the status check uses the
                // data center's current copy. Rows no longer found there are skipped silently.
                var o = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfo(item.OrderId);
                if (o != null)
                {
                    var rsp = new OrderInfoRsp(o);
                    rsp.OrderMsg = "撤单发送中";
                    // Orders with any status other than "1", "2" or "5" are left out of the
                    // candidate list.
                    if (rsp.OrderStatus != "1" && rsp.OrderStatus != "2" && rsp.OrderStatus != "5")
                    {
                        rsp.OrderMsg = "订单状态为 " + DataDictionaryCenter.Instance.GetNameByFieldValue("order_status", rsp.OrderStatus) + "不能撤单！";
                    }
                    else
                    {
                        orderCancelInfoReps.Add(rsp);
                    }
                }
            }
            // Reached when none of the selected orders can be cancelled, for example three rows
            // that all have status "6".
            if (orderCancelInfoReps == null || orderCancelInfoReps.Count == 0)
            {
                Alert("所选记录订单状态均不符合撤销操作！");
                return;
            }
            // Uses the same confirmation setting and default as the single-order cancel.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_befor_cancel_confirm", true))
            {
                //撤单之前您需要确认一下
                StockCancelConfirmViewModel confirmVm = new StockCancelConfirmViewModel();
                confirmVm.ShowOrderInfoRsps(orderCancelInfoReps, orderCancelInfoReps.Count());
                var value = ShowDialog<StockCancelConfirmView>(confirmVm);
                if (value != true)
                {
                    return;
                }
            }


            // hintCancelVm stays set while the hint dialog is shown. Its OnSendOrderInfo event
            // triggers OnSendCancelInfo, and replies are forwarded to it through
            // Instance_OnCancelReceviedCallBack.
            hintCancelVm = new StockCancelHintViewModel();
            hintCancelVm.OnSendOrderInfo += OnSendCancelInfo;
            hintCancelVm.ShowOrderInfoRsps(orderCancelInfoReps, 0, 0);
            ShowDialog<StockCancelHintView>(hintCancelVm);
            //注销撤单提示
            hintCancelVm.OnSendOrderInfo -= OnSendCancelInfo;
            // Once ShowDialog returns, the handler is removed and the field cleared, so replies
            // that arrive later are dropped by the null check in
            // Instance_OnCancelReceviedCallBack.
            hintCancelVm = null;
        }

        /// <summary>
        /// 执行撤单
        /// </summary>
        /// <param name="orderInfos"></param>
        private void OnSendCancelInfo(List<OrderInfoRsp> orderInfos)
        {
            // Sends one request per order, each without waiting for the previous reply. StrTag
            // carries the order id as text, and OperatorID comes from the order rather than from
            // the current operator.
            foreach (var rsp in orderInfos)
            {
                Operator _operator = DataCenter.OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_12DTO reqOrder = new ReqFunctdsecuL_4_12DTO(_operator.CommonDTO);
                reqOrder.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqOrder.CommonDTO.function_code);
                reqOrder.OperatorID = rsp.OperatorID;
                reqOrder.order_date = rsp.Order_Date;
                reqOrder.order_id = rsp.OrderId;
                reqOrder.StrTag = rsp.OrderId.ToString();
                string errinfo;
                //发送撤单申请
                _operator.TradeLogic.AsyncSend(reqOrder, out errinfo, Instance_OnCancelReceviedCallBack);
            }
        }

        private void Instance_OnCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches first, then hands the reply to the hint dialog while it is still open.
            req.OnReceviedCallBack -= Instance_OnCancelReceviedCallBack;
            if (hintCancelVm != null)
            {
                hintCancelVm.Instance_OnReceviedCallBack(req, unpacker);
            }
        }


        #endregion

        #region 处理委托的主推信息

        /// <summary>
        /// 更新当前委托单信息
        /// </summary>
        /// <param name="T0Order">T0委托单</param>
        private void UpdateOldOrderInfo(OrderInfo T0Order)
        {
            try
            {
                // Rows are matched by OrderId.
                OrderInfo orderInfo = OrderInfos.FirstOrDefault(p => p.OrderId == T0Order.OrderId);
                if (orderInfo != null)   //表示在[当前委托单]集合中有这条记录
                {
                    // An order already shown is kept or removed according to the filter. The
                    // removal is queued with BeginInvoke, and a kept row stays the existing object
                    // rather than being replaced with T0Order.
                    if (!FilterOrderInfo(T0Order))
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            OrderInfos.Remove(orderInfo);
                        }), "UpdateOldOrderInfo");
                        return;
                    }
                    return;
                }
                // A new order that passes the filter is inserted at index 0, keeping the
                // newest-first order that GetOrderInfos sets up.
                if (FilterOrderInfo(T0Order))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        OrderInfos.Insert(0, T0Order);
                    }), "UpdateOldOrderInfo");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so one bad order does not stop the rest of a
                // batch in InStockTradingDataCenter_OnOrderInfosUpdated.
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 绑定T0订单集合【界面显示】
        /// </summary>
        private void GetOrderInfos()
        {
            // Filtering runs on the calling thread over the data center's bag; only the final
            // assignment is dispatched.
            List<OrderInfo> _orderInfos = new List<OrderInfo>();

            ConcurrentBag<OrderInfo> OrderInfosT0 = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();

            if (OrderInfosT0 != null)
            {
                foreach (var orderInfo in OrderInfosT0)
                {
                    if (FilterOrderInfo(orderInfo))
                    {
                        _orderInfos.Add(orderInfo);
                    }
                }
            }
            myDispatachInvoke(() =>
            {
                // Sorted by descending OrderId, so ids 7, 12, 9 display as 12, 9, 7. The new
                // collection replaces the old one instead of being merged into it.
                OrderInfos = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
            }, "GetOrderInfos");
        }

        /// <summary>
        /// 过滤委托
        /// </summary>
        /// <param name="orderInfo">委托单信息</param>
        /// <returns></returns>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {
            //算法单
            if (orderInfo.Oper_Kind != "91")
            {
                // Any order whose Oper_Kind is not "91" is dropped before the scope checks.
                return false;
            }
            // An order passes if its Strategy_id is selected; otherwise it must match
            // selectposition on product, exchange group, asset account and stock code. For
            // example, with no strategies selected and a position for stock code no 600 in product
            // 3, an order for stock 600 in product 4 is rejected.
            if (select_strategy_id == null || !select_strategy_id.Contains(orderInfo.Strategy_id))
            {
                if (selectposition == null || ((selectposition.Product_No != orderInfo.Product_No) || (selectposition.Exch_group_No != orderInfo.Exch_group_No) || (selectposition.AssetAccoNo != orderInfo.Asset_account_No) || (selectposition.StockCodeNo != orderInfo.StockCodeNo)))
                {
                    return false;
                }
            }
            // Unless IsTradCancelCheck is set, statuses "4", "8" and "7" are hidden.
            if (!IsTradCancelCheck)
            {
                if (orderInfo.OrderStatus == "4" || orderInfo.OrderStatus == "8" || orderInfo.OrderStatus == "7")
                {
                    // 已经撤单
                    return false;
                }
            }
            // Unless IsTradDoneCheck is set, status "6" is hidden.
            if (!IsTradDoneCheck)
            {
                if (orderInfo.OrderStatus == "6")
                {
                    return false;
                }
            }
            //如果是系统操作员不过滤
            if (orderInfo.Operator_no != DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && !SystemOperateNo.isSystemOpNo(orderInfo.Operator_no))
            {
                // Orders from other operators are dropped unless their operator number is a system
                // operator number.
                return false;
            }
            return true;
        }
        #endregion

    }
}
