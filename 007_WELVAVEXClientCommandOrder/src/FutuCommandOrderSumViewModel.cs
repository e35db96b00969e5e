/*
 * Shows the current operator's futures command summaries in a grid and keeps that grid in step
 * with the trading data center. Init loads a filtered snapshot and subscribes to the data center's
 * bulk and single-row events. Each change goes through UpdateOldOrderInfo, which removes, updates
 * or inserts a row, republishes the checked rows and their batch numbers, and recomputes the buy
 * and sell totals. Row check boxes and the "select all" header are kept consistent through the
 * shared flags isSelectCount, isSetAllSelect and itemselectederror. The three status check boxes
 * decide which rows FilterOrderInfo lets through; their state is loaded from and saved to the
 * server template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.EventArgs;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Data;
using WELVAVEX.Client.MessageManager;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Windows;
using System.Collections.ObjectModel;
using System;
using WELVAVEX.Client.SetParamDlg;
using Telerik.Windows.Controls;
using System.Threading;
using System.Windows.Input;
using System.Timers;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuCommandOrderSumViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Fires every 10 seconds once the constructor runs, recalculating the grid's aggregates;
        /// UnInit closes it.
        /// </summary>
        private System.Timers.Timer pTimer;
        /// <summary>
        /// Re-entry guard for the timer handler: 1 while a tick is being handled, 0 otherwise;
        /// being static, all instances of this view model share it.
        /// </summary>
        private static int inTimer;
        private System.Timers.Timer timer = new System.Timers.Timer();

        /// <summary>
        /// Server-side template that holds the three status check box values; it is read in
        /// IntSetConfig and written back in ForceToSave.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.FutuCommandOrder;
        /// <summary>
        /// Loads the template before subscribing, so the check boxes already hold their saved
        /// values when the first filtering in Init happens.
        /// </summary>
        public FutuCommandOrderSumViewModel()
        {
            #region 定时刷新
            pTimer = new System.Timers.Timer(10 * 1000);
            pTimer.Elapsed += new ElapsedEventHandler(pTimer_Elapsed);
            pTimer.AutoReset = true;
            pTimer.Enabled = true;
            #endregion
            // Replaces the template created in the field initializer; if the server returns null,
            // IntSetConfig keeps the check box defaults (cancel off, executed on, traded off).
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            // When work stops, the current check box states are pushed back to the server.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SetCommandExeParamChangedEventArg>>().Subscribe(DoSetParam);
            // Read again in DoSetParam whenever the execution parameters change, so the binding
            // tracks the config value with a default of false.
            CanExeOneCommand = ConfigCenter.Instance.GetConfigBool(ConfigType.FutuCommandOrder, "can_exe_one_command", false);
        }
        void IntSetConfig()
        {
            if (st != null)
            {
                IsTradDoneCheck = st.IsAllTraded;
                IsTradCancelCheck = st.IsCancel;
                IsTradExeCheck = st.IsExecuteButNotTraded;
            }
        }
        /// <summary>
        /// Copies the three check box values into st under the template's own field names and saves
        /// the template for configtype.
        /// </summary>
        void ForceToSave(StopWorkEventArg obj)
        {
            st.IsCancel = IsTradCancelCheck;
            st.IsAllTraded = IsTradDoneCheck;
            st.IsExecuteButNotTraded = IsTradExeCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        void pTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Exchange returns the old value, so only a tick that finds 0 proceeds; an overlapping
            // tick sees 1 and skips this round.
            if (Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The aggregate work is queued to the UI dispatcher because the timer raises
                    // Elapsed on a thread-pool thread.
                    gridView.CalculateAggregates();
                }));
                Interlocked.Exchange(ref inTimer, 0);
            }
        }

        private ObservableCollection<FutuCommandSumInfo> _SumCommandInfos = new ObservableCollection<FutuCommandSumInfo>();
        public ObservableCollection<FutuCommandSumInfo> SumCommandInfos
        {
            get { return _SumCommandInfos; }
            // Replacing the whole collection is the only place where the rows from GetOrderInfos
            // get the selection handler; rows inserted later in UpdateOldOrderInfo attach it
            // themselves.
            set
            {
                this.SetProperty<ObservableCollection<FutuCommandSumInfo>>(ref _SumCommandInfos, value, "SumCommandInfos");
                foreach (FutuCommandSumInfo info in _SumCommandInfos)
                {
                    info.AddEventHandler(new EventHandler<CheckedCommandEventArg>(ItemIsSelectedChanged));
                }
            }
        }

        private bool _isTradCancelCheck = false;
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set
            {
                this.SetProperty<bool>(ref _isTradCancelCheck, value, "IsTradCancelCheck");
            }
        }

        private bool _isTradExeCheck = true;
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set
            {
                this.SetProperty<bool>(ref _isTradExeCheck, value, "IsTradExeCheck");
            }
        }

        private bool _isTradDoneCheck = false;
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set
            {
                this.SetProperty<bool>(ref _isTradDoneCheck, value, "IsTradDoneCheck");
            }
        }
        /// <summary>
        /// 总买入委托额
        /// </summary>
        private double _totalBuyCommAmt;
        public double TotalBuyCommAmt
        {
            get { return _totalBuyCommAmt; }
            set
            {
                this.SetProperty<double>(ref _totalBuyCommAmt, value, "TotalBuyCommAmt");
            }
        }

        /// <summary>
        /// 总卖出委托额
        /// </summary>
        private double _totalSellCommAmt;
        public double TotalSellCommAmt
        {
            get { return _totalSellCommAmt; }
            set
            {
                this.SetProperty<double>(ref _totalSellCommAmt, value, "TotalSellCommAmt");
            }
        }

        /// <summary>
        /// 总净委托额
        /// </summary>
        private double _totalTraderNettingAmt;
        public double TotalTraderNettingCommAmt
        {
            get { return _totalTraderNettingAmt; }
            set
            {
                this.SetProperty<double>(ref _totalTraderNettingAmt, value, "TotalTraderNettingCommAmt");
            }
        }

        //是不是因为全选或者全部取消造成的原因，仅用作判断
        private bool isSelectCount = false;
        /// <summary>
        /// Changes the header state without touching the rows: the IsSelectAll setter checks
        /// isSelectCount and skips its row loop while it is true.
        /// </summary>
        private void setIsSelectAll(bool value)
        {
            isSelectCount = true;
            IsSelectAll = value;
            isSelectCount = false;
        }
        /// <summary>
        /// True while IsSelectAll is checking rows one by one, so ItemIsSelectedChanged does not
        /// recompute the header after every single row.
        /// </summary>
        private bool isSetAllSelect = false;
        /// <summary>
        /// Batch numbers that limit "select all"; an empty list means every row is in scope.
        /// </summary>
        private List<long> CommBathNO = new List<long>();
        /// <summary>
        /// 全选标识，仅用作全选逻辑循环调用，调用后须将此值置为False
        /// </summary>
        private bool isSelectAll = false;
        public bool IsSelectAll
        {
            get { return isSelectAll; }
            set
            {
                // Returning on an unchanged value avoids a second pass over the rows when the
                // binding writes back the same state.
                if (value == isSelectAll)
                { return; }
                this.SetProperty<bool>(ref this.isSelectAll, value, "IsSelectAll");

                // Only a user toggle reaches the row loop; internal header updates go through
                // setIsSelectAll, which sets isSelectCount.
                if (!isSelectCount)
                {
                    myDispatachInvoke(() =>
                    {
                        #region 过滤数据
                        List<FutuCommandSumInfo> filtercomminfos;

                        // Example: with CommBathNO holding {101, 103} and rows 101, 102 and 103,
                        // only rows 101 and 103 are checked or unchecked.
                        if (CommBathNO.Count == 0)
                        {
                            filtercomminfos = SumCommandInfos.ToList<FutuCommandSumInfo>();
                        }
                        else
                        {
                            filtercomminfos = SumCommandInfos.Where(p => CommBathNO.Contains(p.comm_batch_no)).ToList<FutuCommandSumInfo>();
                        }
                        #endregion
                        // itemselectederror is cleared first so that a rejection raised by one of
                        // these rows is seen on the next pass of the loop.
                        isSetAllSelect = true;
                        itemselectederror = false;
                        for (int i = 0; i < filtercomminfos.Count(); i++)
                        {
                            // A row that ItemIsSelectedChanged rejected as a mismatched contract
                            // or direction sets itemselectederror, and the bulk selection stops
                            // there.
                            if (itemselectederror)
                            {
                                return;
                            }
                            // Each row is set through the dispatcher, so its change handler runs
                            // on the UI thread.
                            this.Dispatcher.Invoke(new Action(() => { filtercomminfos[i].IsSelect = value; }));
                        }
                        isSetAllSelect = false;
                    });
                }
            }
        }
        
        /// <summary>
        /// 清除选中所有指令；在视图可见时设置
        /// </summary>
        public void ClearSelected(List<long> commbathNO)
        {
            if (SumCommandInfos != null && SumCommandInfos.Count() > 0)
            {
                // Rows are unchecked with SetIsSelect, then the new batch filter is stored, and
                // finally the header is recomputed through setIsSelectAll so no row changes again.
                myDispatachInvoke(() =>
                {
                    foreach (FutuCommandSumInfo info in SumCommandInfos)
                    {
                        if (info.IsSelect)
                        {
                            info.SetIsSelect(false);
                        }
                    }
                    CommBathNO = commbathNO;

                    if (SumCommandInfos.Where(o => o.IsSelect).Count() == SumCommandInfos.Count())
                    {
                        //为了设置第一个选中状态
                        setIsSelectAll(true);
                    }
                    else
                    {
                        setIsSelectAll(false);
                    }
                });
            }
        }

        /// <summary>
        /// 更新列表，保持选中状态；在视图可见时设置
        /// </summary>
        private void UpdateSelectedAllInfo()
        {
            // Builds the batch filter from the items the grid currently shows and hands it to
            // ClearSelected, which unchecks every row.
            if (gridView != null && gridView.Items != null)
            {
                List<long> selectedNos = new List<long>();
                if (gridView.Items != null)
                {
                    foreach (var o in gridView.Items)
                    {
                        // Only items of type StockCommandSumInfo add a batch number; any other
                        // item type is passed over.
                        StockCommandSumInfo info = o as StockCommandSumInfo;
                        if (info != null)
                        {
                            selectedNos.Add(info.Batch_no);
                        }
                    }
                }
                ClearSelected(selectedNos);
            }
        }
        /// <summary>
        /// 子项是否选择变化
        /// </summary>
        private bool itemselectederror = false;
        /// <summary>
        /// Runs after a row's check state changes, either from the user or from the select-all
        /// loop.
        /// </summary>
        protected void ItemIsSelectedChanged(object sender, CheckedCommandEventArg arg)
        {
            itemselectederror = false;
            //排除同一合约代码多条指令单执行的情况
            var select = (FutuCommandSumInfo)sender;
            // Only a newly checked row with at least one other checked row is tested against the
            // rule that all checked rows share a contract, a direction and an exchange.
            if (select.IsSelect)
            {
                if (SumCommandInfos.Where(p => p.IsSelect).ToList().Count > 1)
                {
                    //不是其他的选中
                    if (SumCommandInfos.Where(p => p.IsSelect && p.contrc_code == select.contrc_code && p.comm_dir == select.comm_dir && p.exch_no == select.exch_no).ToList().Count == 1)
                    {
                        // SetIsSelect is used here rather than IsSelect, and the handler returns
                        // before publishing, so subscribers never see the rejected row.
                        select.SetIsSelect(false);
                        select = SumCommandInfos.FirstOrDefault(p => p.IsSelect);
                        setIsSelectAll(false);
                        itemselectederror = true;
                        Alert("仅支持同合约代码同方向的多条指令同时执行！");
                        return;
                    }
                }
            }

            myDispatachInvoke(() =>
            {
                // Both events carry the same checked set, first as row objects and then as batch
                // numbers.
                var commandInfos = new SelectFutuCommandSumEventArg(SumCommandInfos.Where(o => o.IsSelect).ToList());
                FutuCommBatchNoListEventArg arg2 = new FutuCommBatchNoListEventArg();
                foreach (var sum in SumCommandInfos.Where(o => o.IsSelect).ToList())
                {
                    arg2.BatchNoList.Add(sum.comm_batch_no);
                }
                EventAggregator.GetEvent<PubSubEvent<SelectFutuCommandSumEventArg>>().Publish(commandInfos);
                EventAggregator.GetEvent<PubSubEvent<FutuCommBatchNoListEventArg>>().Publish(arg2);
            });
            // During a select-all pass the header is left alone; IsSelectAll already holds the
            // value being applied.
            if (!isSetAllSelect)
            {
                // With a batch filter in place the header is checked only when the checked count
                // equals the filter size. Example: a filter of 2 batches with 2 rows checked gives
                // true.
                if (CommBathNO.Count > 0)
                {
                    if (SumCommandInfos.Where(o => o.IsSelect).Count() == CommBathNO.Count())
                    {
                        setIsSelectAll(true);
                    }
                    else
                    {
                        setIsSelectAll(false);
                    }
                    return;
                }
                // Without a filter the header is checked only when every row is checked.
                if (SumCommandInfos.Where(o => o.IsSelect).Count() == SumCommandInfos.Count())
                {
                    //为了设置第一个选中状态
                    setIsSelectAll(true);
                }
                else
                {
                    setIsSelectAll(false);
                }
            }
        }

        ICommand dBCommandSumInfoCommand;
        public ICommand DBCommandSumInfoCommand
        {
            get
            {
                if (this.dBCommandSumInfoCommand == null)
                {
                    this.dBCommandSumInfoCommand = new DelegateCommand<FutuCommandSumInfo>(this.DoCommandSumDB);
                }
                return this.dBCommandSumInfoCommand;
            }
        }

        /// <summary>
        /// Makes obj the only published selection. Every other row is unchecked while
        /// ItemIsSelectedChanged is detached from IsSelected_ChangedHandler, so no per-row
        /// publishing or header update runs; obj's own check state is left as it is.
        /// </summary>
        private void DoCommandSumDB(FutuCommandSumInfo obj)
        {
            if (obj == null) return;
            foreach (FutuCommandSumInfo item in SumCommandInfos)
            {
                if (item != obj)
                {
                    item.IsSelected_ChangedHandler -= ItemIsSelectedChanged;
                    item.IsSelect = false;
                    item.IsSelected_ChangedHandler += ItemIsSelectedChanged;
                }
            }
            var commandInfos = new SelectFutuCommandSumEventArg(new List<FutuCommandSumInfo>() { obj });
            FutuCommBatchNoListEventArg arg2 = new FutuCommBatchNoListEventArg();
            arg2.BatchNoList.Add(obj.comm_batch_no);
            EventAggregator.GetEvent<PubSubEvent<SelectFutuCommandSumEventArg>>().Publish(commandInfos);
            EventAggregator.GetEvent<PubSubEvent<FutuCommBatchNoListEventArg>>().Publish(arg2);
        }

        Telerik.Windows.Controls.RadGridView gridView;
        /// <summary>
        /// Must be called before the timer ticks, the column dialog or the export, since all of
        /// them use gridView.
        /// </summary>
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            this.gridView = grid;
            // The layout key here must stay the same as the one in DoCustomColumn, so that both
            // read and write one saved column set.
            GridFieldManager.InitGridField("StockCommandOrderSumView", this.gridView);
        }

        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (this.customColumnsCommand == null)
                {
                    this.customColumnsCommand = new DelegateCommand(this.DoCustomColumn);
                }
                return this.customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            var viewModel = new GridParamDlgViewModel("StockCommandOrderSumView", this.gridView);
            base.ShowDialog<GridParamDlgView>(viewModel);
        }

        ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(this.ExportData);
                }
                return _exportDataCommand;
            }
        }

        /// <summary>
        /// Exports whatever gridView currently shows, using this view model as the helper's second
        /// argument.
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }

        private void DoSetParam(SetCommandExeParamChangedEventArg obj)
        {
            CanExeOneCommand = ConfigCenter.Instance.GetConfigBool(ConfigType.FutuCommandOrder, "can_exe_one_command", false);
        }

        bool canExeOneCommand = false;
        public bool CanExeOneCommand
        {
            get { return canExeOneCommand; }
            set
            {
                this.SetProperty<bool>(ref this.canExeOneCommand, value, "CanExeOneCommand");
            }
        }

        ICommand doExecuteOneCommand;
        public ICommand DoExecuteOneCommand
        {
            get
            {
                if (this.doExecuteOneCommand == null)
                {
                    this.doExecuteOneCommand = new DelegateCommand<FutuCommandSumInfo>(this.ExecuteOneCommand);
                }
                return this.doExecuteOneCommand;
            }
        }

        /// <summary>
        /// Publishes only the batch number of the clicked row, leaving the check boxes unchanged.
        /// </summary>
        public void ExecuteOneCommand(FutuCommandSumInfo obj)
        {
            EventAggregator.GetEvent<PubSubEvent<SelectFutuCommandSumExeArg>>().Publish(new SelectFutuCommandSumExeArg(obj.comm_batch_no));
        }

        private ICommand _RefurbishCommand;
        public ICommand RefurbishCommand
        {
            get
            {
                if (_RefurbishCommand == null)
                {
                    // The refresh command only sends queries; any new data comes back through the
                    // data center events subscribed in Init.
                    _RefurbishCommand = new DelegateCommand(QueryFutuCommandSumInfo);
                }
                return _RefurbishCommand;
            }
        }

        /// <summary>
        /// GetOrderInfos runs before the subscriptions, so the grid holds the snapshot before any
        /// incremental update arrives.
        /// </summary>
        public void Init()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoRecevied += new Action<List<FutuCommandSumInfoModel>>(Instance_OnFutuCommandSumInfoRecevied);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoUpdate += new Action<FutuCommandSumInfoModel>(Instance_OnFutuCommandSumInfoUpdate);
        }

        /// <summary>
        /// A single-row push goes through the same path as each item of a bulk push.
        /// </summary>
        private void Instance_OnFutuCommandSumInfoUpdate(FutuCommandSumInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
            });
        }

        private void Instance_OnFutuCommandSumInfoRecevied(List<FutuCommandSumInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var orderInfo in obj)
                {
                    UpdateOldOrderInfo(orderInfo);
                }
            });
        }
        /// <summary>
        /// Looks up the row by comm_batch_no, which is the key used throughout this file. A row
        /// that no longer passes the filter is removed, a row that still passes is updated, and a
        /// missing row that passes is inserted; a missing row that fails the filter is ignored.
        /// </summary>
        private void UpdateOldOrderInfo(FutuCommandSumInfoModel obj)
        {
            FutuCommandSumInfo commandInfo = SumCommandInfos.FirstOrDefault(p => p.comm_batch_no == obj.comm_batch_no);
            if (commandInfo != null)
            {
                #region 根据委托状态更新界面上委托单
                // A status change can push a row out of the filter, for example a cancel while the
                // cancel check box is off.
                if (!FilterOrderInfo(obj))
                {
                    // The removal is queued, and the Contains check covers the row having been
                    // removed already by the time the queued action runs.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (SumCommandInfos.Contains(commandInfo))
                        {
                            SumCommandInfos.Remove(commandInfo);
                            UpdateSelectedAllInfo();
                        }
                    }));

                    // Selections are published from a separate thread after a 10 ms pause, not
                    // inline.
                    PublishSelectedOnThread(10);
                }
                else
                {
                    // Updated rows stay in place and keep their check state; only the grid
                    // aggregates are recalculated.
                    commandInfo.Update(obj);
                    UpdateCalculateAggregates(gridView);

                    PublishSelectedOnThread(0);
                }
                #endregion
            }
            else
            {
                #region 如果界面没有，新插入一条委托单
                if (FilterOrderInfo(obj))
                {
                    commandInfo = new FutuCommandSumInfo(obj);
                    commandInfo.AddEventHandler(new EventHandler<CheckedCommandEventArg>(ItemIsSelectedChanged));
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Inserted at index 0 so the newest command stays on top, matching the
                        // descending comm_batch_no order set in GetOrderInfos.
                        SumCommandInfos.Insert(0, commandInfo);
                    }));


                    PublishSelectedOnThread(10);


                }
                #endregion
            }

            // Totals are recalculated after every update path, including one that changed nothing.
            GetTraderAmt();
        }

        /// <summary>
        /// Publishes the checked rows (SelectFutuCommandSumEventArg, then their batch numbers) from
        /// a background STA thread, after sleeping sleepMilliseconds first when it is above 0; the
        /// rows are read on the dispatcher.
        /// </summary>
        private void PublishSelectedOnThread(int sleepMilliseconds)
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {
                if (sleepMilliseconds > 0)
                    System.Threading.Thread.Sleep(sleepMilliseconds);
                List<FutuCommandSumInfo> selected = null;
                // The checked rows are read on the dispatcher because SumCommandInfos is the
                // grid's bound collection.
                this.Dispatcher.Invoke(new Action(() => selected = SumCommandInfos.Where(o => o.IsSelect).ToList()));
                var commandInfos = new SelectFutuCommandSumEventArg(selected);
                FutuCommBatchNoListEventArg arg2 = new FutuCommBatchNoListEventArg();
                foreach (var sum in selected)
                {
                    arg2.BatchNoList.Add(sum.comm_batch_no);
                }
                EventAggregator.GetEvent<PubSubEvent<SelectFutuCommandSumEventArg>>().Publish(commandInfos);
                EventAggregator.GetEvent<PubSubEvent<FutuCommBatchNoListEventArg>>().Publish(arg2);
            }
            ));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Rebuilds the whole list from the data center snapshot, so it is used both at start-up
        /// and after a status check box changes.
        /// </summary>
        private void GetOrderInfos()
        {
            myDispatachInvoke(() =>
            {
                List<FutuCommandSumInfo> tempLst = new List<FutuCommandSumInfo>();
                List<FutuCommandSumInfoModel> orderInfoLst = null;

                orderInfoLst = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandSumInfo();


                // A null snapshot leaves an empty list, which still replaces the current one.
                if (orderInfoLst != null)
                {
                    foreach (var orderInfo in orderInfoLst)
                    {
                        if (FilterOrderInfo(orderInfo))
                        {
                            FutuCommandSumInfo sumInfo = new FutuCommandSumInfo(orderInfo);
                            tempLst.Add(sumInfo);
                        }
                    }
                }
                // Example: batches 101, 105 and 103 appear as 105, 103, 101. The assignment goes
                // through the SumCommandInfos setter, which attaches ItemIsSelectedChanged to each
                // new row.
                SumCommandInfos = new ObservableCollection<FutuCommandSumInfo>(tempLst.OrderByDescending(p => p.comm_batch_no));
                // Publishes the checked rows of the new list so subscribers drop selections that
                // belonged to the replaced rows.
                myDispatachInvoke(() =>
                {
                    #region 发布事件
                    var commandInfos = new SelectFutuCommandSumEventArg(SumCommandInfos.Where(o => o.IsSelect).ToList());
                    FutuCommBatchNoListEventArg arg2 = new FutuCommBatchNoListEventArg();
                    foreach (var sum in SumCommandInfos.Where(o => o.IsSelect).ToList())
                    {
                        arg2.BatchNoList.Add(sum.comm_batch_no);
                    }
                    EventAggregator.GetEvent<PubSubEvent<SelectFutuCommandSumEventArg>>().Publish(commandInfos);
                    EventAggregator.GetEvent<PubSubEvent<FutuCommBatchNoListEventArg>>().Publish(arg2);
                    #endregion
                });
                GetTraderAmt();
            });
        }

        #region 方法
        /// <summary>
        /// Stops the timer and removes every subscription made in the constructor and Init.
        /// Removing a new delegate works because delegates compare equal by target and method.
        /// </summary>
        public override void UnInit()
        {
            if (pTimer != null)
                pTimer.Close();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoRecevied -= new Action<List<FutuCommandSumInfoModel>>(Instance_OnFutuCommandSumInfoRecevied);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoUpdate -= new Action<FutuCommandSumInfoModel>(Instance_OnFutuCommandSumInfoUpdate);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SetCommandExeParamChangedEventArg>>().Unsubscribe(DoSetParam);

            base.UnInit();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void QueryFutuCommandSumInfo()
        {
            // Asks the data center for both the summaries and the individual commands; the answers
            // come back through OnFutuCommandSumInfoRecevied.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuCommandSumInfo();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuCommandInfo();
        }
        #endregion

        private ICommand _orderSelectCmd;

        public ICommand OrderSelectCmd
        {
            get
            {
                if (_orderSelectCmd == null)
                {
                    _orderSelectCmd = new DelegateCommand(this.DoCheckStatusCommand);
                }
                return _orderSelectCmd;
            }
        }

        /// <summary>
        /// Runs when a status check box changes, so the list is rebuilt under the new filter.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetOrderInfos();
        }


        /// <summary>
        /// Returns true when a summary should appear in the grid; the tests run in order and the
        /// first failing one hides the row.
        /// </summary>
        private bool FilterOrderInfo(FutuCommandSumInfoModel orderInfo)
        {
            // Only summaries whose comm_oper_way equals "25" are shown at all.
            if (orderInfo.comm_oper_way != "25")
            {
                return false;
            }

            if (!IsTradCancelCheck)
            {
                // Example with the cancel box off and status "5": comm_qty 100, order_qty 60 and
                // comm_cancel_qty 40 give 100 == 100, so the row is hidden; a comm_cancel_qty of
                // 30 gives 90 and the row stays.
                if (orderInfo.comm_sum_status == "6" || ((orderInfo.comm_sum_status == "5") && (orderInfo.comm_qty == (orderInfo.order_qty + orderInfo.comm_cancel_qty))))
                {
                    return false;
                }
            }
            if (!IsTradExeCheck)
            {
                if (orderInfo.comm_sum_status == "3" && orderInfo.strike_status == "1")//状态为待执行回执
                {
                    return false;
                }
            }
            if (!IsTradDoneCheck)
            {
                if (orderInfo.strike_status == "3")
                {
                    return false;
                }
            }
            // Summaries with comm_sum_approve_status "1" are hidden whatever the check boxes say.
            if (orderInfo.comm_sum_approve_status == "1")
            {
                return false;
            }
            // Only summaries whose executor is the logged-in operator are shown.
            if (orderInfo.comm_executor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                return false;
            }
            // Zero or negative quantities are dropped.
            if (orderInfo.comm_qty <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 处理委托额统计
        /// </summary>
        private void GetTraderAmt()
        {
            // Sums strike_amt per direction: contrc_dir 1 counts as buy, 2 as sell, and any other
            // value is left out.
            double buycommAmt = 0, sellcommAmt = 0;
            foreach (var dirGroup in SumCommandInfos.Where(o => o.contrc_dir == 1 || o.contrc_dir == 2).GroupBy(p => new
            {
                CommDir = p.contrc_dir
            }))
            {
                if (dirGroup.Count() > 0)
                {
                    // Example: buy rows with 100 and 50 and one sell row with 30 give buy 150,
                    // sell 30 and a net of 120.
                    switch (dirGroup.FirstOrDefault().contrc_dir)
                    {
                        case 1:
                            buycommAmt += dirGroup.Sum(o => o.strike_amt);
                            break;
                        case 2:
                            sellcommAmt += dirGroup.Sum(o => o.strike_amt);
                            break;
                    }
                }
            }
            // The sums are computed on the calling thread, but the bound totals are set through
            // the UI dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TotalBuyCommAmt = buycommAmt;
                TotalSellCommAmt = sellcommAmt;
                // The net is read back from the two properties just set, so it always equals buy
                // minus sell for this pass.
                TotalTraderNettingCommAmt = TotalBuyCommAmt - TotalSellCommAmt;
            }));
        }
    }
}
