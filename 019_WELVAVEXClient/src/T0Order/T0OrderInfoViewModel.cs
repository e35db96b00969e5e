/*
 * Keeps an observable list of the logged-in operator's orders, filtered by operation kind and by
 * two status check flags, and drives cancel, order-convert, export and column-layout commands on
 * it. Init takes a snapshot from the in-stock trading data center and subscribes to its
 * single-order, batch-update and reload events plus a panel-parameter event; UnInit must detach
 * the same handlers. Reloads rebuild the whole collection on the dispatcher, sorted by OrderId
 * descending. Pushed orders go through UpdateOldOrderInfo, which matches by OrderId. It removes an
 * entry that no longer passes the filter, inserts a new one that does, or raises a delay alert.
 */
namespace WELVAVEX.Client.T0Order
{
    using WELVAVEX.Client.Commom;
    using WELVAVEX.Client.Contract;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.DataCenter.DC;
    using WELVAVEX.Client.DataCenter.DC.AccountDCInstance;
    using WELVAVEX.Client.MessageManager;
    using WELVAVEX.Client.SetParamDlg;
    using WELVAVEX.Client.TradingInfo;
    using WELVAVEX.ClientPlugin;
    using WELVAVEX.Resources;
    using Microsoft.Practices.Prism.Commands;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Telerik.Windows.Controls;
    using System.Data;

    using WELVAVEX.Client.Commom.Enums;
    using Microsoft.Practices.Prism.PubSubEvents;
    using WELVAVEX.Client.Commom.EventArgs;
    using System.Collections.Concurrent;
    using WELVAVEX.Client.Connection;
    using System.Windows.Controls;
    using System.IO;
    using WELVAVEX.Client.Util;
    using WELVAVEX.Client.Commom.Model;
    using LDsdkDefineEx;
    using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

    public class T0OrderInfoViewModel : LDWindowViewModel
    {
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        /// <summary>
        /// GetOrderInfos replaces this whole collection instead of clearing it, so bindings must
        /// follow the property change rather than hold the old instance.
        /// </summary>
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get
            {
                return orderInfos;
            }
            set
            {
                SetProperty(ref orderInfos, value, "OrderInfos");
            }
        }


        /// <summary>
        /// Filled by the view's SelectionChanged handler and read only by DoConvertCommand.
        /// </summary>
        private ObservableCollection<OrderInfo> _selectedInfoList = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> SelectedInfoList
        {
            get
            {
                return _selectedInfoList;
            }
            set
            {
                SetProperty(ref _selectedInfoList, value, "SelectedInfoList");
            }
        }

        private OrderInfo orderInfo;
        public OrderInfo OrderInfo
        {
            get
            {
                return orderInfo;
            }
            set
            {
                SetProperty(ref orderInfo, value, "OrderInfo");
            }
        }

        private RadGridView gridView;
        private ICommand customColumnsCommand;

        /// <summary>
        /// Both flags start true, so no status is excluded at first; their setters do not refresh
        /// the list, and a change takes effect on the next reload or push.
        /// </summary>
        private bool _isTradCancelCheck = true;
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set { SetProperty<bool>(ref _isTradCancelCheck, value, "IsTradCancelCheck"); }
        }

        private bool _isTradDoneCheck = true;
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty<bool>(ref _isTradDoneCheck, value, "IsTradDoneCheck"); }
        }

        /// <summary>
        /// Also applies the stored column layout under the "T0OrderInfoView" key, the same key
        /// DoCustomColumn passes to the column dialog.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("T0OrderInfoView", gridView);//参数化
        }

        public ICommand CustomColumnsCommand
        {
            get
            {
                // Created once on first read; later reads return the same command instance.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        /// <summary>
        /// Do Available Columns Command...
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel("T0OrderInfoView", gridView);
            this.ShowDialog<GridParamDlgView>(viewModel);
        }

        #region 导出当前列表数据到Excel
        /// <summary>
        /// 导出当前列表数据到Excel命令
        /// </summary>
        ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(
                        this.ExportData
                        );
                }
                return _exportDataCommand;
            }
        }
        /// <summary>
        /// 导出当前列表数据为Excel
        /// </summary>
        void ExportData()
        {
            // Exports from the grid control itself, not from OrderInfos.
            GridViewExportHelper exporter = new GridViewExportHelper();
            exporter.Export(this.gridView, this);
        }
        #endregion

        ICommand _orderSelectCmd;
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
        /// A full reload, so the check flags' current values are applied to every order.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetOrderInfos();
        }


        ICommand cancelOrderCommand;
        public ICommand CancelOrderCommand
        {
            get
            {
                if (cancelOrderCommand == null)
                {
                    cancelOrderCommand = new DelegateCommand<object>(DoCancelOrder);
                }
                return cancelOrderCommand;
            }
        }

        /// <summary>
        /// Expects the row's OrderInfo as the command parameter; a null parameter does nothing. The
        /// order must pass a status gate, then an operator gate, then an optional confirmation.
        /// After that the request is sent, and its reply is handled in Instance_OnReceviedCallBack.
        /// </summary>
        private void DoCancelOrder(object obj)
        {
            if (obj == null)
            {
                return;
            }
            OrderInfo order = (OrderInfo)obj;

            // Only statuses "1", "2", "3" and "5" pass; any other value, including "6", alerts and
            // stops.
            if (order.OrderStatus != "1" && order.OrderStatus != "2"
                && order.OrderStatus != "3" && order.OrderStatus != "5")
            {
                this.Alert("该订单状态无法撤销");
                return;
            }

            int[] operatorNoList = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // With CanOrderOrther on, the order's operator must be in the allowed list; with it
            // off, it must equal the logged-in operator. For example, an order of operator 12 is
            // rejected when the flag is off and operator 15 is logged in.
            if ((ConfigCenter.Instance.CanOrderOrther && !operatorNoList.Contains(order.Operator_no)) || (!ConfigCenter.Instance.CanOrderOrther && order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                this.Alert("所选记录不符合撤单要求");
                return;
            }
            string info = string.Empty;
            info = info + "订单编号：" + order.OrderId.ToString() + "\t\n";
            info = info + "证券代码：" + order.StockCode + "(" + order.StockName + ")\t\n";
            info = info + "订单方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", order.Direction.ToString()) + "\t\n";
            info = info + "订单数量：" + order.VolumeTotalOriginal.ToString() + "\t\n";
            string message = "您确认要撤销该笔订单吗?";
            // The confirmation defaults to on when the config key is absent; its panel shows order
            // id, stock code and name, direction name and original volume.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.T0OrderParams, ConfigConstKey.BEFOR_CANCEL_CONFIRM, true))
            {
                bool resu = true;
                var result = this.ConfirmObject(CreateStackPanel(message, info), "提示");
                // Any confirmation result other than true ends here without sending.
                if (resu != result)
                {
                    return;
                }
            }

            Operator op = OperatorManager.Instance.GetOperatorInfo();
            // The order is identified by date plus id; menu_no is looked up from the request's
            // function code.
            ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);//根据功能号获取菜单
            req.order_date = order.Order_Date;
            req.order_id = order.OrderId;

            string error;
            // The call returns before any reply, so the log line below runs first; success or
            // failure is reported only through the callback.
            op.TradeLogic.AsyncSend(req, out error, Instance_OnReceviedCallBack, 5000);

            LogHelper.Logger.Info("撤单:" + req.ToString());
        }

        /// <summary>
        /// Alerts go through Dispatcher.Invoke so they run on the view's thread whichever thread
        /// delivers the reply.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself first so later callbacks from the same request object no longer
            // reach this handler.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                // A success alert appears only when AFTER_CANCEL_CONFIRM is on (default true);
                // failures always show the request's ErrorMessage.
                if (ConfigCenter.Instance.GetConfigBool(ConfigType.T0OrderParams, ConfigConstKey.AFTER_CANCEL_CONFIRM, true))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        this.Alert("撤单请求成功！");
                    });
                }
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.Alert(req.ErrorMessage);
                });
            }
        }


        ICommand _orderConvertCommand;
        public ICommand OrderConvertCommand
        {
            get
            {
                if (_orderConvertCommand == null)
                {
                    _orderConvertCommand = new DelegateCommand<object>(DoConvertCommand);
                }
                return _orderConvertCommand;
            }
        }

        /// <summary>
        /// The command parameter is ignored; the orders come from SelectedInfoList.
        /// </summary>
        private void DoConvertCommand(object obj)
        {
            if (SelectedInfoList == null ||
                SelectedInfoList.Count == 0)
            {
                this.Alert("请选中需要指令补录的订单");
                return;
            }
            List<OrderInfo> sendList = new List<OrderInfo>();
            // Each group becomes one merged copy of its first member with volumes and amounts
            // summed. Order_amt uses the first member's LimitPrice. For example, two buys of one
            // stock in one account, 100 at 10.0 and 200 at 10.5, become one entry of 300 with
            // Order_amt 300 × 10.0 = 3000.
            var list = SelectedInfoList.GroupBy(p => new { p.Asset_account_No, p.Product_No, p.Exch_group_No, p.StockCodeNo, p.Direction });
            foreach (var group in list)
            {
                OrderInfo info = new OrderInfo(group.First());
                info.OrderMsg = "指令补录准备发送";
                info.VolumeTotalOriginal = group.Sum(p => p.VolumeTotalOriginal);
                info.VolumeTraded = group.Sum(p => p.VolumeTraded);
                info.Execution_amt = group.Sum(p => p.Execution_amt);
                info.Order_amt = info.VolumeTotalOriginal * group.First().LimitPrice;
                sendList.Add(info);
            }

            if (sendList.Count == 0)
            {
                this.Alert("可执行订单补录的订单数量为0！");
                return;
            }
            // One view model serves two dialogs: a confirmation pass with the fourth argument
            // Visible, and after sending a feedback pass with Collapsed.
            OrderConvertCommandViewModel viewModel = new OrderConvertCommandViewModel();
            viewModel.Header = "指令补录二次确认";
            viewModel.ShowOrderInfoRsps(sendList, 0, 0, Visibility.Visible);
            // Orders are sent only when the first dialog returns true; closing or cancelling
            // returns without sending.
            bool? result = this.ShowDialog<OrderConvertCommandView>(viewModel);
            if (result != true)
            {
                return;
            }
            // The feedback dialog is then shown with the same sendList instances that were passed
            // to SendOrder.
            viewModel.SendOrder(sendList, OrderTyepe.OrderConvert);
            viewModel.Header = "指令补录反馈";
            viewModel.ShowOrderInfoRsps(sendList, 0, 0, Visibility.Collapsed);
            this.ShowDialog<OrderConvertCommandView>(viewModel);
            viewModel = null;
        }

        /// <summary>
        /// Loads the snapshot before subscribing; must be paired with UnInit, which removes exactly
        /// these four subscriptions.
        /// </summary>
        public void Init()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad += Instance_OnOrderInfosLoad;

            EventAggregator.GetEvent<PubSubEvent<ReSetParamForPanelArgs>>().Subscribe(OnParamChanged);//激活状态下左侧选择节点更改
            LogHelper.Logger.Debug("T0OrderInfoViewModel订阅主推完成");
        }

        void OnParamChanged(ReSetParamForPanelArgs obj)
        {
            GetOrderInfos();
        }

        /// <summary>
        /// A single pushed order is routed through myDispatachInvoke before the list is touched.
        /// </summary>
        void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {
            this.myDispatachInvoke(() =>
            {

                UpdateOldOrderInfo(obj);
            });
        }

        void Instance_OnOrderInfosLoad()
        {
            GetOrderInfos();
        }

        /// <summary>
        /// The whole batch is handled in one dispatch, item by item in list order.
        /// </summary>
        void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            this.myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateOldOrderInfo(item);
                }
            });
        }


        /// <summary>
        /// An existing entry that still passes the filter is left in place, and only the delay
        /// check runs. A new order is inserted at the top if it passes the filter and only logged
        /// if it does not.
        /// </summary>
        void UpdateOldOrderInfo(OrderInfo obj)
        {
            try
            {
                OrderInfo orderInfo = OrderInfos.FirstOrDefault(p=>p.OrderId == obj.OrderId);
                if (orderInfo != null)
                {
                    // The existing entry is removed at Background priority, so the removal is
                    // queued rather than done before this method returns.
                    if (!FilterOrder(obj))
                    {
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() => {
                            OrderInfos.Remove(orderInfo);
                        }));
                        return;
                    }

                    // Fires only on the change into status "6", so repeated pushes of an order
                    // already at "6" do not alert again.
                    if (obj.OrderStatus == "6" && orderInfo.OrderStatus != "6")
                    {
                        if (ConfigCenter.Instance.GetConfigBool(ConfigType.T0OrderParams, ConfigConstKey.IS_REMIND_ORDERSTRIKE, false))
                        {
                            // SCANN_INTERVAL is multiplied by 60, so the default 5 gives 300
                            // seconds. Example: insert time "93000" (09:30:00) and execution time
                            // "93612" (09:36:12) differ by 372 seconds, which exceeds 300 and
                            // triggers the alert.
                            int seoncds =(int)(ConfigCenter.Instance.GetConfigDouble(ConfigType.T0OrderParams, ConfigConstKey.SCANN_INTERVAL, 5) *60);
                            DateTime dateTime = GetDateTimeByStr(orderInfo.InsertTime);
                            TimeSpan span = GetDateTimeByStr(obj.Execution_time.ToString()) - dateTime;
                            if (span.TotalSeconds > seoncds)
                            {
                                //播放声音4
                                string path = Environment.CurrentDirectory + "\\Tone\\Tone4.wav";
                                // Looks under the process's current directory, not the
                                // executable's folder. If the sound file is missing, an error
                                // message is logged instead.
                                if (File.Exists(path))
                                {
                                    ToolUtils.MuiscPlayer(path, SysDefMusicType.P_Beep , true);
                                }
                                else
                                {
                                    MessageLogCenter.Instance.AddErrorMessage("订单：" + orderInfo.OrderId + "成交时间大于" + seoncds + "秒");
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (FilterOrder(obj))
                    {
                        Dispatcher.Invoke(() => {
                            // New orders go to index 0, above existing rows.
                            OrderInfos.Insert(0, obj);
                            LogHelper.Logger.Debug("T0新增订单" + obj.OrderId + "-" + obj.OrderStatus + "-" + obj.Operator_no+ "-" +obj.Oper_Kind);
                        });
                    }
                    else
                    {
                        LogHelper.Logger.Debug("T0过滤订单" + obj.OrderId + "-" + obj.OrderStatus + "-" + obj.Operator_no + "-" + obj.Oper_Kind);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged by message only and swallowed, so one bad order in a batch
                // does not stop the others.
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Filters on the calling thread, then assigns a new, sorted collection on the dispatcher.
        /// A null store yields an empty list.
        /// </summary>
        private void GetOrderInfos()
        {
            List<OrderInfo> _orderInfos = new List<OrderInfo>();
            // The data center returns a ConcurrentBag, which has no order; the OrderByDescending
            // below gives the displayed order.
            ConcurrentBag<OrderInfo> _treeNodes = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
            if (_treeNodes != null)
            {
                foreach (var item in _treeNodes)
                {
                    if (FilterOrder(item))
                        _orderInfos.Add(item);
                }
            }
            this.Dispatcher.BeginInvoke(() =>
            {
                OrderInfos = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
            });

        }

        /// <summary>
        /// 判断是否是自己公司的委托
        /// 筛选委托列表中数据：筛选条件为：勾选成交、勾选撤单, 根据这两个条件刷新委托列表
        /// </summary>
        /// <param name="_order"></param>
        /// <returns></returns>
        bool FilterOrder(OrderInfo _order)
        {
            //过滤T0
            if (!OrderOperKindConstType.T0OrderView.Contains(_order.Oper_Kind))
            {
                // Checks run in order: operation kind, statuses "4" and "7" when IsTradCancelCheck
                // is off, status "6" when IsTradDoneCheck is off, then operator number.
                return false;
            }

            if (IsTradCancelCheck == false)
            {
                if (_order.OrderStatus == "4" || _order.OrderStatus == "7")
                {
                    return false;
                }
            }

            if (IsTradDoneCheck == false && _order.OrderStatus == "6")
            {
                return false;
            }

            //过滤客户号
            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            // With no operator info the operator check is skipped and the order passes.
            if (operatorInfo != null)
            {
                if (_order.Operator_no != operatorInfo.CommonDTO.operator_no)
                {
                    LogHelper.Logger.Debug("TOOrderinfo非登录账号过滤");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns an HMMSS or HHMMSS string into today's date at that time; for example, "143005"
        /// gives today 14:30:05. Null or any other length gives DateTime.Now, and non-digit text
        /// makes int.Parse throw.
        /// </summary>
        DateTime GetDateTimeByStr(string TimeStr)
        {
            if (TimeStr == null) return System.DateTime.Now;
            DateTime now = DateTime.Today;
            if (TimeStr.Length == 5)
            {
                // A five-character string has a one-digit hour, so "93000" gives 9:30:00.
                int h = int.Parse(TimeStr.Substring(0, 1));
                int m = int.Parse(TimeStr.Substring(1, 2));
                int s = int.Parse(TimeStr.Substring(3, 2));

                now = now.AddHours(h);
                now = now.AddMinutes(m);
                now = now.AddSeconds(s);
                return now;
            }
            else if (TimeStr.Length == 6)
            {
                int h = int.Parse(TimeStr.Substring(0, 2));
                int m = int.Parse(TimeStr.Substring(2, 2));
                int s = int.Parse(TimeStr.Substring(4, 2));

                now = now.AddHours(h);
                now = now.AddMinutes(m);
                now = now.AddSeconds(s);
                return now;
            }

            return System.DateTime.Now;
        }

        /// <summary>
        /// Removes the same handlers Init added before calling the base teardown.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -= Instance_OnOrderInfosLoad;
            EventAggregator.GetEvent<PubSubEvent<ReSetParamForPanelArgs>>().Unsubscribe(OnParamChanged);//关闭状态下左侧选择节点更改
            base.UnInit();
        }
    }
}
