/*
 * Shows a grid of order summaries taken from the trading data center and keeps it in step with
 * that data center's bulk and single-item events. Every summary passes through FilterOrderInfo,
 * which checks the operation kind, the operator and the two checkbox settings. Those checkbox
 * settings are loaded from a server template at construction and saved back when a StopWork event
 * arrives. An 8-second timer recalculates the grid's aggregates whenever an update has set
 * NeedUpdate. Selection changes are published through the event aggregator, and the two cancel
 * commands gather the cancellable child orders of the selected summaries into a cancel dialog.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Timer = System.Timers.Timer;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// Lifecycle: construct it (this loads the checkbox settings), then call Init to take the first
    /// snapshot and DoInit to start events and the timer. SetRadGridView must run before the timer,
    /// export or column commands can touch the grid, and UnInit undoes DoInit.
    /// </summary>
    public class DirectRepaymentVoucherOrderSumInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// 委托订单列表
        /// </summary>
        private ObservableCollection<StockOrderSumInfo> orderInfos = new ObservableCollection<StockOrderSumInfo>();

        /// <summary>
        /// GetOrderInfos replaces the whole collection rather than clearing it, so bindings must
        /// follow the property change, not only collection change notifications.
        /// </summary>
        public ObservableCollection<StockOrderSumInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                SetProperty(ref orderInfos, value);
            }
        }

        private ObservableCollection<StockOrderSumInfo> _SelectedOrderInfos = new ObservableCollection<StockOrderSumInfo>();

        /// <summary>
        /// Get-only; nothing in this class adds to it, so its contents come from whatever binds to
        /// it. PubSelectedInfo and both cancel commands read it.
        /// </summary>
        public ObservableCollection<StockOrderSumInfo> SelectedOrderInfos
        {
            get { return _SelectedOrderInfos; }
        }

        /// <summary>
        /// 是否显示已撤的
        /// </summary>
        private bool _isTradCancelCheck = false;

        /// <summary>
        /// Read only inside FilterOrderInfo, so changing it does not refilter the rows already
        /// shown; OrderSelectCmd reloads them.
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set { SetProperty(ref _isTradCancelCheck, value); }
        }

        private bool _isTradDoneCheck = false;

        /// <summary>
        /// Pairs with st.IsTraded. Like the cancel check, it takes effect on the next filter pass.
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty(ref _isTradDoneCheck, value); }
        }
        /// <summary>
        /// 选中的单条Model
        /// </summary>
        private StockOrderSumInfo selectedOrderInfo = null;
        public StockOrderSumInfo SelectedOrderInfo
        {
            get
            {
                return selectedOrderInfo;
            }
            set
            {
                SetProperty(ref selectedOrderInfo, value);
            }
        }
        /// <summary>
        /// 定时器
        /// </summary>
        private Timer pTimer = null;
        /// <summary>
        /// 定时器中
        /// </summary>
        private static int inTimer = 0;
        /// <summary>
        /// Replaced in the constructor by the server copy. The same object is later written back by
        /// ForceToSave.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// The same key is used for both the server load and the server save, so the settings
        /// round-trip under one entry.
        /// </summary>
        ConfigType configtype = ConfigType.RZRQ_Denbt_Strcy;
        /// <summary>
        /// 构造函数
        /// </summary>
        public DirectRepaymentVoucherOrderSumInfoViewModel()
        {
            // Loaded before IntSetConfig so the checkboxes start from the saved values.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
        }
        #region 方法
        /// <summary>
        /// Fills the list from the data center's current snapshot. It blocks on the UI dispatcher
        /// until the new collection is assigned.
        /// </summary>
        public void Init()
        {
            GetOrderInfos();
        }

        public void DoInit()
        {
            // ForceToSave persists the checkbox state when work stops. UnInit removes the same
            // handler.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockOrderSumInfoRecevied += Instance_OnOrderSumInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockOrderSumInfoUpdate += Instance_OnOrderSumInfoUpdated;
            // Fires every 8000 ms repeatedly because AutoReset is true. It runs on a thread-pool
            // thread, which is why the grid work is dispatched.
            pTimer = new Timer(8000);
            pTimer.Elapsed += pTimer_Elapsed;
            pTimer.AutoReset = true;
            pTimer.Enabled = true;
        }
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockOrderSumInfoRecevied -= Instance_OnOrderSumInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockOrderSumInfoUpdate -= Instance_OnOrderSumInfoUpdated;

            // The timer is closed and both data-center handlers are removed, so no updates reach
            // this instance after UnInit.
            if (pTimer != null)
            {
                pTimer.Close();
            }
            base.UnInit();
        }
        private void pTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Exchange returns the old value, so a tick that finds 1 skips its work. inTimer is
            // static, so the guard is shared by every instance of this view model.
            if (Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                if (this.gridView != null && NeedUpdate)
                {
                    // The grid work is queued, not awaited. inTimer is released as soon as the
                    // work is queued, and NeedUpdate is cleared on the UI thread after the
                    // aggregates are computed.
                    Dispatcher.BeginInvoke(() =>
                    {
                        this.gridView.CalculateAggregates();
                        NeedUpdate = false;
                    });
                }
                Interlocked.Exchange(ref inTimer, 0);
            }
        }
        private void IntSetConfig()
        {
            // If the server returned no template, the checkboxes keep their false defaults.
            if (st != null)
            {
                IsTradDoneCheck = st.IsTraded;
                IsTradCancelCheck = st.IsCancel;
            }
        }
        private void ForceToSave(StopWorkEventArg obj)
        {
            // The current checkbox values are copied into the template before saving, so the saved
            // template matches the screen.
            st.IsCancel = this.IsTradCancelCheck;
            st.IsTraded = this.IsTradDoneCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }
        /// <summary>
        /// A bulk push from the data center. The whole list is handled inside one myDispatachInvoke
        /// call, item by item.
        /// </summary>
        private void Instance_OnOrderSumInfosUpdated(List<StockOrderSumInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (StockOrderSumInfo i in obj)
                {
                    UpdateOldOrderInfo(i);
                }
            });
        }
        private void Instance_OnOrderSumInfoUpdated(StockOrderSumInfo obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
            });
        }

        /// <summary>
        /// Matches an incoming summary to a shown row by Batch_no and Order_date together. A shown
        /// row that now fails the filter is removed. A shown row that still passes is left in place
        /// (the incoming object is not swapped in) and only the aggregates are refreshed. An
        /// unknown summary that passes is inserted at the top, and one that fails is ignored.
        /// NeedUpdate is set in every case, including after an exception.
        /// </summary>
        private void UpdateOldOrderInfo(StockOrderSumInfo obj)
        {
            try
            {
                StockOrderSumInfo orderSumInfo = OrderInfos.FirstOrDefault(p => p.Batch_no == obj.Batch_no && p.Order_date == obj.Order_date);
                if (orderSumInfo != null)
                {
                    if (!FilterOrderInfo(obj))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            bool isSelected = false;
                            // Selection is checked before Remove, so the republish below happens
                            // only if the removed row was part of the selection.
                            if (SelectedOrderInfos.Contains(orderSumInfo))
                            {
                                isSelected = true;
                            }
                            this.OrderInfos.Remove(orderSumInfo);
                            if (isSelected)
                            {
                                PubSelectedInfo();
                            }
                        });
                    }
                    else
                    {
                        UpdateCalculateAggregates(gridView);
                    }
                }
                else
                {
                    if (FilterOrderInfo(obj))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            // Rows with Order_dir 14 have their stock code and name cleared before
                            // display, the same as in GetOrderInfos.
                            if (obj.Order_dir == 14)
                            {
                                obj.StockCode = null;
                                obj.StockName = null;
                            }
                            // Inserting at index 0 puts new arrivals at the top, above the rows
                            // that GetOrderInfos sorted.
                            this.OrderInfos.Insert(0, obj);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so one bad summary does not stop the rest of a
                // bulk update.
                LogHelper.Logger.Debug("融资融券交易汇总订单报错：" + ex.Message);
            }
            NeedUpdate = true;
        }

        private void GetOrderInfos()
        {
            List<StockOrderSumInfo> _orderInfos = new List<StockOrderSumInfo>();
            // Enumerating a ConcurrentBag works on a snapshot, so summaries added during the loop
            // are not seen until the next load.
            ConcurrentBag<StockOrderSumInfo> orderInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetSumOrderInfos();
            if (orderInfos != null)
            {
                foreach (StockOrderSumInfo orderInfo in orderInfos)
                {
                    if (FilterOrderInfo(orderInfo))
                    {
                        if (orderInfo.Order_dir == 14)
                        {
                            orderInfo.StockCode = null;
                            orderInfo.StockName = null;
                        }
                        _orderInfos.Add(orderInfo);
                    }
                }
            }
            //界面线程调用
            Dispatcher.Invoke(() =>
            {
                // Sorted by Batch_no from high to low; for example, batches 7, 12 and 10 display
                // as 12, 10, 7.
                OrderInfos = new ObservableCollection<StockOrderSumInfo>(_orderInfos.OrderByDescending(p => p.Batch_no));
            });
        }
        /// <summary>
        /// Returns true when the summary should be shown. It rejects on the operation kind, then on
        /// the operator, then on the cancelled rule, then on the traded rule, returning at the
        /// first rule that fails.
        /// </summary>
        private bool FilterOrderInfo(StockOrderSumInfo orderInfo)
        {
            //本地显示融资融券直接还款交易
            if (!string.IsNullOrWhiteSpace(orderInfo.Oper_Kind) && orderInfo.Oper_Kind != "83")
            {
                return false;
            }
            //其他操作员的订单
            int[] orthers = OperatorSupportPdDC.Ins.GetAllowOperOporNoList();
            // With IsShowOrther on, the order's operator must be in the allowed list. With it off,
            // the operator must equal the logged-in operator. For example, with it off, operator 5
            // logged in and an order from operator 7, the order is dropped unless its operator is
            // 99990001.
            if (ConfigCenter.Instance.IsShowOrther && !orthers.Contains(orderInfo.Operator_no) || (!ConfigCenter.Instance.IsShowOrther && orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (orderInfo.Operator_no != 99990001)//公共账号下达的订单处理
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.Operator_no + "-" + string.Join(",", orthers));
                    return false;
                }
            }
            //过滤已撤的
            if (!IsTradCancelCheck)
            {
                // With the cancel checkbox off, summaries with status "5" are hidden outright.
                if (orderInfo.Order_sum_status == "5")
                {
                    return false;
                }
                if (orderInfo.Waste_qty != 0 || orderInfo.Cancel_qty != 0)//有撤单，判断是否成委托均等于总数量，如果全成委托，则隐藏
                {
                    // Example: Order_qty 1000, Cancel_qty 300, Waste_qty 0 and Execution_qty 700
                    // add up to 1000, so the row is hidden. With Execution_qty 500 the sum is 800
                    // and the row stays.
                    if (orderInfo.Cancel_qty + orderInfo.Waste_qty + orderInfo.Execution_qty == orderInfo.Order_qty)
                    {
                        return false;
                    }
                }
            }
            //过滤已成交的
            if (!IsTradDoneCheck)
            {
                // With the traded checkbox off, summaries with status "3" are hidden.
                if ("3" == orderInfo.Order_sum_status)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 列表设定

        private RadGridView gridView;
        /// <summary>
        /// Stores the grid used by the timer, the aggregates, export and column settings, and
        /// applies the saved field layout under this view model's key.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField("DirectRepaymentVoucherOrderSumInfoViewModel", gridView);
        }
        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    // Created once on first access and reused after that; the other command
                    // properties below follow the same pattern.
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        /// <summary>
        /// 自定义列
        /// </summary>
        private void DoCustomColumn()
        {
            // Uses the same key as InitGridField, so edits in the dialog apply to the layout that
            // was loaded.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("DirectRepaymentVoucherOrderSumInfoViewModel", this.gridView);
            ShowDialog<GridParamDlgView>(vm);
        }
        /// <summary>
        /// 导出数据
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
            new GridViewExportHelper().Export(this.gridView, this);
        }
        /// <summary>
        /// 选中改变命令
        /// </summary>
        private ICommand selectionChangedCommand;
        public ICommand SelectionChangedCommand
        {
            get
            {
                if (selectionChangedCommand == null)
                {
                    // The Telerik DelegateCommand passes a parameter; SelectionChanged ignores it
                    // and reads SelectedOrderInfos instead.
                    selectionChangedCommand = new Telerik.Windows.Controls.DelegateCommand(SelectionChanged);
                }
                return selectionChangedCommand;
            }
        }
        void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }
        /// <summary>
        /// With nothing selected, it sends Batch_no 0 and a null OrderBatchNos. Otherwise it adds
        /// every selected Batch_no to OrderBatchNos. OperatorID is 1 in both cases.
        /// </summary>
        private void PubSelectedInfo()
        {
            SelectedDirectRepaymentVoucherOrderSumArgs e = new SelectedDirectRepaymentVoucherOrderSumArgs();
            if (SelectedOrderInfos == null || SelectedOrderInfos.Count() == 0)
            //没有选中的订单，只需要传工作区和空的订单id
            {
                e.OperatorID = 1;
                e.Batch_no = 0;
                e.OrderBatchNos = null;
            }
            else//多选
            {
                e.OperatorID = 1;
                foreach (var order in SelectedOrderInfos)
                {
                    e.OrderBatchNos.Add(order.Batch_no);
                }
            }
            if (e != null)
            {
                EventAggregator.GetEvent<PubSubEvent<SelectedDirectRepaymentVoucherOrderSumArgs>>().Publish(e);
            }
        }

        private ICommand cancelFinaOrderCommand;
        public ICommand CancelFinaOrderCommand
        {
            get
            {
                if (cancelFinaOrderCommand == null)
                {
                    cancelFinaOrderCommand = new DelegateCommand(DoCancelFinaOrder);
                }
                return cancelFinaOrderCommand;
            }
        }

        /// <summary>
        /// Works only on selected rows with Order_dir 14. Rows whose Oporator_no differs from the
        /// logged-in OperatorAccount are counted and skipped; int.Parse throws if that account is
        /// not numeric. For each remaining row, child orders with the same Batch_no and a status of
        /// "1", "2", "3", "5" or "b" are copied into the list for the cancel dialog.
        /// </summary>
        private void DoCancelFinaOrder()
        {
            if (SelectedOrderInfos.Where(o => o.Order_dir == 14).Count() == 0)
            {
                Alert("请选择需要撤销的还款订单");
                return;
            }
            List<MultiRzrqOrderModel> Stock_single_orders = new List<MultiRzrqOrderModel>();
            //记录存在非本操作员订单的条数
            int countinvailddata = 0;
            foreach (var orderInfo in SelectedOrderInfos.Where(o => o.Order_dir == 14).ToList())
            {
                if (orderInfo.Oporator_no != int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount))
                {
                    countinvailddata += 1;
                    continue;
                }
                foreach (OrderInfoModel item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel().Where(p => p.Batch_no == orderInfo.Batch_no && (p.OrderStatus == "1" || p.OrderStatus == "2" || p.OrderStatus == "3" || p.OrderStatus == "5" || p.OrderStatus == "b")))
                {
                    Stock_single_orders.Add(new MultiRzrqOrderModel()
                    {
                        Product_Name = item.Product_Name,
                        Asset_Acco_name = item.Asset_account_name,
                        Exch_group_name = item.Exch_group_name,
                        Order_Id = item.OrderId,
                        StockCode = item.StockCode,
                        StockName = item.StockName,
                        Exchange_no = item.Exchange_no,
                        Order_dir = item.Direction,
                        Order_qty = item.VolumeTotalOriginal,
                        Order_Date = item.Order_date,
                        Order_price = item.LimitPrice
                    });
                }
            }

            // Example: three selected rows, all from another operator, make countinvailddata 3,
            // which equals the selection count, so the operator message is shown. If one own row
            // has no matching child orders, the counts differ and the "does not qualify" message
            // is shown.
            if (Stock_single_orders.Count == 0)
            {
                if (SelectedOrderInfos.Count() == countinvailddata)
                {
                    Dispatcher.Invoke(() => Alert("非本操作员下达订单，无法进行操作！"));
                    return;
                }
                else
                {
                    Dispatcher.Invoke(() => Alert("所选记录均不符合撤单要求！"));
                    return;
                }
            }
            // The dialog receives the collected child orders before it is shown.
            DirectRepaymentVoucherOrderCancelViewModel vm = new DirectRepaymentVoucherOrderCancelViewModel();
            vm.ShowOrderInfoRsps(Stock_single_orders);
            ShowDialog<DirectRepaymentVoucherOrderCancelView>(vm);
        }

        private ICommand cancelLoanOrderCommand;
        public ICommand CancelLoanOrderCommand
        {
            get
            {
                if (cancelLoanOrderCommand == null)
                {
                    cancelLoanOrderCommand = new DelegateCommand(DoCancelLoanOrder);
                }
                return cancelLoanOrderCommand;
            }
        }

        /// <summary>
        /// The same flow as DoCancelFinaOrder, but it takes selected rows with Order_dir 15 or 26.
        /// </summary>
        private void DoCancelLoanOrder()
        {
            if (SelectedOrderInfos.Where(o => o.Order_dir == 15 || o.Order_dir == 26).Count() == 0)
            {
                Alert("请选择需要撤销的还券订单");
                return;
            }
            List<MultiRzrqOrderModel> Stock_single_orders = new List<MultiRzrqOrderModel>();
            //记录存在非本操作员订单的条数
            int countinvailddata = 0;
            foreach (var orderInfo in SelectedOrderInfos.Where(o => o.Order_dir == 15 || o.Order_dir == 26).ToList())
            {
                if (orderInfo.Oporator_no != int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount))
                {
                    countinvailddata += 1;
                    continue;
                }
                foreach (OrderInfoModel item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel().Where(p => p.Batch_no == orderInfo.Batch_no && (p.OrderStatus == "1" || p.OrderStatus == "2" || p.OrderStatus == "3" || p.OrderStatus == "5" || p.OrderStatus == "b")))
                {
                    Stock_single_orders.Add(new MultiRzrqOrderModel()
                    {
                        Product_Name = item.Product_Name,
                        Asset_Acco_name = item.Asset_account_name,
                        Exch_group_name = item.Exch_group_name,
                        Order_Id = item.OrderId,
                        StockCode = item.StockCode,
                        StockName = item.StockName,
                        Exchange_no = item.Exchange_no,
                        Order_dir = item.Direction,
                        Order_qty = item.VolumeTotalOriginal,
                        Order_Date = item.Order_date,
                        Order_price = item.LimitPrice
                    });
                }
            }

            // Note that countinvailddata is compared against the whole selection, including rows
            // of other directions.
            if (Stock_single_orders.Count == 0)
            {
                if (SelectedOrderInfos.Count() == countinvailddata)
                {
                    Dispatcher.Invoke(() => Alert("非本操作员下达订单，无法进行操作！"));
                    return;
                }
                else
                {
                    Dispatcher.Invoke(() => Alert("所选记录均不符合撤单要求！"));
                    return;
                }
            }
            DirectRepaymentVoucherOrderCancelViewModel vm = new DirectRepaymentVoucherOrderCancelViewModel();
            vm.ShowOrderInfoRsps(Stock_single_orders);
            ShowDialog<DirectRepaymentVoucherOrderCancelView>(vm);
        }

        private ICommand refurbishCommand;
        public ICommand RefurbishCommand
        {
            get
            {
                if (refurbishCommand == null)
                {
                    refurbishCommand = new DelegateCommand(DoRefurbish);
                }
                return refurbishCommand;
            }
        }

        /// <summary>
        /// Only asks the data center to re-query all orders. The results come back through the
        /// subscribed events, not through a return value here.
        /// </summary>
        public void DoRefurbish()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockOrderSumInfo(EnumQueryOrderSumType.所有订单);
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
        /// Reloads the snapshot using the current checkbox values, which is how checkbox changes
        /// reach rows that are already shown.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetOrderInfos();
        }
        #endregion        
    }
}
