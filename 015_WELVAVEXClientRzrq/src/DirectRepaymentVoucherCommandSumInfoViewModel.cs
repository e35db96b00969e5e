/*
 * Lists the current operator's direct-repayment-voucher commands and lets the user filter, select
 * and cancel them. Three check flags, loaded from and saved to the server configuration, control
 * which finished commands the filter hides. Init loads the cached commands and subscribes to the
 * data center's command-summary events. Each event is passed through the same filter to update,
 * insert or remove a row. Selection changes are published on the event aggregator for other views.
 * The cancel commands expand the selected summaries into individual command records and open a
 * confirmation dialog. UnInit detaches every subscription.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.Rzrq
{
    ///客户端直接还款凭证委托主界面
    public class DirectRepaymentVoucherCommandSumInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Bound to the grid; GetOrderInfos replaces the whole collection, sorted by batch number,
        /// on each reload.
        /// </summary>
        private ObservableCollection<StockCommandSumInfo> orderInfos = new ObservableCollection<StockCommandSumInfo>();
        public ObservableCollection<StockCommandSumInfo> OrderInfos
        {
            get { return orderInfos; }
            set { SetProperty(ref orderInfos, value); }
        }

        /// <summary>
        /// Read by PubSelectedInfo and by both cancel commands; this class itself never adds to it.
        /// </summary>
        private ObservableCollection<StockCommandSumInfo> _SelectedOrderInfos = new ObservableCollection<StockCommandSumInfo>();
        public ObservableCollection<StockCommandSumInfo> SelectedOrderInfos
        {
            get { return _SelectedOrderInfos; }
            set { SetProperty(ref _SelectedOrderInfos, value); }
        }

        private StockCommandSumInfo selectedOrderInfo;
        public StockCommandSumInfo SelectedOrderInfo
        {
            get { return selectedOrderInfo; }
            set
            {
                // Skips the assignment when the same row is selected again.
                if (value != selectedOrderInfo)
                {
                    SetProperty(ref selectedOrderInfo, value);
                }
            }
        }

        /// <summary>
        /// The three flags below are read by FilterOrderInfo. Changing one does not refilter the
        /// list until OrderSelectCmd reloads it, and it is not saved until SaveSetConfig runs.
        /// </summary>
        private bool _isTradCancelCheck = false;
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set { SetProperty(ref _isTradCancelCheck, value); }
        }

        private bool _isTradExeCheck = false;
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set { SetProperty(ref _isTradExeCheck, value); }
        }

        private bool _isTradDoneCheck = false;
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty(ref _isTradDoneCheck, value); }
        }

        //皮肤配置中心
        private SetupTemplateModel st = new SetupTemplateModel();
        //定义当前界面的配置类型(注意不要重复配置类型!!!!)
        private ConfigType configtype = ConfigType.信用交易_客户端直接还款凭证委托主界面CheckBox;

        RadGridView gridView;
        /// <summary>
        /// 界面参数设定
        /// </summary>
        public DirectRepaymentVoucherCommandSumInfoViewModel()
        {
            //取得配置中心
            st = SetupTemplateHelper.LoadFromServer(configtype);
            //初始化配置（即还原上次保存的Check状态）
            IntSetConfig();

            // On a stop-work event the current check states are saved, so they are kept even if no
            // check change triggered a save.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// Must be called after construction. It loads the list before subscribing, so updates that
        /// arrive during the load are not lost; they are merged by Row_Id afterwards.
        /// </summary>
        public void Init()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate += Instance_OnCommandSumInfoUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied += Instance_OnCommandSumInfosUpdated;
        }
        /// <summary>
        /// 窗口销毁相关的事情
        /// </summary>
        public override void UnInit()
        {
            // Mirrors Init and the constructor: both data-center events and the aggregator
            // subscription are released.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate -= Instance_OnCommandSumInfoUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied -= Instance_OnCommandSumInfosUpdated;
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }
        /// <summary>
        /// 加载时装载皮肤配置数据
        /// </summary>
        private void IntSetConfig()
        {
            // When the server returns no configuration, all three flags stay false, so cancelled,
            // executed and fully traded commands are hidden.
            if (st != null)
            {
                //加载状态
                IsTradCancelCheck = st.IsCancel;
                IsTradExeCheck = st.IsExecuteButNotTraded;
                IsTradDoneCheck = st.IsAllTraded;
            }
        }
        /// <summary>
        /// 每次CHECK状态改变时保存
        /// </summary>
        public void SaveSetConfig()
        {
            //保存状态
            st.IsCancel = IsTradCancelCheck;
            // Writes into the same st object that was loaded in the constructor and saves it under
            // the same configtype, so the next construction restores these states.
            st.IsExecuteButNotTraded = IsTradExeCheck;
            st.IsAllTraded = IsTradDoneCheck;
            //传递Model与type一起到SetupTemplateManager
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        private void Instance_OnCommandSumInfoUpdated(StockCommandSumInfoModel obj)
        {
            // Both handlers wrap their work in myDispatachInvoke, so the collection is changed
            // from that helper's context and not directly on the event thread.
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
            });
        }

        private void Instance_OnCommandSumInfosUpdated(List<StockCommandSumInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateOldOrderInfo(item);
                }
            });
        }

        private void UpdateOldOrderInfo(StockCommandSumInfoModel obj)
        {
            // Rows are matched only by Row_Id.
            var commandInfo = OrderInfos.FirstOrDefault(p => p.Row_Id == obj.Row_id);
            if (commandInfo != null)
            {
                if (!FilterOrderInfo(obj))
                {
                    // Removal is queued with BeginInvoke, so the row can stay visible for a moment
                    // after it stops passing the filter.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OrderInfos.Remove(commandInfo);
                    }));
                }
                else
                {
                    commandInfo.Update(obj);
                    //防止提交指令数量重复
                    NeedUpdate = true;
                }
            }
            else
            {
                if (FilterOrderInfo(obj))
                {
                    commandInfo = new StockCommandSumInfo(obj);
                    // Insertion uses Invoke, so it finishes before the method returns. Inserting
                    // at index 0 puts new arrivals at the top.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        OrderInfos.Insert(0, commandInfo);
                    }));
                }
            }
        }

        /// <summary>
        /// A full reload: it reads the cached command summaries, filters them and replaces
        /// OrderInfos with the result ordered by Batch_no, highest first.
        /// </summary>
        private void GetOrderInfos()
        {
            myDispatachInvoke(() =>
            {
                List<StockCommandSumInfo> infos = new List<StockCommandSumInfo>();

                List<StockCommandSumInfoModel> commandInfos = null;

                //加载委托
                commandInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockCommandSumInfo();
                // A null result from the data center leaves the list empty instead of failing.
                if (commandInfos != null)
                {
                    foreach (var item in commandInfos)
                    {
                        if (FilterOrderInfo(item))
                        {
                            StockCommandSumInfo i = new StockCommandSumInfo(item);
                            infos.Add(i);
                        }
                    }
                }

                OrderInfos = new ObservableCollection<StockCommandSumInfo>(infos.OrderByDescending(p => p.Batch_no));
            }
            );
        }

        /// <summary>
        /// The checks run in order, and the first failing check hides the row. The row is hidden
        /// when its operation way is set and is not "78", when its operator differs from the
        /// logged-in account, when one of the unchecked status rules matches, or when its command
        /// quantity is zero or less.
        /// </summary>
        private bool FilterOrderInfo(StockCommandSumInfoModel orderInfo)
        {
            //筛选条件:指令来源只能是 直接还款凭证
            if (!string.IsNullOrWhiteSpace(orderInfo.Command_oper_way) && orderInfo.Command_oper_way != "78")
            {
                return false;
            }

            //筛选条件:指令操作员等同于
            if (orderInfo.Command_operator.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                return false;
            }

            //筛选条件:未选中则隐藏已撤销
            if (!IsTradCancelCheck)
            {
                // For example, with Command_qty 1000, Cancel_qty 300 and Execution_qty 700, status
                // "5" is hidden because 300+700 = 1000. If Execution_qty were 600, the sum would
                // be 900 and the row would stay visible.
                if (orderInfo.Command_sum_status == "6" || (orderInfo.Command_sum_status == "5" && (orderInfo.Cancel_qty + orderInfo.Execution_qty) == orderInfo.Command_qty))
                {
                    return false;
                }
            }

            //筛选条件:未选中则隐藏已执行
            if (!IsTradExeCheck && (orderInfo.Command_sum_status == "3") && (orderInfo.Execution_status != "3"))
            {
                // This rule hides status "3" only while Execution_status is not "3". Rows with
                // Execution_status "3" are handled by the next rule instead.
                return false;
            }

            //筛选条件:未选中则隐藏已成交
            if (!IsTradDoneCheck && (orderInfo.Execution_status == "3"))
            {
                return false;
            }

            //筛选条件:指令数量为0时隐藏
            if (orderInfo.Command_qty <= 0)
            {
                // This check comes last, so a row with zero quantity is hidden even when every
                // check box is ticked.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 传递委托列表
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(RadGridView grid)
        {
            // The layout key is the class name; DoCustomColumn uses the same key, so the dialog
            // edits this grid's layout.
            gridView = grid;
            GridFieldManager.InitGridField(this.GetType().Name, gridView);
        }

        ICommand customColumnsCommand;
        /// <summary>
        /// 自定义列事件
        /// </summary>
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
            var vm = new GridParamDlgViewModel(this.GetType().Name, gridView);
            this.ShowDialog<GridParamDlgView>(vm);
        }
        ICommand _exportDataCommand;
        /// <summary>
        /// 导出表格事件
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
        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }

        ICommand selectionChangedCommand;
        /// <summary>
        /// 选择通知
        /// </summary>
        public ICommand SelectionChangedCommand
        {
            get
            {
                if (this.selectionChangedCommand == null)
                {
                    // This uses Telerik's DelegateCommand, which passes an object parameter,
                    // unlike the Prism commands used elsewhere in this class.
                    this.selectionChangedCommand = new Telerik.Windows.Controls.DelegateCommand(this.SelectionChanged);
                }
                return this.selectionChangedCommand;
            }
        }
        private void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }
        /// <summary>
        /// OperatorID is set to 1 in both branches. When nothing is selected, CommInfos is null, so
        /// subscribers have to treat null as an empty selection.
        /// </summary>
        private void PubSelectedInfo()
        {
            var temp = new CurrentDirectRepaymentVoucherCommandSumEventArgs();
            if (SelectedOrderInfos == null || SelectedOrderInfos.Count == 0)
            {
                temp.OperatorID = 1;
                temp.CommInfos = null;
            }
            else
            {
                temp.OperatorID = 1;
                foreach (var o in SelectedOrderInfos)
                {
                    // Each selected row is published as its batch number and executor, the same
                    // pair the cancel commands use to look up individual commands.
                    temp.CommInfos.Add(new CommInfo { Comm_Batch_No = o.Batch_no, Command_executor = o.Command_executor });
                }
            }

            EventAggregator.GetEvent<PubSubEvent<CurrentDirectRepaymentVoucherCommandSumEventArgs>>().Publish(temp);
        }

        ICommand cancelFinaOrderCommand;
        /// <summary>
        /// 撤单（融资）
        /// </summary>
        public ICommand CancelFinaOrderCommand
        {
            get
            {
                if (this.cancelFinaOrderCommand == null)
                {
                    this.cancelFinaOrderCommand = new DelegateCommand(this.DoCancelFinaOrder);
                }
                return this.cancelFinaOrderCommand;
            }
        }
        private void DoCancelFinaOrder()
        {
            // Only selected rows with Command_dir 14 count here. A selection without such rows
            // gets the alert, even if other rows are selected.
            if (SelectedOrderInfos == null || SelectedOrderInfos.Where(o => o.Command_dir == 14).Count<StockCommandSumInfo>() == 0)
            {
                Alert("请选择需要撤销的还款指令!");
                return;
            }
            List<MultiRzrqCommandModel> cancelCommandList = new List<MultiRzrqCommandModel>();
            foreach (var item in SelectedOrderInfos.Where(o => o.Command_dir == 14).ToList())
            {
                // Each summary is expanded into its individual commands by batch number and
                // executor. A command is kept when Command_status is "1" or "2", or when it is "3"
                // and Execution_status is not "3".
                foreach (var model in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo((int)item.Batch_no, item.Command_executor).Where(p => p.Command_status == "1" || p.Command_status == "2" || (p.Command_status == "3" && p.Execution_status != "3")))
                {
                    MultiRzrqCommandModel cancelCommandModel = new MultiRzrqCommandModel();
                    cancelCommandModel.Command_Id = model.Command_id;
                    cancelCommandModel.Exchange_no = model.Exchange_no;
                    cancelCommandModel.Product_Name = model.Product_Name;
                    cancelCommandModel.StockCode = model.StockCode;
                    cancelCommandModel.StockName = model.StockName;
                    cancelCommandModel.Command_dir = model.Command_dir;
                    cancelCommandModel.Command_qty = model.Command_qty;
                    cancelCommandModel.Limit_price = 1;
                    cancelCommandModel.Exch_group_name = model.Exch_group_name;
                    cancelCommandModel.Asset_Acco_name = model.Asset_account_name;
                    cancelCommandList.Add(cancelCommandModel);
                }
            }
            // The list is empty when every matched command failed the status test, or when the
            // lookups returned nothing.
            if (cancelCommandList.Count <= 0)
            {
                Alert("所选记录不满足撤销条件");
                return;
            }
            // The dialog receives the prepared list; this method does not cancel anything itself.
            var viewModel = new DirectRepaymentVoucherCommandCancelViewModel();
            viewModel.ShowOrderInfoRsps(cancelCommandList);
            this.ShowDialog<DirectRepaymentVoucherCommandCancelView>(viewModel);
        }

        ICommand cancelLoanOrderCommand;
        /// <summary>
        /// 撤单(融券)
        /// </summary>
        public ICommand CancelLoanOrderCommand
        {
            get
            {
                if (this.cancelLoanOrderCommand == null)
                {
                    this.cancelLoanOrderCommand = new DelegateCommand(this.DoCancelLoanOrder);
                }
                return this.cancelLoanOrderCommand;
            }
        }

        private void DoCancelLoanOrder()
        {
            // The same flow as DoCancelFinaOrder, but restricted to rows with Command_dir 15.
            if (SelectedOrderInfos == null || SelectedOrderInfos.Where(o => o.Command_dir == 15).Count<StockCommandSumInfo>() == 0)
            {
                Alert("请选择需要撤销的还款指令!");
                return;
            }
            List<MultiRzrqCommandModel> cancelCommandList = new List<MultiRzrqCommandModel>();
            foreach (var item in SelectedOrderInfos.Where(o => o.Command_dir == 15).ToList())
            {
                // The same status test as the Command_dir 14 path, so both cancel commands treat
                // the same commands as cancellable.
                foreach (var model in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo((int)item.Batch_no, item.Command_executor).Where(p => p.Command_status == "1" || p.Command_status == "2" || (p.Command_status == "3" && p.Execution_status != "3")))
                {
                    MultiRzrqCommandModel cancelCommandModel = new MultiRzrqCommandModel();
                    cancelCommandModel.Command_Id = model.Command_id;
                    cancelCommandModel.Exchange_no = model.Exchange_no;
                    cancelCommandModel.Product_Name = model.Product_Name;
                    cancelCommandModel.StockCode = model.StockCode;
                    cancelCommandModel.StockName = model.StockName;
                    cancelCommandModel.Command_dir = model.Command_dir;
                    cancelCommandModel.Command_qty = model.Command_qty;
                    cancelCommandModel.Limit_price = 1;
                    cancelCommandModel.Exch_group_name = model.Exch_group_name;
                    cancelCommandModel.Asset_Acco_name = model.Asset_account_name;
                    cancelCommandList.Add(cancelCommandModel);
                }
            }
            if (cancelCommandList.Count <= 0)
            {
                Alert("所选记录不满足撤销条件");
                return;
            }
            var viewModel = new DirectRepaymentVoucherCommandCancelViewModel();
            viewModel.ShowOrderInfoRsps(cancelCommandList);
            this.ShowDialog<DirectRepaymentVoucherCommandCancelView>(viewModel);
        }

        ICommand refurbishCommand;
        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefurbishCommand
        {
            get
            {
                if (this.refurbishCommand == null)
                {
                    this.refurbishCommand = new DelegateCommand(this.DoRefurbish);
                }
                return this.refurbishCommand;
            }
        }
        public void DoRefurbish()
        {
            // Requests both summary and individual command data from the server; the summary
            // results come back through the events handled by this class.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
            //refresh commands
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }
        ICommand _orderSelectCmd;
        /// <summary>
        /// 委托查询
        /// </summary>
        public ICommand OrderSelectCmd
        {
            get
            {
                if (this._orderSelectCmd == null)
                {
                    this._orderSelectCmd = new DelegateCommand(this.DoCheckStatusCommand);
                }
                return this._orderSelectCmd;
            }
        }
        private void DoCheckStatusCommand()
        {
            // Reapplies the current check flags to the cached data without querying the server.
            GetOrderInfos();
        }
    }
}
