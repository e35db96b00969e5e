/*
 * Base view model for an account list grid: it holds the displayed rows, sort flags, selection
 * state and two saved view settings. Init binds the grid and its stored column layout, loads the
 * saved settings, then subscribes to exchange-group and position data plus a stop-work event.
 * Incoming data updates matching rows in place. Sort commands replace the displayed collection
 * with a reordered copy. UnInit unsubscribes and then writes the settings back.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using WELVAVEX.Client.PanKou;
using Telerik.Windows.Controls.GridView;
using System.Windows.Input;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;

using ViewModelBase = WELVAVEX.ClientPlugin.ViewModelBase;

namespace TradeBase
{
    /// <summary>
    /// Derived views supply _localConfig, _configtype and the source row list, and override
    /// OnCheckFilter to apply their own filtering.
    /// </summary>
    public class AccountListBaseViewModel : ViewModelBase
    {
        /// <summary>
        /// Read by LoadConfig and written by SaveConfig; when it is null, both skip copying the
        /// cancel flag and the display type.
        /// </summary>
        protected SetupTemplateModel _localConfig;
        protected ConfigType _configtype;
        protected SubscriptionToken AccountToken;
        protected SubscriptionToken PosiToken;
        private ObservableCollection<AccountItem> _stockCommandInfos = new ObservableCollection<AccountItem>();

        /// <summary>
        /// Source rows handed to OnCheckFilter when the filter command runs; this class only reads
        /// it.
        /// </summary>
        protected List<AccountItem> _listStockCommandInfos;

        /// <summary>
        /// 选择转换列表还是多委托
        /// </summary>
        private bool checkListOrDFK;
        public bool CheckListOrDFK
        {
            get { return checkListOrDFK; }
            set
            {
                // Saved as DFKShowType, where true is stored as 1 and false as 0.
                this.SetProperty(ref checkListOrDFK, value, "CheckListOrDFK");
            }
        }

        /// <summary>
        /// 总账户数目
        /// </summary>
        private int totalAccountCount;
        public int TotalAccountCount
        {
            get { return totalAccountCount; }
            set
            {
                this.SetProperty(ref totalAccountCount, value, "TotalAccountCount");
            }
        }

        private long totalOrderQty;
        public long TotalOrderQty
        {
            get { return totalOrderQty; }
            set
            {
                this.SetProperty(ref totalOrderQty, value, "TotalOrderQty");
            }
        }

        private double totalOrderAmt;
        public double TotalOrderAmt
        {
            get { return totalOrderAmt; }
            set
            {
                this.SetProperty(ref totalOrderAmt, value, "TotalOrderAmt");
            }
        }

        /// <summary>
        /// 是否全部选中
        /// </summary>
        private bool isAllSelected;
        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                this.SetProperty(ref isAllSelected, value, "IsAllSelected");
            }
        }

        /// <summary>
        /// 是否撤销勾选
        /// </summary>
        private bool isTradCancelCheck = false;
        public bool IsTradCancelCheck
        {
            get { return isTradCancelCheck ; }
            set
            {
                this.SetProperty(ref isTradCancelCheck, value, "IsTradCancelCheck");
            }
        }

        public ObservableCollection<AccountItem> StockCommandInfos
        {
            get { return _stockCommandInfos; }
            set
            {
                this.SetProperty(ref _stockCommandInfos, value, "StockCommandInfos");
            }
        }

        /// <summary>
        /// Must run before the column or export commands are used, because both read gridView and
        /// GridName.
        /// </summary>
        public void SetGridName(string GridName, RadGridView gridView)
        {
            this.GridName = GridName;
            this.gridView = gridView;
            SetRadGridView();
        }

        public void SetRadGridView()
        {
            // Applies the stored column layout for this grid name to the grid control.
            GridFieldManager.InitGridField(GridName, gridView);
        }

        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    // Created on first access; later reads return the same instance.
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // The dialog edits the columns of this grid, identified by its stored name.
            var vm = new GridParamDlgViewModel(GridName, gridView, null);
            this.ShowDialog<GridParamDlgView>(vm, null);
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
        /// Set only through SetGridName, which Init calls.
        /// </summary>
        public RadGridView gridView { get; private set; }
        public string GridName { get; private set; }

        private void ExportData()
        {
            var helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }

        private ICommand _orderSelectCmd;

        /// <summary>
        /// 筛选查询命令
        /// </summary>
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
            // Passes the source list, not the displayed collection; the base OnCheckFilter does
            // nothing.
            OnCheckFilter(_listStockCommandInfos);
        }

        /// <summary>
        /// 成交比排序标志 null 不排序，true 升序， false 降序
        /// </summary>
        private bool? dealRatioSort = null;
        public bool? DealRatioSort
        {
            get { return dealRatioSort; }
            set
            {
                this.SetProperty(ref dealRatioSort, value, "DealRatioSort");
            }
        }

        /// <summary>
        /// 市值比排序标志 null 不排序，true 升序， false 降序
        /// </summary>
        private bool? marketValueRatioSort = null;
        public bool? MarketValueRatioSort
        {
            get { return marketValueRatioSort; }
            set
            {
                this.SetProperty(ref marketValueRatioSort, value, "MarketValueRatioSort");
            }
        }

        private ICommand sortByDealRatioCommand;
        /// <summary>
        /// 按成交比排序命令
        /// </summary>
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

        /// <summary>
        /// Clears the market-value flag first, so only one sort is active at a time. It then
        /// reorders the rows currently displayed, not the source list. For example, deal ratios
        /// 0.5, 0.2, 0.8 with DealRatioSort true become 0.2, 0.5, 0.8; false gives 0.8, 0.5, 0.2;
        /// null restores CommandID order.
        /// </summary>
        public virtual void DoSortAccountByDealRatio()
        {
            MarketValueRatioSort = null;

            if (true == DealRatioSort)
            {
                // A new collection is built rather than sorted in place, so the setter replaces
                // the bound instance and notifies the grid.
                StockCommandInfos = new ObservableCollection<AccountItem>(StockCommandInfos.OrderBy(p => p.DealRatio));
            }
            else if (false == DealRatioSort)
            {
                StockCommandInfos = new ObservableCollection<AccountItem>(StockCommandInfos.OrderByDescending(p => p.DealRatio));
            }
            else
            {
                StockCommandInfos = new ObservableCollection<AccountItem>(StockCommandInfos.OrderBy(p => p.CommandID));
            }
            OnPropertyChanged("StockCommandInfos");
        }

        private ICommand sortByMarketValueRatioCommand;
        /// <summary>
        /// 按市值比排序命令
        /// </summary>
        public ICommand SortByMarketValueRatioCommand
        {
            get
            {
                if (sortByMarketValueRatioCommand == null)
                {
                    sortByMarketValueRatioCommand = new DelegateCommand(DoSortAccountByMarketValueRatio);
                }
                return sortByMarketValueRatioCommand;
            }
        }

        /// <summary>
        /// Mirrors the deal-ratio sort, but keys on PosiNavRatio and clears DealRatioSort instead.
        /// </summary>
        private void DoSortAccountByMarketValueRatio()
        {
            DealRatioSort = null;

            if (true == MarketValueRatioSort)
            {
                StockCommandInfos = new ObservableCollection<AccountItem>(StockCommandInfos.OrderBy(p => p.PosiNavRatio));
            }
            else if (false == MarketValueRatioSort)
            {
                StockCommandInfos = new ObservableCollection<AccountItem>(StockCommandInfos.OrderByDescending(p => p.PosiNavRatio));
            }
            else
            {
                StockCommandInfos = new ObservableCollection<AccountItem>(StockCommandInfos.OrderBy(p => p.CommandID));
            }
            OnPropertyChanged("StockCommandInfos");
        }

        /// <summary>
        /// Rebuilds the displayed collection from the given list using whichever sort flag is set,
        /// with market value checked first. A null list leaves the current rows unchanged.
        /// </summary>
        protected void SortAccount(IList<AccountItem> listStockCommandInfos)
        {
            if (listStockCommandInfos == null)
            {
                return;
            }

            //第一优先级市值比排序
            if (true == MarketValueRatioSort)
            {
                // Each branch returns straight away, so only one ordering is ever applied.
                StockCommandInfos = new ObservableCollection<AccountItem>(listStockCommandInfos.OrderBy(p => p.PosiNavRatio));
                return;
            }
            else if (false == marketValueRatioSort)
            {
                StockCommandInfos = new ObservableCollection<AccountItem>(listStockCommandInfos.OrderByDescending(p => p.PosiNavRatio));
                return;
            }
            else
            {
                //第二优先级 成交比排序
                if (!marketValueRatioSort.HasValue && true == DealRatioSort)
                {
                    StockCommandInfos = new ObservableCollection<AccountItem>(listStockCommandInfos.OrderBy(p => p.DealRatio));
                    return;
                }
                else if (!marketValueRatioSort.HasValue && false == DealRatioSort)
                {
                    StockCommandInfos = new ObservableCollection<AccountItem>(listStockCommandInfos.OrderByDescending(p => p.DealRatio));
                    return;
                }
            }
            // Reached when both flags are null. It keeps the list's own order, unlike the sort
            // commands, which fall back to CommandID order.
            StockCommandInfos = new ObservableCollection<AccountItem>(listStockCommandInfos);
        }

        private ICommand allSelectedCommand;
        /// <summary>
        /// 列表选中命令
        /// </summary>
        public ICommand AllSelectedCommand
        {
            get
            {
                if (allSelectedCommand == null)
                {
                    allSelectedCommand = new DelegateCommand(DoAllSelectedCommand);
                }
                return allSelectedCommand;
            }
        }
            
        /// <summary>
        /// Copies IsAllSelected onto every row currently displayed; rows not in StockCommandInfos
        /// keep their selection.
        /// </summary>
        private void DoAllSelectedCommand()
        {
            foreach (AccountItem item in StockCommandInfos)
            {
                item.SetIsSelect(IsAllSelected);
            }
        }

        /// <summary>
        /// Order matters. The grid is bound first, saved settings are loaded next, and data
        /// subscriptions start last, once the view is set up.
        /// </summary>
        public virtual void Init(RadGridView gridView, string gridName)
        {
            SetGridName(gridName,gridView);
            LoadConfig();
            Subscribe();
        }

        public virtual void Subscribe()
        {
            // Both subscriptions use the exchange-group filter. The tokens are kept so UnSubscribe
            // can detach these exact handlers; the stop-work subscription that follows saves the
            // settings when work stops.
            AccountToken = DataChangedHelper.Subscribe<ExchGroupData>(FilterData.ExchGroup, AccountChanged);
            PosiToken = DataChangedHelper.Subscribe<StockPosiData>(FilterData.ExchGroup, PosiDataChanged);
            //注册强制保存配置的消息
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        public virtual void UnSubscribe()
        {
            DataChangedHelper.Unsubscribe<ExchGroupData>(AccountToken);
            DataChangedHelper.Unsubscribe<StockPosiData>(PosiToken);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
        }

        /// <summary>
        /// Extension point for filtering; the base version leaves the rows as they are.
        /// </summary>
        public virtual void OnCheckFilter(List<AccountItem> mList)
        {
        }

        /// <summary>
        /// Returns false for null arguments, a null data list or an empty list, so the handlers do
        /// nothing in those cases.
        /// </summary>
        private bool DatasValid<T>(DataChangedEventArgs<T> datas) where T : INotifyDataChanged
        {
            if (datas == null || datas.Datas == null || datas.Datas.Count == 0)
                return false;
            return true;
        }

        private void PosiDataChanged(DataChangedEventArgs<StockPosiData> datas)
        {
            if (DatasValid(datas))
            {
                // Row updates are queued on the work dispatcher under this plugin's ID.
                // AccountChanged updates rows directly in the calling context instead.
                WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
                {
                    // Each row takes the first incoming record whose product, exchange group,
                    // asset account and stock code all match. Rows with no match stay unchanged.
                    foreach (var account in StockCommandInfos)
                    {
                        //资金帐号改变时
                        var row = datas.Datas.FirstOrDefault(p => p.Account.Product.No == account.PdNo && p.Account.ExchGroup.No == account.ExchGroupNo && p.Account.AssetAccount.No == account.AssetAccoNo && p.codeNo==account.StockCodeNo);
                        if (row != null)
                        {
                            account.Update(row);
                        }
                    }
                });
            }
        }

        private void AccountChanged(DataChangedEventArgs<ExchGroupData> datas)
        {
            if (DatasValid(datas))
            {
                foreach (var account in StockCommandInfos)
                {
                    // Rows match on exchange group number and product number only, so every
                    // position row of that account takes the same net asset value.
                    var row = datas.Datas.FirstOrDefault(p => p.No == account.ExchGroupNo && p.PdNo == account.PdNo);
                    if (row != null)
                    {
                        account.Nav = row.NavAsset;
                        // Called after Nav is assigned so the ratio is computed from the new net
                        // asset value.
                        account.SetNavRatio();
                    }
                }
            }
        }

        /// <summary>
        /// 加载本地配置
        /// </summary>
        private void LoadConfig()
        {
            // Fills the config with the stored defaults for this config type before its values are
            // copied into the view.
            SetupTemplateHelper.LoadViewDefualtConfig(_localConfig, _configtype);

            if (null != _localConfig)
            {
                IsTradCancelCheck = _localConfig.IsCancel;
                // Only a DFKShowType of exactly 1 selects true; any other value selects false.
                CheckListOrDFK = _localConfig.DFKShowType == 1 ? true : false;
            }
        }

        /// <summary>
        /// 强制保存配置
        /// </summary>
        /// <param name="arg"></param>
        private void ForceToSave(StopWorkEventArg arg)
        {
            // Saves the settings when the stop-work event is published, even if UnInit never runs.
            SaveConfig();
        }

        /// <summary>
        /// 保存本地配置（撤销选择，已委托、多委和转托列表切换）
        /// </summary>
        private void SaveConfig()
        {
            if (null != _localConfig)
            {
                _localConfig.IsCancel = IsTradCancelCheck;
                _localConfig.DFKShowType = CheckListOrDFK ? 1 : 0;
                // Runs only after both fields are copied into the config, so the stored settings
                // match the current view state.
                SetupTemplateHelper.SaveViewDefualtConfig(_localConfig, _configtype);
            }
        }

        /// <summary>
        /// 注销
        /// </summary>
        public override void UnInit()
        {
            // The handlers are detached before saving, so no data callback changes rows while the
            // settings are written.
            base.UnInit();
            UnSubscribe();
            SaveConfig();
        }
    }
}
