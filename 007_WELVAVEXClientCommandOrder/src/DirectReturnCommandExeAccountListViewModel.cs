/*
 * Keeps the grid of external command accounts for the selected direct-return command, with a full
 * list and a filtered, sorted visible list. A command switch, published as a
 * DirectReturnCommandExeViewModel, rebuilds both lists. Per-account events add, update or remove
 * single visible rows, and position events refresh the Positioninfo of matching rows.
 * IsTradCancelCheck decides whether rows with status "5" or "6" are shown, and DealRatioSort
 * orders rows by DealRatio. Both display flags are loaded from the server in the constructor and
 * written back on StopWorkEventArg or UnInit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using System.Windows;
using System.ComponentModel.Composition;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.MessageManager;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using TradeBase.BaseInfo;
using WELVAVEX.Client.Commom.LogHelper;
using System.Windows.Threading;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.CommandOrder
{
    public class DirectReturnCommandExeAccountListViewModel : LDViewModelBase
    {
        private DirectReturnCommandExeViewModel ExeViewModel;
        private RadGridView gridView;
        private ICommand customColumnsCommand;

        #region PageControl
        /// <summary>
        /// Starts at 0 and is set only by ExportData here, which leaves it at the configured page
        /// size afterwards.
        /// </summary>
        private int _pageSize = 0;
        public int PageSize
        {
            get { return this._pageSize; }
            set { if (this._pageSize != value) { this.SetProperty(ref _pageSize, value, "PageSize"); } }
        }
        #endregion

        #region Export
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
            // The page size is 0 while the export runs. It is then set to the configured
            // NormalPageSiz value, which falls back to 30, and not to whatever value it had
            // before.
            this.PageSize = 0;
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(this.gridView, this);
            this.PageSize = ConfigCenter.Instance.GetConfigInt(ConfigType.NewSend, "NormalPageSiz", 30);
        }
        #endregion

        #region 全选
        private bool isAllSelected;
        /// <summary>
        /// 全选
        /// </summary>
        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                if (isAllSelected != value)
                {
                    SetProperty(ref isAllSelected, value, "IsAllSelected");
                }
            }
        }

        /// <summary>
        /// Handler for the header checkbox. It sets IsSelected on the visible rows only, so rows
        /// hidden by the cancel filter keep their state. An indeterminate (null) IsChecked counts
        /// as unchecked.
        /// </summary>
        public void DoChecked(object sender, RoutedEventArgs e)
        {
            bool ischecked = false;
            if ((sender as System.Windows.Controls.CheckBox).IsChecked == true)
                ischecked = true;
            foreach (var stockCommandInfo in StockCommandInfos)
            {
                stockCommandInfo.IsSelected = ischecked;
            }
        }
        #endregion

        #region 指令排序
        /// <summary>
        /// Three states: true sorts by DealRatio ascending, false sorts descending, and null falls
        /// back to Command_id order.
        /// </summary>
        private Nullable<bool> dealRatioSort;
        /// <summary>
        /// 指令成交率排序
        /// </summary>
        public Nullable<bool> DealRatioSort
        {
            get { return this.dealRatioSort; }
            set { this.SetProperty(ref dealRatioSort, value, "DealRatioSort"); }
        }

        private ICommand sortByDealRatioCommand;
        public ICommand SortByDealRatioCommand
        {
            get
            {
                if (sortByDealRatioCommand == null)
                {
                    sortByDealRatioCommand = new DelegateCommand(DoSortAccountByDealRatio);
                }
                return sortByDealRatioCommand;
            }
        }

        private void DoSortAccountByDealRatio()
        {
            // Each branch builds a new collection from the visible rows, so hidden rows stay
            // hidden. For example, DealRatio values 0.2, 0.8 and 0.5 come out as 0.2, 0.5, 0.8
            // when true and as 0.8, 0.5, 0.2 when false.
            if (true == this.DealRatioSort)
            {
                StockCommandInfos = new ObservableCollection<StockCommandAccountInfo>(
                    this.StockCommandInfos.OrderBy(p => p.DealRatio));
            }
            else if (false == this.DealRatioSort)
            {
                StockCommandInfos = new ObservableCollection<StockCommandAccountInfo>(
                    this.StockCommandInfos.OrderByDescending(p => p.DealRatio));
            }
            else
            {
                StockCommandInfos = new ObservableCollection<StockCommandAccountInfo>(
                    this.StockCommandInfos.OrderBy(p => p.Command_id));
            }
            OnPropertyChanged("StockCommandInfos");
        }

        #endregion

        #region 指令状态过滤
        /// <summary>
        /// When false, rows with Command_status "5" or "6" are kept out of StockCommandInfos. When
        /// true, all accepted rows are shown. The value is restored from st.IsCancel.
        /// </summary>
        private bool isTradCancelCheck = false;

        public bool IsTradCancelCheck
        {
            get { return isTradCancelCheck; }
            set
            {
                if (isTradCancelCheck != value)
                {
                    SetProperty(ref isTradCancelCheck, value, "IsTradCancelCheck");
                }
            }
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
        private void DoCheckStatusCommand()
        {
            // Filters from ListStockCommandInfos, which still holds the rows hidden earlier, so
            // turning the flag on brings them back.
            FilterInfos(ListStockCommandInfos);
        }

        /// <summary>
        /// 过滤
        /// </summary>
        /// <param name="mList"></param>
        private void FilterInfos(List<StockCommandAccountInfo> mList)
        {
            // The collection is cleared and then filled one row per dispatcher call. Example with
            // IsTradCancelCheck false and statuses "2", "5", "7": only the "2" and "7" rows are
            // added and TotalAccountCount becomes 2.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.StockCommandInfos.Clear();
            }));

            if (mList == null)
            {
                return;
            }
            foreach (StockCommandAccountInfo item in mList)
            {
                if (!IsTradCancelCheck)
                {
                    if (item.Command_status != "5"
                        && item.Command_status != "6")
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.StockCommandInfos.Add(item);
                        }));
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.StockCommandInfos.Add(item);
                    }));
                }
            }
            // IsAllSelected is only ever raised to true here, including for an empty list where
            // FirstOrDefault finds nothing. It is never lowered.
            this.TotalAccountCount = this.StockCommandInfos.Count;
            if (this.StockCommandInfos.FirstOrDefault(o => !o.IsSelected) == null)
            {
                this.IsAllSelected = true;
            }
        }
        #endregion

        #region CheckList  OR  DFK
        /// <summary>
        /// Saved as DFKShowType 1 when true and 2 when false. On load, any value other than 1 reads
        /// as false.
        /// </summary>
        private bool checkListOrDFK = false;

        public bool CheckListOrDFK
        {
            get { return checkListOrDFK; }
            set
            {
                SetProperty(ref checkListOrDFK, value, "CheckListOrDFK");
            }
        }

        /// <summary>
        /// Replaced in the constructor by the settings loaded from the server. IntSetConfig skips
        /// the copy if that load returns null.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.DirectReturnCommandExeAccountListViewModel;

        private void IntSetConfig()
        {
            if (st != null)
            {
                this.IsTradCancelCheck = st.IsCancel;
                this.CheckListOrDFK = st.DFKShowType == 1 ? true : false;
            }
        }

        /// <summary>
        /// The argument is not read, which is why UnInit can pass null. The current flags are
        /// copied into st before it is sent to the server under this class's ConfigType.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            st.IsCancel = this.IsTradCancelCheck;
            st.DFKShowType = this.CheckListOrDFK ? 1 : 2;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }
        #endregion

        private int totalAccountCount;
        /// <summary>
        /// 符合指令账户数量
        /// </summary>
        public int TotalAccountCount
        {
            get { return this.totalAccountCount; }
            set { this.SetProperty(ref totalAccountCount, value, "TotalAccountCount"); }
        }

        private ObservableCollection<StockCommandAccountInfo> stockCommandInfos;
        /// <summary>
        /// 指令账户列表
        /// </summary>
        public ObservableCollection<StockCommandAccountInfo> StockCommandInfos
        {
            get { return stockCommandInfos; }
            set { this.SetProperty(ref stockCommandInfos, value, "StockCommandInfos"); }
        }

        /// <summary>
        /// Holds every accepted external account for the current command, whatever the cancel
        /// filter says. FilterInfos rebuilds the visible list from it.
        /// </summary>
        private List<StockCommandAccountInfo> ListStockCommandInfos;

        public DirectReturnCommandExeAccountListViewModel()
        {
            stockCommandInfos = new ObservableCollection<StockCommandAccountInfo>();
            ListStockCommandInfos = new List<StockCommandAccountInfo>();
            // Each of these subscriptions is removed again in UnInit.
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandExeViewModel>>().Subscribe(UpdateCommandExeCalcInfo);
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandAccountEventArg>>().Subscribe(UpdateCommandInfo);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += Instance_OnPositionsUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnPositionUpdated;

            st = SetupTemplateHelper.LoadFromServer(configtype);
            // Copies the loaded settings into the cancel filter and the display-type flag.
            IntSetConfig();

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }
        /// <summary>
        /// Handles a single position update. A row matches on stock code, product, exchange group
        /// and asset account, and rows without a Positioninfo are skipped. Unlike the bulk handler,
        /// it does not set NeedUpdate.
        /// </summary>
        private void Instance_OnPositionUpdated(StockPositionInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                if (StockCommandInfos == null || null == obj)
                {
                    return;
                }

                foreach (StockCommandAccountInfo account in StockCommandInfos)
                {
                    if (account.StockCodeNo == obj.StockCodeNo
                        && account.Product_No == obj.Product_No
                        && account.Exch_group_No == obj.Exch_group_No
                        && account.AssetAccoNo == obj.AssetAccoNo)
                    {
                        if (account.Positioninfo != null)
                        {
                            account.Positioninfo.Update(obj);
                        }
                    }
                }
            });//end dispatcher
        }
        /// <summary>
        /// Handles a batch of positions, comparing every position with every visible row. arg1 is
        /// not read. NeedUpdate is set once any matching row's Positioninfo has been updated.
        /// </summary>
        private void Instance_OnPositionsUpdated(string arg1, List<StockPositionInfoModel> arg2)
        {
            myDispatachInvoke(() =>
            {
                if (StockCommandInfos == null || arg2 == null || arg2.Count == 0)
                {
                    return;
                }

                foreach (StockPositionInfoModel m in arg2)
                {
                    foreach (StockCommandAccountInfo account in StockCommandInfos)
                    {
                        if (account.StockCodeNo == m.StockCodeNo
                            && account.Product_No == m.Product_No
                            && account.Exch_group_No == m.Exch_group_No
                            && account.AssetAccoNo == m.AssetAccoNo)
                        {
                            if (account.Positioninfo != null)
                            {
                                account.Positioninfo.Update(m);
                                NeedUpdate = true;
                            }
                        }
                    }
                }
            });
        }


        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // The column layout is keyed by the class name, the same key DoCustomColumn passes to
            // the column dialog.
            GridFieldManager.InitGridField(this.GetType().Name, this.gridView);
        }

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
            GridParamDlgViewModel vm = new GridParamDlgViewModel(this.GetType().Name, this.gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        /// <summary>
        /// UpdateCommandInfo dereferences gridView when it updates an existing row, so
        /// SetRadGridView needs to have been called before account events arrive.
        /// </summary>
        private void UpdateCommandInfo(DirectReturnCommandAccountEventArg obj)
        {
            myDispatachInvoke(() =>
            {
                if (StockCommandInfos == null || obj == null || obj.CommAccount == null)
                {
                    return;
                }

                //外部指令且不是已受理或者是等待成交
                if ((obj.CommAccount.Comm_appr_status != "2" && obj.CommAccount.Comm_appr_status != "4")
                        && obj.CommAccount.Exter_comm_flag == 1)
                {
                    return;
                }

                // A row is identified by Command_id, Command_executor and Batch_no together. Only
                // the visible list is searched, so a row currently hidden by the filter takes the
                // new-row branch.
                StockCommandAccountInfo comm = StockCommandInfos.FirstOrDefault(
                    p => p.Command_id == obj.CommAccount.Command_id
                        && p.Command_executor == obj.CommAccount.Command_executor
                        && p.Batch_no == obj.CommAccount.Batch_no);

                if (comm != null)
                {
                    //由有到无
                    if ((obj.CommAccount.Command_status == "5" || obj.CommAccount.Command_status == "6") && !IsTradCancelCheck)
                    {
                        // Only the visible collection loses the row. ListStockCommandInfos is not
                        // touched.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            StockCommandInfos.Remove(comm);
                        }));
                    }
                    else
                    {
                        // The selection is recomputed on every update: status "7" rows are
                        // deselected and all others are selected, which overrides a user's manual
                        // tick.
                        comm.UpdateAccount(obj.CommAccount);

                        if (comm.Command_status == "7")
                        {
                            comm.IsSelected = false;
                        }
                        else
                        {
                            comm.IsSelected = true;
                        }
                        
                        // Queued with BeginInvoke, so the grid totals are recomputed after the
                        // current dispatcher work and not inline.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            gridView.CalculateAggregates();
                        }));
                    }
                }
                else //本没有现有
                {
                    // A row seen for the first time is added only if its status is not "5" or "6",
                    // whatever IsTradCancelCheck says, and it is also added to
                    // ListStockCommandInfos, so a later filter toggle keeps it.
                    if (obj.CommAccount.Command_status != "5" && obj.CommAccount.Command_status != "6")
                    {
                        obj.CommAccount.OnIsSelectedChanged += model_OnIsSelectedChanged;
                        ListStockCommandInfos.Add(obj.CommAccount);
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            StockCommandInfos.Add(obj.CommAccount);
                        }));

                        // The selection is set after the row is added, and the handler subscribed
                        // above reports it to model_OnIsSelectedChanged.
                        if (obj.CommAccount.Command_status == "7")
                        {
                            obj.CommAccount.IsSelected = false;
                        }
                        else
                        {
                            obj.CommAccount.IsSelected = true;
                        }
                    }
                }

                // Runs on every path that does not return early, including removals, so the count
                // tracks the visible rows.
                this.TotalAccountCount = this.StockCommandInfos.Count;
                if (this.StockCommandInfos.FirstOrDefault(o => !o.IsSelected) == null)
                {
                    this.IsAllSelected = true;
                }
            });//end dispatcher
        }

        /// <summary>
        /// Handles a command switch: both lists are emptied first, then refilled from
        /// args.StockCommandInfos.
        /// </summary>
        private void UpdateCommandExeCalcInfo(DirectReturnCommandExeViewModel args)
        {
            myDispatachInvoke(() =>
            {
                LogHelper.Logger.Debug("指令交易-指令切换Account收到" + Environment.TickCount);

                //切换指令单
                this.ExeViewModel = args;
                ///筛选
                List<StockCommandAccountInfo> CommList = new List<StockCommandAccountInfo>();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.StockCommandInfos.Clear();
                }));
                ListStockCommandInfos = new List<StockCommandAccountInfo>();
                // With isclear the lists stay empty, and TotalAccountCount and IsAllSelected are
                // left as they were.
                if (args.isclear)
                {
                    return;
                }

                foreach (StockCommandAccountInfo mInfo in args.StockCommandInfos)
                {
                    //1.已受理 = 2 。2.等待成交 = 4 ；
                    if (mInfo.Comm_appr_status == "2"
                        || mInfo.Comm_appr_status == "4")
                    {
                        //只要外部指令
                        if (mInfo.Exter_comm_flag == 1)
                        {
                            mInfo.OnIsSelectedChanged += model_OnIsSelectedChanged;
                            // Each accepted account takes the command direction from the switched
                            // command.
                            mInfo.Command_dir = args.CommandDir;
                            ListStockCommandInfos.Add(mInfo);

                            if (mInfo.Command_status == "7")
                            {
                                mInfo.IsSelected = false;
                            }
                            else
                            {
                                mInfo.IsSelected = true;
                            }

                            //剔除隐藏的
                            if (!IsTradCancelCheck)
                            {
                                if (mInfo.Command_status != "5"
                                    && mInfo.Command_status != "6")
                                {
                                    CommList.Add(mInfo);
                                }
                            }
                            else
                            {
                                CommList.Add(mInfo);
                            }
                        }
                    }
                }

                // Sent at DispatcherPriority.Send, so it runs before other queued dispatcher work.
                // With DealRatioSort null, rows keep their order from args, not the Command_id
                // order that DoSortAccountByDealRatio uses.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (true == this.DealRatioSort)
                    {
                        StockCommandInfos = new ObservableCollection<StockCommandAccountInfo>(
                            CommList.OrderBy(p => p.DealRatio));
                    }
                    else if (false == this.DealRatioSort)
                    {
                        StockCommandInfos = new ObservableCollection<StockCommandAccountInfo>(
                            CommList.OrderByDescending(p => p.DealRatio));
                    }
                    else
                    {
                        StockCommandInfos = new ObservableCollection<StockCommandAccountInfo>(
                            CommList);
                    }
                }), DispatcherPriority.Send);

                this.TotalAccountCount = this.StockCommandInfos.Count;
                if (this.StockCommandInfos.FirstOrDefault(o => !o.IsSelected) == null)
                {
                    this.IsAllSelected = true;
                }
            });//end dispatcher
        }

        /// <summary>
        /// 订阅选择状态更改事件（单条）
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="selected"></param>
        private void model_OnIsSelectedChanged(object obj, bool selected)
        {
            if (!selected)
            {
                if (this.IsAllSelected)
                    this.IsAllSelected = false;
            }
            else
            {
                if (this.StockCommandInfos.FirstOrDefault(o => !o.IsSelected) == null)
                {
                    this.IsAllSelected = true;
                }
            }
        }

        /// <summary>
        /// Unsubscribes all five handlers added in the constructor, then saves the display settings
        /// with a null argument before the base cleanup.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandExeViewModel>>().Unsubscribe(UpdateCommandExeCalcInfo);
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandAccountEventArg>>().Unsubscribe(UpdateCommandInfo);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= Instance_OnPositionsUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= Instance_OnPositionUpdated;
            this.ForceToSave(null);
            base.UnInit();
        }
    }
}
