/*
 * Shows the commands whose batch number and executor match the CommInfos selected in a summary
 * view, which arrive through a Prism event. The constructor subscribes to that event and to two
 * data center command events and starts a repeating 3 second timer, and UnInit closes the timer
 * and removes the subscriptions. A selection replaces CommInfos and rebuilds OrderInfos from the
 * data center's commands with oper way "77". Live command events update, remove or prepend rows
 * through FilterOrderInfo and raise NeedUpdate, which the timer turns into at most one aggregate
 * recalculation per tick. Commands let the user edit columns, export, refresh and open a cancel
 * dialog for selected commands.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 多融资融券指令汇总界面逻辑
    /// </summary>
    public class MultiRzrqCommandDetailViewModel : LDWindowViewModel
    {
        #region 属性

        /// <summary>
        /// 选中指令
        /// </summary>
        public StockCommandInfo OrderInfo
        {
            get { return orderInfo; }
            set
            {
                SetProperty(ref orderInfo, value);
            }
        }
        private StockCommandInfo orderInfo;

        /// <summary>
        /// 指令
        /// </summary>
        public ObservableCollection<StockCommandInfo> OrderInfos
        {
            get { return orderInfos; }
            set { SetProperty(ref orderInfos, value); }
        }
        private ObservableCollection<StockCommandInfo> orderInfos = new ObservableCollection<StockCommandInfo>();

        /// <summary>
        /// 选中的委托
        /// </summary>
        public ObservableCollection<StockCommandInfo> SelectedOrderInfos
        {
            get { return selectedorderInfos; }
        }
        /// <summary>
        /// Has no setter, so the same collection instance stays bound; DoCancelSelectCommand reads
        /// it.
        /// </summary>
        private ObservableCollection<StockCommandInfo> selectedorderInfos = new ObservableCollection<StockCommandInfo>();

        Timer pTimer;
        /// <summary>
        /// Set to 1 while a tick runs, so a tick that finds it already set skips its body; being
        /// static, it is shared by every instance of this class.
        /// </summary>
        static int inTimer = 0;    //线程互斥控制变量

        /// <summary>
        /// Null until the first selection event, and while it is null FilterOrderInfo rejects
        /// everything, so the list stays empty.
        /// </summary>
        private List<CommInfo> CommInfos;
        #endregion 属性

        public MultiRzrqCommandDetailViewModel()
            : base()
        {
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<CurrentRzrqCommandSumEventArgs>>().Subscribe(DoUpdateBySelected);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += Instance_OnCommandInfosRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += Instance_OnCommandInfosUpdated;
            // 3000 ms interval with AutoReset, so the check repeats until UnInit closes the timer.
            pTimer = new Timer(3000);
            pTimer.Elapsed += pTimer_Elapsed;
            pTimer.AutoReset = true;
            pTimer.Enabled = true;
        }

        public override void UnInit()
        {
            if (pTimer != null)
            {
                // The timer is closed first so no tick fires while the subscriptions are being
                // removed.
                pTimer.Close();
            }
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<CurrentRzrqCommandSumEventArgs>>().Unsubscribe(DoUpdateBySelected);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= Instance_OnCommandInfosRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= Instance_OnCommandInfosUpdated;
            base.UnInit();
        }

        /// <summary>
        /// 定时器触发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void pTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Exchange returns the old value; 0 means this tick claimed the flag and may proceed.
            if (System.Threading.Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                if (gridView != null && NeedUpdate)
                {
                    // The grid is a UI control, so the recalculation and the reset of NeedUpdate
                    // run on the dispatcher; because BeginInvoke only queues them, the flag is
                    // released before they run.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        gridView.CalculateAggregates();
                        NeedUpdate = false;
                    }));
                }
                System.Threading.Interlocked.Exchange(ref inTimer, 0);
            }
        }

        /// <summary>
        /// 处理选择指令变动
        /// </summary>
        private void DoUpdateBySelected(CurrentRzrqCommandSumEventArgs obj)
        {
            Logger.Debug("收到指令汇总选中消息");
            // CommInfos is replaced before the rebuild because both GetCommandInfos and
            // FilterOrderInfo read it.
            CommInfos = obj.CommInfos;
            GetCommandInfos();
        }

        void Instance_OnCommandInfosRecevied(List<StockCommandInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateOldOrderInfo(item);
                }
            });
        }

        void Instance_OnCommandInfosUpdated(StockCommandInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
            });
        }

        /// <summary>
        /// NeedUpdate is set on every call, even when nothing changes. A listed row (matched by
        /// Command_id) is removed if the filter now rejects it and is otherwise updated in place;
        /// an unlisted command is prepended only if accepted.
        /// </summary>
        private void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
            NeedUpdate = true;
            StockCommandInfo oldorderInfo = OrderInfos.FirstOrDefault(p => p.Command_id == obj.Command_id);
            if (oldorderInfo != null)
            {
                if (!FilterOrderInfo(obj)) //删除
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        OrderInfos.Remove(oldorderInfo);
                    });
                    return;
                }
                oldorderInfo.Update(obj);
            }
            else
            {
                if (FilterOrderInfo(obj))
                {
                    oldorderInfo = new StockCommandInfo(obj);
                    this.Dispatcher.Invoke(() =>
                    {
                        OrderInfos.Insert(0, oldorderInfo);
                    });
                }
            }
        }

        private void GetCommandInfos()
        {
            // Clearing first means a null selection leaves an empty list, and the rebuild no
            // longer passes FilterOrderInfo's check for rows that are already listed, so only the
            // batch match decides.
            OrderInfos.Clear();
            if (CommInfos == null)
                return;

            List<StockCommandInfo> _orderInfos = new List<StockCommandInfo>();
            // Only commands whose oper way is "77" are considered for the list.
            var commandInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo().Where(p => p.Command_oper_way == "77").ToList();
            if (commandInfos != null)
            {
                foreach (StockCommandInfoModel commandinfo in commandInfos)
                {
                    if (FilterOrderInfo(commandinfo))
                    {
                        var order = new StockCommandInfo(commandinfo);
                        _orderInfos.Add(order);
                    }
                }
            }

            this.Dispatcher.Invoke(() =>
            {
                // Sorted by descending Command_id, and live inserts also go to the top.
                OrderInfos = new ObservableCollection<StockCommandInfo>(_orderInfos.OrderByDescending(p => p.Command_id));
            });
        }

        /// <summary>
        /// A command passes if a listed row has the same Command_id and that row's executor is 0 or
        /// equal to the command's. Otherwise it must match a CommInfos entry by batch number and
        /// executor and have oper way "77". Example: with an entry {Comm_Batch_No 5, executor 7}, a
        /// "77" command with batch 5 and executor 7 passes, but one with executor 8 fails.
        /// </summary>
        private bool FilterOrderInfo(StockCommandInfoModel commandInfo)
        {
            if (CommInfos == null)
                return false;
            //新接口有增量后，暂时不根据批量汇总过滤（即：选中其他框架拆开的指令时，此界面也会有更新），新接口已经保证了跨界面同步的问题
            if (OrderInfos.FirstOrDefault(p => p.Command_id == commandInfo.Command_id && (p.Command_executor == 0 || p.Command_executor == commandInfo.Command_executor)) != null)//机构下相同指令 更新
                return true;
            if (CommInfos.FirstOrDefault(p => p.Comm_Batch_No == commandInfo.Batch_no && p.Command_executor == commandInfo.Command_executor) == null || commandInfo.Command_oper_way != "77")
            {
                return false;
            }
            return true;
        }

        RadGridView gridView;
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            // Loads the saved column layout under the key "MultiRzrqCommandDetailInfoView", the
            // same key DoCustomColumn passes to the column dialog.
            GridFieldManager.InitGridField("MultiRzrqCommandDetailInfoView", this.gridView);
        }



        /// <summary>
        /// 自定义列
        /// </summary>
        ICommand customColumnsCommand;
        /// <summary>
        /// Commands are created lazily on first access and then reused.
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
            GridParamDlgViewModel model = new GridParamDlgViewModel("MultiRzrqCommandDetailInfoView", this.gridView);
            ShowDialog<GridParamDlgView>(model);
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        ICommand _exportDataCommand;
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
        /// 导出数据
        /// </summary>
        private void ExportData()
        {
            var helper = new WELVAVEX.ClientPlugin.GridViewExportHelper();
            helper.Export(gridView, this);
        }

        ICommand dBOrderInfoCommand;
        /// <summary>
        /// Runs the same handler as CancelCommand.
        /// </summary>
        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (dBOrderInfoCommand == null)
                {
                    dBOrderInfoCommand = new DelegateCommand(DoCancelSelectCommand);
                }
                return dBOrderInfoCommand;
            }
        }

        /// <summary>
        /// 撤销
        /// </summary>
        ICommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand(DoCancelSelectCommand);
                }
                return cancelCommand;
            }
        }

        /// <summary>
        ///撤销选择的指令
        /// </summary>
        private void DoCancelSelectCommand()
        {
            if (SelectedOrderInfos.Count() == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }

            List<MultiRzrqCommandModel> models = new List<MultiRzrqCommandModel>();
            // Because && binds tighter than ||, statuses "1" and "2" always qualify, and status
            // "3" qualifies only when Execution_status is not "3".
            foreach (var infos in SelectedOrderInfos.Where(p => p.Command_status == "1" || p.Command_status == "2" || p.Command_status == "3" && p.Execution_status != "3"))
            {
                // Only the fields the cancel dialog shows are copied into its model.
                models.Add(new MultiRzrqCommandModel() { Command_Id = infos.Command_id, Exchange_no = infos.Exchange_no, Product_Name = infos.Product_Name, StockCode = infos.StockCode, StockName = infos.StockName, Command_dir = infos.Command_dir, Command_qty = infos.Command_qty, Limit_price = infos.Limit_price, Exch_group_name = infos.Exch_group_name, Asset_Acco_name = infos.AssetAccoName });
            }

            // Selected rows exist, but none of them met the status rule above.
            if (models.Count() == 0)
            {
                Alert("可撤销指令数为0!");
                return;
            }
            MultiRzrqCommandCancelViewModel model = new MultiRzrqCommandCancelViewModel();
            model.ShowOrderInfoRsps(models);
            ShowDialog<DirectRepaymentVoucherCommandCancelView>(model);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        ICommand refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new DelegateCommand(DoRefresh);
                }
                return refreshCommand;
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void DoRefresh()
        {
            // Only requests a query; rows change later through the command received and updated
            // events.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }
    }
}
