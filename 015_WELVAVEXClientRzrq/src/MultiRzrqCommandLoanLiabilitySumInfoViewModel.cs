/*
 * Keeps a list of securities-lending liability rows for the multi-account command window, taken
 * from the trading data center's held liabilities and kept current by its received and update
 * events. The constructor subscribes to those two events and to account-selection events and then
 * loads; UnInit must remove the same three subscriptions. Full loads and single-row updates share
 * FilterOrderInfo. When the link_hold setting is on, both also limit rows to the command accounts
 * held by LinkHoldAccountDataCenter. The event handlers queue their row changes on the dispatcher,
 * and the commands cover column setup, export, reload and a double-click that publishes the row's
 * stock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.RzrqMessageBox;

namespace WELVAVEX.Client.Rzrq
{
    public class MultiRzrqCommandLoanLiabilitySumInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// The grid binds to the property, not this instance. GetLiabilitieInfos swaps in a new
        /// collection through the setter, so a caller holding the old reference would stop seeing
        /// rows.
        /// </summary>
        private ObservableCollection<RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>();

        public ObservableCollection<RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get { return _LiabilitySumInfos; }
            set { SetProperty(ref _LiabilitySumInfos, value, "LiabilitySumInfos"); }
        }

        private RzrqLiabilitySumInfoModel _SelectedLiabilityInfo;
        public RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref _SelectedLiabilityInfo, value, "SelectedLiabilityInfo"); }
        }
        /// <summary>
        /// Cached copy of the link_hold setting. It is read again on every full load and on every
        /// newly arriving row, so nothing else needs to refresh it.
        /// </summary>
        bool LinkHold;
        /// <summary>
        /// Snapshot of the linked command accounts. In linked mode GetLiabilitieInfos overwrites it
        /// with the data center's current selection before filtering.
        /// </summary>
        private SelectRzrqAccountEventArgs SelectedAccountInfo = new SelectRzrqAccountEventArgs();
        public MultiRzrqCommandLoanLiabilitySumInfoViewModel()
        {            
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            // Account selections reach this view through this event, for example the one
            // MultiRzrqCommandViewModel.GroupSetAccounts publishes on its first load when
            // link_hold is on.
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs>>().Subscribe(this.DoSelectAccountEvent);
            // The initial load uses liabilities the data center already holds and sends no query.
            GetLiabilitieInfos();
        }

        public override void UnInit()
        {
            // The data center is reached through a shared instance, so its event lists keep this
            // view model reachable and updating until these handlers are removed.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs>>().Unsubscribe(this.DoSelectAccountEvent);
            base.UnInit();
        }
        private void DoSelectAccountEvent(SelectRzrqAccountEventArgs arg)
        {
            if (arg == null) return;
            // Only command-type account selections are handled. A selection flagged IsNotLinkHold
            // keeps the previous account snapshot but still reloads.
            if (!arg.ISCommand) return;
            if (!arg.IsNotLinkHold)
            {
                SelectedAccountInfo = LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount;
            }
            // A full reload runs even when the snapshot was kept, so the list always reflects the
            // current link_hold setting.
            GetLiabilitieInfos();
        }


        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            // Each item of a received batch goes through the same match-and-filter path as a
            // single update. The whole batch runs in one queued UI call.
            Dispatcher.BeginInvoke(() =>
            {
                foreach (RzrqPosiLiabilityInfoModel posi in obj)
                {
                    UpdateRzrqPosiLiabilityInfo(posi);
                }
            }, "InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied");
        }

        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            if (obj != null) Dispatcher.BeginInvoke(() => { UpdateRzrqPosiLiabilityInfo(obj); }, "InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate");
        }

        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            // Rows enter the list only after passing FilterOrderInfo, so financing rows are never
            // present and a match is always a non-financing debt.
            RzrqLiabilitySumInfoModel info = LiabilitySumInfos.FirstOrDefault(o =>
            {
                return o.AccountNo == item.asset_acco_no && o.ExchangeGroupNo == item.exch_group_no && o.ProductNo == item.pd_no && o.LiabilityType == (RzrqType)item.debt_type && o.ExchangeNo == item.exch_no && o.StockCodeNo == item.stock_code_no;
            });
            if (info != null)
            {
                if (FilterOrderInfo(item))
                {
                    info.Update(item);
                }
                else
                {
                    // A row is removed once it no longer passes the filter, for example when its
                    // remaining lending quantity reaches zero or its account stops counting in
                    // statistics.
                    LiabilitySumInfos.Remove(info);
                }
            }
            else
            {
                if (FilterOrderInfo(item))
                {
                    // The row is built before the linked-account check because that check compares
                    // its account, exchange group and product. A rejected row is discarded.
                    info = new RzrqLiabilitySumInfoModel(item);
                    // link_hold is re-read for every new row, so switching the setting affects
                    // incoming rows without reloading the window.
                    LinkHold = ConfigCenter.Instance.GetConfigBool(ConfigType.RZRQ_COMMAND_WT_CONFIG, "link_hold", false);
                    // In linked mode, a new row is added only when a command stock account is
                    // selected, as in GetLiabilitieInfos, and its account, exchange group and
                    // product are among the selected command accounts. The stock is not part of
                    // this match.
                    if (LinkHold && (!LinkHoldAccountDataCenter.Instance.RzrqCommStockAccount || !LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount.AccountInfo.Exists(p => p.AssetAccoNo == info.AccountNo && p.Exch_group_No == info.ExchangeGroupNo && p.Product_No == info.ProductNo)))
                    {
                        // When the row's account is not in the linked selection, it is dropped
                        // without being added.
                        return;
                    }
                    LiabilitySumInfos.Add(info);
                }
            }
        }

        private void GetLiabilitieInfos()
        {
            //多单委负债-联动账户
            LinkHold = ConfigCenter.Instance.GetConfigBool(ConfigType.RZRQ_COMMAND_WT_CONFIG, "link_hold", false);
            //多单委负债
            List<RzrqLiabilitySumInfoModel> infos = new List<RzrqLiabilitySumInfoModel>();
            // This clears at once, while the final list is applied later through the queued
            // dispatcher call.
            LiabilitySumInfos.Clear();
            // GetRzrqPosiLiabilityInfo returns data held locally, so this reload reapplies filters
            // without a server round trip.
            foreach (var item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo())
            {
                if (!FilterOrderInfo(item)) continue;
                RzrqLiabilitySumInfoModel info = new RzrqLiabilitySumInfoModel(item);                
                infos.Add(info);
            }
            if (LinkHold)
            {
                // When no command stock account is selected in linked mode, the list is emptied
                // synchronously and nothing is shown.
                if (!LinkHoldAccountDataCenter.Instance.RzrqCommStockAccount)
                {
                    // Invoke runs synchronously here, unlike the BeginInvoke at the end. The
                    // return skips that queued replacement, so filtered rows from this call are
                    // never shown.
                    Dispatcher.Invoke(() =>
                    {
                        LiabilitySumInfos.Clear();
                    }, "GetLiabilitieInfos");
                    return;
                }
                SelectedAccountInfo = LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount;                
                // Marks the stored snapshot as taken from the linked selection.
                SelectedAccountInfo.IsNotLinkHold = false;
                //只添加多单委负债
                infos = infos.Where(pos =>
                {
                    // An account matches on account number, exchange group and product together.
                    // The stock code is ignored, so every stock of a selected account stays in the
                    // list.
                    return SelectedAccountInfo.AccountInfo.FirstOrDefault(p => p.AssetAccoNo == pos.AccountNo && p.Exch_group_No == pos.ExchangeGroupNo && p.Product_No == pos.ProductNo) != null;
                }).ToList();
            }
            // Replacing the collection in one step makes the grid rebind once instead of receiving
            // one notification per row.
            Dispatcher.BeginInvoke(() => { LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>(infos); }, "GetLiabilitieInfos");
        }        

        /// <summary>
        /// Hides financing debts, accounts excluded from statistics, and lending rows with nothing
        /// left. For example, 500 - 500 + 0 - 0 = 0 with loan_return_strike_qty 0 is hidden. 600 -
        /// 0 + 0 - 600 = 0 stays shown because loan_return_strike_qty is 600. Amounts are not
        /// checked.
        /// </summary>
        private bool FilterOrderInfo(RzrqPosiLiabilityInfoModel orderInfo)
        {
            // Accounts whose CanStatistics flag is off are hidden. Debts whose account is not
            // found still pass this check.
            var account = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.FindAsset(orderInfo.asset_acco_no);
            if(account != null)
            {
                if (!account.CanStatistics) return false;
            }
            //仅展示融券负债
            if (orderInfo.debt_type == ((int)RzrqType.Fin))
            {
                // Only the financing type is excluded. Every other debt_type value passes this
                // step.
                return false;
            }
            //分组合并 没有剩余无需展示
            if (orderInfo.curr_debt_qty - orderInfo.debt_return_qty + orderInfo.debt_loan_sell_strike_qty - orderInfo.loan_return_strike_qty == 0 &&
                orderInfo.loan_return_strike_qty == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set by SetRadGridView from the view's constructor. The column and export commands use it
        /// and assume it has been set.
        /// </summary>
        RadGridView gridView;
        /// <summary>
        /// GridFieldManager stores the column layout under this key. The custom-column dialog is
        /// given the same key so it edits that layout.
        /// </summary>
        string ParentName = "MultiRzrqCommandLoanLiabilitySumInfoView";
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField(ParentName, this.gridView);
        }

        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (this.customColumnsCommand == null)
                {
                    this.customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return this.customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            GridParamDlgViewModel bvm = new GridParamDlgViewModel(ParentName, this.gridView);
            this.ShowDialog<GridParamDlgView>(bvm);
        }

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

        void ExportData()
        {
            GridViewExportHelper exphelper = new GridViewExportHelper();
            exphelper.Export(gridView, this);
        }

        ICommand _OrderSelectCmd;
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_OrderSelectCmd == null)
                {
                    _OrderSelectCmd = new DelegateCommand(DoOrderSelect);
                }
                return _OrderSelectCmd;
            }
        }

        private void DoOrderSelect()
        {
            // Reloads from held data and rereads link_hold. Use RefreshInfos to fetch new data
            // from the server.
            GetLiabilitieInfos();
        }

        ICommand _DBOrderInfoCommand;
        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (_DBOrderInfoCommand == null)
                {
                    // The generic form passes the command parameter, the double-clicked row, to
                    // DoubleClickSelected.
                    _DBOrderInfoCommand = new DelegateCommand<object>(DoubleClickSelected);
                }
                return _DBOrderInfoCommand;
            }
        }
 
        private void DoubleClickSelected(object obj)
        {
            // Arguments that are not a liability row are ignored.
            if (obj == null) { return; }
            RzrqLiabilitySumInfoModel _obj = obj as RzrqLiabilitySumInfoModel;
            if (_obj == null) { return; }
            // Only the stock code is sent, flagged as not checked by code and as coming from the
            // margin order client. Subscribers elsewhere decide what opening the stock means.
            var e = new DoubleClickStockPositionEventArgs();
            e.StockCodeNo = _obj.StockCodeNo;
            e.IsCheckByCode = false;
            e.ClientType = ClientType.RzrqWeituo;
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.DoubleClickStockPositionEventArgs>>().Publish(e);           
        }

        public void RefreshInfos()
        {
            // This only asks the data center to query again. Results arrive through the received
            // event and are merged into existing rows. Rows missing from the results are left in
            // place.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }
    }
}
