/*
 * Provides the view-model layer for a grid plugin: the base class holds list configuration, status
 * checkboxes and a set of commands bound to a Telerik RadGridView, and the generic subclass keeps
 * an observable list of rows in step with data-change events. Init runs LoadConfig, GetInfo and
 * Subscribe in that order, and UnInit saves the config and then unsubscribes. Most commands are
 * created lazily on first read and forward to empty virtual methods that subclasses override. In
 * the generic class each incoming batch is handled on WorkDispatcher, which matches each item to
 * an existing row and then creates, updates or removes rows, with changes to InfoList passed
 * through Dispatcher.Invoke. The IsSelected flags of the rows roll up into the tri-state
 * IsAllSelected, and IsAllSelected can push a value back down to every row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Diagnostics;
using Microsoft.Practices.Prism.PubSubEvents;
using RadGridView = Telerik.Windows.Controls.RadGridView;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Print;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.UI;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// Carries the constructor arguments for BaseGridViewModel, so one object configures the view
    /// model; each property is copied as-is into the matching member.
    /// </summary>
    public class BaseGridViewModelInitParam
    {
        public ClientType ClientType { get; set; }
        public ConfigType ConfigType { get; set; }
        public ConfigType FatherConfigType { get; set; }
        public string GridParentName { get; set; }
        public string[] OperWayList { get; set; }
        public string[] OperWayNormalList { get; set; }
        /// <summary>
        /// Becomes the filter passed to DataChangedHelper.Subscribe when the generic subclass
        /// subscribes to data changes.
        /// </summary>
        public FilterData FilterType { get; set; }
    }

    public class BaseGridViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the token returned by DataChangedHelper.Subscribe; UnSubscribe hands it back, so
        /// it must be set by Subscribe before UnInit runs.
        /// </summary>
        protected SubscriptionToken _subsriToken;
        /// <summary>
        /// The constructor always overwrites this initializer with param.FilterType, so RequestAll
        /// is only the value seen before the constructor body runs.
        /// </summary>
        protected FilterData FilterType { get; private set; } = FilterData.RequestAll;
        /// <summary>
        /// param is dereferenced at once, so it must not be null. Nothing is loaded or subscribed
        /// here; that waits for Init.
        /// </summary>
        public BaseGridViewModel(BaseGridViewModelInitParam param)
        {
            _clientType = param.ClientType;
            ConfigType = param.ConfigType;
            FatherConfigType = param.FatherConfigType;
            _gridParamName = param.GridParentName;
            OperWayList = param.OperWayList;
            OperWayNormalList = param.OperWayNormalList;
            FilterType = param.FilterType;
        }

        #region 属性
        /// <summary>
        /// Null until LoadConfig runs; SaveConfig returns early on null, so calling UnInit without
        /// Init writes nothing back.
        /// </summary>
        protected SetupTemplateModel LocalConfig { get; set; }

        protected ConfigType ConfigType { get; private set; }
        protected ConfigType FatherConfigType { get; private set; }

        protected string[] OperWayList
        {
            get; set;
        }

        protected string[] OperWayNormalList
        {
            get; set;
        }

        bool? isAllSelected;
        /// <summary>
        /// Tri-state: true when every row is selected, false when none is, null when some are.
        /// InfoIsSelectedChanged sets it, and ReSetSelect reads it to push the choice to the rows.
        /// </summary>
        public bool? IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                SetProperty(ref isAllSelected, value);

            }
        }

        /// <summary>
        /// 撤单复选框点击
        /// </summary>
        bool _isTradCancelCheck;
        /// <summary>
        /// LoadConfig fills this from LocalConfig.IsCancel, and SaveConfig writes it back on
        /// UnInit; the two other status checkboxes below pair with IsTraded and IsAllExecute in the
        /// same way.
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set { SetProperty(ref _isTradCancelCheck, value); }
        }

        /// <summary>
        /// 完成复选框点击
        /// </summary>
        bool _isTradDoneCheck;
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty(ref _isTradDoneCheck, value); }
        }

        /// <summary>
        /// 执行中复选框点击
        /// </summary>
        bool _isTradExeCheck;
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set { SetProperty(ref _isTradExeCheck, value); }
        }

        /// <summary>
        /// 策略过滤复选框点击
        /// </summary>
        bool _isFilterStrategyOrderCheck;
        /// <summary>
        /// Unlike the three status checkboxes, this flag is neither loaded nor saved by LoadConfig
        /// and SaveConfig.
        /// </summary>
        public bool IsFilterStrategyOrderCheck
        {
            get { return _isFilterStrategyOrderCheck; }
            set { SetProperty(ref _isFilterStrategyOrderCheck, value); }
        }
        #endregion

        /// <summary>
        /// Null until SetRadGridView is called. UnSelected and SelectedInfoListEx check for null,
        /// but export, the column dialog and row insertion in OnDataChanged use it directly.
        /// </summary>
        protected RadGridView _gridView;
        string _gridParamName;
        /// <summary>
        /// The order matters: the grid is stored first, then its columns are set up from the
        /// configuration named by _gridParamName, then aggregates are refreshed for this plugin.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            _gridView = grid;
            GridFieldManager.InitGridField(_gridParamName, _gridView);
            _gridView.UpdateAggregates(PluginID, this);
        }

        #region 一系列命令

        private ICommand _customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (_customColumnsCommand == null)
                {
                    // Each command is built once on first read and cached, so bindings that read
                    // the property again get the same instance.
                    _customColumnsCommand = new DelegateCommand(() => DoCustomColumn());
                }

                return _customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // Opens the column-setup dialog for the same configuration name and grid, so changes
            // there apply to this grid.
            GridParamDlgViewModel vm = new GridParamDlgViewModel(_gridParamName, _gridView, null);
            ShowDialog<GridParamDlgView>(vm);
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

        void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(_gridView, this);
        }

        public void UnSelected()
        {
            if (_gridView != null)
            {
                // Does nothing when no grid is attached; otherwise the selection is cleared
                // through Dispatcher.Invoke instead of directly.
                Dispatcher.Invoke(new Action(() => { _gridView.SelectedItems.Clear(); }), "UnSelected", 192);
            }
        }

        private ICommand _selectionChangedCommand;
        public ICommand SelectionChangedCommand
        {
            get
            {
                if (_selectionChangedCommand == null)
                {
                    // Uses Telerik's DelegateCommand rather than Prism's, and the command
                    // parameter reaches SelectionChanged as a plain object.
                    _selectionChangedCommand = new Telerik.Windows.Controls.DelegateCommand(SelectionChanged);
                }
                return _selectionChangedCommand;
            }
        }

        protected virtual void SelectionChanged(object obj)
        {

        }

        private ICommand isAllSelectedCommand;
        public ICommand IsAllSelectedCommand
        {
            get
            {
                if (isAllSelectedCommand == null)
                {
                    // Bound to the select-all checkbox; in the generic subclass ReSetSelect copies
                    // IsAllSelected to every row.
                    isAllSelectedCommand = new DelegateCommand(ReSetSelect);
                }
                return isAllSelectedCommand;
            }
        }

        protected virtual void ReSetSelect()
        {
        }

        private ICommand _dBOrderInfoCommand;
        /// <summary>
        /// 右边双击跳转
        /// </summary>
        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (_dBOrderInfoCommand == null)
                {
                    _dBOrderInfoCommand = new DelegateCommand<object>((param) => DoubleClickSelected(param));
                }
                return _dBOrderInfoCommand;
            }
        }
        protected virtual void DoubleClickSelected(object obj)
        {

        }

        private ICommand _clickInfoCommand;
        /// <summary>
        /// 单击文本框
        /// </summary>
        public ICommand ClickInfoCommand
        {
            get
            {
                if (_clickInfoCommand == null)
                {
                    _clickInfoCommand = new DelegateCommand<object>(param => ClickSelected(param));
                }
                return _clickInfoCommand;
            }
        }
        protected virtual void ClickSelected(object obj)
        {

        }

        private ICommand _cancelCommand;
        /// <summary>
        /// 撤单
        /// </summary>  
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    // This and the commands after it follow one pattern: the command calls a
                    // virtual method with an empty body, so it has no effect until a subclass
                    // overrides that method.
                    _cancelCommand = new DelegateCommand(() => DoCancel());
                }
                return _cancelCommand;
            }
        }

        public virtual void DoCancel()
        {

        }

        private ICommand _stopAndCancelCommand;
        /// <summary>
        /// 撤单
        /// </summary>  
        public ICommand StopAndCancelCommand
        {
            get
            {
                if (_stopAndCancelCommand == null)
                {
                    _stopAndCancelCommand = new DelegateCommand(() => DoStopAndCancel());
                }
                return _stopAndCancelCommand;
            }
        }

        public virtual void DoStopAndCancel()
        {

        }

        private ICommand _modifyCommand;
        /// <summary>
        /// 改单
        /// </summary>
        public ICommand ModifyCommand
        {
            get
            {
                if (_modifyCommand == null)
                {
                    _modifyCommand = new DelegateCommand(() => DoModify());
                }
                return _modifyCommand;
            }
        }

        public virtual void DoModify()
        {

        }

        private ICommand _orderOppositeCommand;
        /// <summary>
        /// 对指报价
        /// </summary>
        public ICommand OrderOppositeCommand
        {
            get
            {
                if (_orderOppositeCommand == null)
                {
                    _orderOppositeCommand = new DelegateCommand(() => DoOrderOpposite());
                }
                return _orderOppositeCommand;
            }
        }

        public virtual void DoOrderOpposite()
        {

        }

        private ICommand _strikeOppositeCommand;
        /// <summary>
        /// 对价成交
        /// </summary>
        public ICommand StrikeOppositeCommand
        {
            get
            {
                if (_strikeOppositeCommand == null)
                {
                    _strikeOppositeCommand = new DelegateCommand(() => DoStrikeOpposite());
                }
                return _strikeOppositeCommand;
            }
        }


        public virtual void DoStrikeOpposite()
        {

        }

        private ICommand _stopCommand;
        /// <summary>
        /// 停止
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                if (_stopCommand == null)
                {
                    _stopCommand = new DelegateCommand(() => DoStop());
                }
                return _stopCommand;
            }
        }

        public virtual void DoStop()
        {

        }

        private ICommand _startCommand;
        /// <summary>
        /// 开始
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                if (_startCommand == null)
                {
                    _startCommand = new DelegateCommand(() => DoStart());
                }
                return _startCommand;
            }
        }

        public virtual void DoStart()
        {

        }

        private ICommand _supplementCommand;
        /// <summary>
        /// 策略补单
        /// </summary>
        public ICommand SupplementCommand
        {
            get
            {
                if (_supplementCommand == null)
                {
                    _supplementCommand = new DelegateCommand(() => DoSupplement());
                }
                return _supplementCommand;
            }
        }

        public virtual void DoSupplement()
        {

        }

        private ICommand _orderSupplementCommand;
        /// <summary>
        /// 委托补单
        /// </summary>
        public ICommand OrderSupplementCommand
        {
            get
            {
                if (_orderSupplementCommand == null)
                {
                    _orderSupplementCommand = new DelegateCommand(() => DoOrderSupplement());
                }
                return _orderSupplementCommand;
            }
        }

        public virtual void DoOrderSupplement()
        {

        }

        private ICommand _manualOrderSupplementCommand;
        /// <summary>
        /// 手动补单
        /// </summary>
        public ICommand ManualOrderSupplementCommand
        {
            get
            {
                if (_manualOrderSupplementCommand == null)
                {
                    _manualOrderSupplementCommand = new DelegateCommand(() => DoManualOrderSupplement());
                }
                return _manualOrderSupplementCommand;
            }
        }

        public virtual void DoManualOrderSupplement()
        {

        }

        private ICommand _strategyConvertCommand;
        /// <summary>
        ///隔夜移仓
        /// </summary>
        public ICommand StrategyConvertCommand
        {
            get
            {
                if (_strategyConvertCommand == null)
                {
                    _strategyConvertCommand = new DelegateCommand(() => DoStrategyConvertCommand());
                }
                return _strategyConvertCommand;
            }
        }

        public virtual void DoStrategyConvertCommand()
        {

        }

        private ICommand _refreshCommand;
        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    _refreshCommand = new DelegateCommand(() => Refresh());
                }
                return _refreshCommand;
            }
        }

        public virtual void Refresh()
        {

        }

        private ICommand _orderSelectCmd;
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_orderSelectCmd == null)
                {
                    // The command name and its handler differ: OrderSelectCmd runs
                    // DoCheckStatusCommand.
                    _orderSelectCmd = new DelegateCommand(() => DoCheckStatusCommand());
                }
                return _orderSelectCmd;
            }
        }

        protected virtual void DoCheckStatusCommand()
        {

        }

        private ICommand _orderConvertCommand;
        /// <summary>
        ///委托移仓
        /// </summary>
        public ICommand OrderConvertCommand
        {
            get
            {
                if (_orderConvertCommand == null)
                {
                    _orderConvertCommand = new DelegateCommand(() => DoOrderConvertCommand());
                }
                return _orderConvertCommand;
            }
        }

        protected virtual void DoOrderConvertCommand()
        {

        }

        private ICommand _prevPageCommand;
        /// <summary>
        /// 上一页
        /// </summary>
        public ICommand PrevPageCommand
        {
            get
            {
                if (_prevPageCommand == null)
                {
                    _prevPageCommand = new DelegateCommand(() => Prev());
                }
                return _prevPageCommand;
            }
        }

        protected virtual void Prev()
        {

        }

        private ICommand _nextPageCommand;
        /// <summary>
        /// 下一页
        /// </summary>
        public ICommand NextPageCommand
        {
            get
            {
                if (_nextPageCommand == null)
                {
                    _nextPageCommand = new DelegateCommand(() => Next());
                }
                return _nextPageCommand;
            }
        }

        protected virtual void Next()
        {

        }

        #endregion

        /// <summary>
        /// The order is required: LoadConfig sets LocalConfig and the checkbox flags before
        /// GetInfo, and Subscribe comes last, so data-change events are handled only after the
        /// initial load.
        /// </summary>
        public virtual void Init()
        {
            LoadConfig();
            GetInfo();
            Subscribe();
        }

        public virtual void GetInfo()
        {

        }

        protected virtual void Subscribe()
        {
        }

        protected virtual void UnSubscribe()
        {

        }

        protected virtual void LoadConfig()
        {
            // The current LocalConfig, which is null on the first call, is passed in together with
            // ConfigType. The result is read at once, so a null return would throw here.
            LocalConfig = SetupTemplateHelper.LoadListViewConfig(LocalConfig, ConfigType);
            IsTradCancelCheck = LocalConfig.IsCancel;
            IsTradDoneCheck = LocalConfig.IsTraded;
            IsTradExeCheck = LocalConfig.IsAllExecute;
        }

        /// <summary>
        /// The argument is not used; UnInit passes null. The three status checkboxes are copied
        /// into LocalConfig before it is sent to the server.
        /// </summary>
        protected virtual void SaveConfig(object obj)
        {
            if (LocalConfig == null)
            {
                return;
            }
            LocalConfig.IsCancel = IsTradCancelCheck;
            LocalConfig.IsTraded = IsTradDoneCheck;
            LocalConfig.IsAllExecute = IsTradExeCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(LocalConfig, ConfigType);
        }


        /// <summary>
        /// Prism subscription: ThreadOption.PublisherThread runs the handler on the publishing
        /// thread, and keepSubscriberReferenceAlive=true holds a strong reference. The filter drops
        /// null arguments and events raised for another ClientType.
        /// </summary>
        protected void Subscribe<T>(Action<T> action) where T : BaseEventArgs
        {
            LogHelper.Logger.Debug(this.GetType().FullName + "订阅:" + typeof(T).Name);
            EventAggregator.GetEvent<PubSubEvent<T>>().Subscribe(
                action,
                ThreadOption.PublisherThread,
                true,
                arg => arg != null && arg.ClientType == _clientType);
        }


        /// <summary>
        /// Because Subscribe&lt;T&gt; keeps a strong reference, the same delegate instance must be
        /// passed here, or the subscriber stays referenced by the event.
        /// </summary>
        protected void Unsubscribe<T>(Action<T> action) where T : BaseEventArgs
        {
            LogHelper.Logger.Debug(this.GetType().FullName + "取消订阅:" + typeof(T).Name);
            EventAggregator.GetEvent<PubSubEvent<T>>().Unsubscribe(action);
        }

        /// <summary>
        /// The config is saved before the subscriptions are dropped, and the base class cleanup
        /// runs last.
        /// </summary>
        public override void UnInit()
        {
            SaveConfig(null);
            UnSubscribe();
            base.UnInit();
        }
    }

    /// <summary>
    /// TInfo is a row that wraps a TDC data item. Rows are built with
    /// Activator.CreateInstance&lt;TInfo&gt;, so TInfo needs a public parameterless constructor at
    /// run time even though no new() constraint enforces it.
    /// </summary>
    public class BaseGridViewModelEx<TInfo, TDC> : BaseGridViewModel
            where TInfo : BaseSelectBindModel<TDC>
            where TDC : INotifyDataChanged
    {
        /// <summary>
        /// Set to SelectChanged while an incoming item or a select-all recompute is being handled
        /// and reset to ListChanged afterwards, so overrides called in between can tell the two
        /// phases apart.
        /// </summary>
        protected FreshEnum _currentFresh;

        /// <summary>
        /// 所有数据
        /// </summary>
        ObservableCollectionEx<TInfo> _infoList = new ObservableCollectionEx<TInfo>();
        /// <summary>
        /// Holds every row, in or out of the grid's view. New rows are inserted at index 0, and
        /// each access in OnDataChanged reads the current collection, so a replacement through the
        /// setter takes effect in the next batch.
        /// </summary>
        public ObservableCollectionEx<TInfo> InfoList
        {
            get { return _infoList; }
            set { SetProperty(ref _infoList, value); }
        }

        /// <summary>
        /// 界面的数据
        /// checkbox选中 + datagrid显示
        /// </summary>
        ObservableCollection<TInfo> _selectedInfoList = new ObservableCollection<TInfo>();
        /// <summary>
        /// Exposed with a getter only, so bindings always see this single instance.
        /// </summary>
        public ObservableCollection<TInfo> SelectedInfoList
        {
            get { return _selectedInfoList; }
        }

        /// <summary>
        /// Builds a new collection on every read. With no grid it is always empty. When the grid
        /// has items, only selected rows the grid contains count; when the grid has no items, every
        /// selected row counts. Example: 3 selected rows, a filtered grid showing 2 of them, result
        /// has 2.
        /// </summary>
        public ObservableCollection<TInfo> SelectedInfoListEx
        {
            get
            {
                ObservableCollection<TInfo> result = new ObservableCollection<TInfo>();
                foreach (var info in InfoList)
                {
                    if (info.IsSelected && _gridView != null)
                    {
                        if (_gridView.Items == null || _gridView.Items.Count == 0 || _gridView.Items.Contains(info))
                        {
                            result.Add(info);
                        }
                    }
                }
                return result;
            }
        }

        TInfo _selectedInfo;
        /// <summary>
        /// OnSelectedInfoChanged is called on every set, including when the value is unchanged.
        /// </summary>
        public TInfo SelectedInfo
        {
            get { return _selectedInfo; }
            set
            {
                SetProperty(ref _selectedInfo, value);
                OnSelectedInfoChanged(value);
            }
        }

        public BaseGridViewModelEx(BaseGridViewModelInitParam param)
           : base(param)
        {
        }

        public virtual void OnSelectedInfoChanged(object obj)
        {

        }

        #region 订阅，加载数据

        /// <summary>
        /// base.Subscribe is an empty hook; the real subscription is to TDC changes, filtered by
        /// FilterType, and its token is kept for UnSubscribe.
        /// </summary>
        protected override void Subscribe()
        {
            LogHelper.Logger.Debug(this.GetType().FullName + "订阅:" + typeof(TDC).Name);
            base.Subscribe();
            _subsriToken = DataChangedHelper.Subscribe<TDC>(FilterType, OnDataChanged);
        }

        /// <summary>
        /// Null, missing or empty batches are dropped before any work is queued. Otherwise the
        /// whole batch is processed on WorkDispatcher under PluginID, away from the caller's
        /// thread.
        /// </summary>
        protected virtual void OnDataChanged(DataChangedEventArgs<TDC> obj)
        {
            if (obj == null || obj.Datas == null || obj.Datas.Count == 0)
            {
                return;
            }
            LogHelper.Logger.Debug(GetType().FullName + "OnDataChanged" + obj.Datas.Count);
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                LogHelper.Logger.Debug(GetType().FullName + "OnDataChangedEx" + obj.Datas.Count);
                // Rows created in this batch are gathered here and inserted in one step at the
                // end. A second item in the same batch that matches one of them updates that
                // pending row instead of creating a duplicate.
                List<TInfo> newList = new List<TInfo>();
                foreach (var data in obj.Datas)
                {
                    // Finding an existing row is a linear scan of InfoList, then of the rows new in
                    // this batch, for each incoming item.
                    // A batch of n items against m rows costs n×m comparisons.
                    var exInfo = InfoList.FirstOrDefault(p => CompareInfo(p, data)) ?? newList.FirstOrDefault(p => CompareInfo(p, data));
                    // No existing row: one is created only when Filter passes. The selection
                    // handler and OnInsertedInfoEx run even when OnPriceFilter rejects the row,
                    // but only accepted rows are added to the list.
                    if (exInfo == null)
                    {
                        _currentFresh = FreshEnum.SelectChanged;
                        if (Filter(data))
                        {
                            var info = Activator.CreateInstance<TInfo>();
                            info.Create(data);
                            info.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                            if (OnPriceFilter(info, data))
                            {
                                newList.Add(info);
                            }
                            OnInsertedInfoEx(info, data);
                        }
                        _currentFresh = FreshEnum.ListChanged;
                    }
                    else
                    {
                        _currentFresh = FreshEnum.SelectChanged;
                        // Existing row: if it still passes Filter it is updated in place;
                        // otherwise it is dropped from the pending list and, through Dispatcher,
                        // detached from the handler, passed to OnRemovedInfoEx and removed from
                        // InfoList.
                        if (Filter(data))
                        {
                            exInfo.Update(data);
                            OnUpdatedInfoEx(exInfo, data);
                        }
                        else
                        {
                            {
                                newList.Remove(exInfo);
                                Dispatcher.Invoke(() =>
                                {
                                    exInfo.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                                    OnRemovedInfoEx(exInfo);
                                    InfoList.Remove(exInfo);
                                }, "OnDataChanged", 735);
                            }
                        }
                        _currentFresh = FreshEnum.ListChanged;
                    }
                }
                // New rows go in at index 0 in batch order; then IsAllSelected is recomputed and
                // aggregates refreshed. _gridView is dereferenced here, so SetRadGridView must
                // have been called before the first batch brings new rows.
                if (newList.Count > 0)
                {
                    {
                        Dispatcher.Invoke(() =>
                        {
                            InfoList.InsertRange(0, newList);
                            _currentFresh = FreshEnum.SelectChanged;
                            InfoIsSelectedChanged(null, true);
                            _currentFresh = FreshEnum.ListChanged;
                            _gridView.UpdateAggregates(PluginID, this);
                        }, "OnDataChanged", 747);
                    }
                }
                // The List<TDC> hook runs after all rows are updated. Runs over 50 ms are logged,
                // and every duration is recorded in the business statistics.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                OnDataChanged(obj.Datas);
                sw.Stop();
                if (sw.ElapsedMilliseconds > 50)
                {
                    LogHelper.Logger.Debug(this.GetType().FullName + obj.ToString() + ".UpdateInfo.OnDataChanged" + sw.ElapsedMilliseconds);
                }
                PrintHelper.AddBussinesStatistics(this.GetType().FullName + obj.ToString() + ".UpdateInfo.OnDataChanged", sw.ElapsedMilliseconds);
            });
        }

        #endregion

        #region 虚函数

        /// <summary>
        /// A null (mixed) IsAllSelected changes nothing. True or false is applied to every row in
        /// InfoList, including rows the grid does not show.
        /// </summary>
        protected override void ReSetSelect()
        {
            if (IsAllSelected == true)
            {
                foreach (var info in InfoList)
                {
                    info.MultiChangeIsSelected(true);
                }
            }
            else if (IsAllSelected == false)
            {
                foreach (var info in InfoList)
                {
                    info.MultiChangeIsSelected(false);
                }
            }
        }

        /// <summary>
        /// Single selection: ignores null or non-TInfo parameters, clears every other selected row,
        /// then selects the clicked row.
        /// </summary>
        protected override void ClickSelected(object obj)
        {
            if (obj == null)
            {
                return;
            }
            TInfo item = obj as TInfo;
            if (item == null)
            {
                return;
            }
            // 单选
            foreach (var info in InfoList)
            {
                if (info.IsSelected && !info.Compare(item))
                {
                    info.MultiChangeIsSelected(false);
                }
            }
            // If the row was not selected, setting IsSelected goes through its setter. If it
            // already was, the roll-up is recomputed directly, since other rows may have just been
            // cleared.
            if (!item.IsSelected)
            {
                item.IsSelected = true;
            }
            else
            {
                InfoIsSelectedChanged(null, true);
            }

        }

        /// <summary>
        /// Both arguments are ignored, and callers pass null. An empty list counts as all selected,
        /// since 0 selected equals 0 rows. Example: 5 rows with 2 selected gives null; 5 of 5 gives
        /// true.
        /// </summary>
        protected virtual void InfoIsSelectedChanged(object sender, bool noUse)
        {
            if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
            {
                IsAllSelected = true;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() == 0)
            {
                IsAllSelected = false;
            }
            else
            {
                IsAllSelected = null;
            }
        }

        /// <summary>
        /// Decides whether an incoming item belongs to an existing row. Both the InfoList and
        /// pending-row lookups use it, so an override changes row identity everywhere.
        /// </summary>
        protected virtual bool CompareInfo(TInfo info, TDC data)
        {
            return info.Compare(data);
        }

        /// <summary>
        /// Returning false blocks new rows and removes existing rows that match the item.
        /// </summary>
        protected virtual bool Filter(TDC data)
        {
            return true;
        }

        protected virtual void OnRemovedInfoEx(TInfo info)
        {

        }

        protected virtual void OnUpdatedInfoEx(TInfo info, TDC data)
        {

        }

        protected virtual void OnInsertedInfoEx(TInfo info, TDC data)
        {

        }

        /// <summary>
        /// Returning false keeps a newly created row out of the list, after OnInsertedInfoEx has
        /// already run for it.
        /// </summary>
        protected virtual bool OnPriceFilter(TInfo info, TDC data)
        {
            return true;
        }

        protected virtual void OnDataChanged(List<TDC> dataList)
        {

        }

        #endregion

        /// <summary>
        /// Logs, runs the empty base hook, then releases the DataChangedHelper subscription with
        /// the token saved in Subscribe.
        /// </summary>
        protected override void UnSubscribe()
        {
            LogHelper.Logger.Debug(this.GetType().FullName + "取消订阅:" + typeof(TDC).Name);
            base.UnSubscribe();
            DataChangedHelper.Unsubscribe<TDC>(_subsriToken);
        }
    }
}
