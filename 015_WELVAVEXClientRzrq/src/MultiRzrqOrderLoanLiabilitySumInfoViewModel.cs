/*
 * Shows securities-lending liabilities that still have shares owed or returned, optionally limited
 * to the accounts picked elsewhere in the client. The constructor reads the link_hold setting and
 * loads the data centre's rows. It then subscribes to the row events and to the account-selection
 * and parameter-change broadcasts. Every path into the grid goes through FilterOrderInfo, which
 * reads _linkHold and the last account selection, so a change to either brings a full reload.
 * Double-clicking a row publishes its stock code with the ReturnStocks direction, and UnInit
 * removes all four subscriptions.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资融券融券待还汇总表
    /// </summary>
    public class MultiRzrqOrderLoanLiabilitySumInfoViewModel : LDWindowViewModel
    {
        private ObservableCollection<RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>();

        /// <summary>
        /// 融资融券融券待还汇总
        /// </summary>
        public ObservableCollection<RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get { return _LiabilitySumInfos; }
            set
            {
                this.SetProperty(ref _LiabilitySumInfos, value, () => LiabilitySumInfos);
            }
        }

        private RzrqLiabilitySumInfoModel _SelectedLiabilityInfo;

        /// <summary>
        /// 选中的融券待还汇总信息(融资融券)
        /// </summary>
        public RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set
            {
                this.SetProperty(ref _SelectedLiabilityInfo, value, () => SelectedLiabilityInfo);
            }
        }

        /// <summary>
        /// Decides whether the list follows the account selection. It is read from configuration
        /// under the link_hold key and refreshed by DoSetParam.
        /// </summary>
        private bool _linkHold;    //入参：是否持仓联动
        /// <summary>
        /// Starts as an empty argument object. Until the first selection event arrives, turning
        /// linking on yields an empty grid.
        /// </summary>
        private AccountSelectionChangedEventArgs _selectedAccountInfo = new AccountSelectionChangedEventArgs();

        string ParentName = "MultiRzrqOrderLoanLiabilitySumInfoView";

        public MultiRzrqOrderLoanLiabilitySumInfoViewModel()
        {
            // The setting is read before the first load because FilterOrderInfo consults it.
            _linkHold = ConfigCenter.Instance.GetConfigBool(ConfigType.GridMultiRzrqOrderLoanLiabilitySumInfo, "link_hold", _linkHold);
            GetLiabilitieInfos();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;

            EventAggregator.GetEvent<PubSubEvent<AccountSelectionChangedEventArgs>>().Subscribe(DoSelectAccountEvent);
            EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Subscribe(DoSetParam);
        }

        /// <summary>
        /// Removing the data-centre handlers stops the static singleton from keeping this view
        /// model alive and calling into it.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            EventAggregator.GetEvent<PubSubEvent<AccountSelectionChangedEventArgs>>().Unsubscribe(DoSelectAccountEvent);
            EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Unsubscribe(DoSetParam);

            base.UnInit();
        }

        /// <summary>
        /// The selection is stored even when linking is off, so switching linking on later filters
        /// by the latest choice. Only a linked list reloads at once.
        /// </summary>
        private void DoSelectAccountEvent(AccountSelectionChangedEventArgs args)
        {
            _selectedAccountInfo = args;
            if (_linkHold)
            {
                GetLiabilitieInfos();
            }
        }

        /// <summary>
        /// Any parameter change re-reads link_hold. oldValue holds the value just read, and a
        /// reload happens only when it differs from the current flag, so unrelated setting changes
        /// leave the grid alone.
        /// </summary>
        private void DoSetParam(OnParamChangedEventArgs args)
        {
            bool oldValue = ConfigCenter.Instance.GetConfigBool(ConfigType.GridMultiRzrqOrderLoanLiabilitySumInfo, "link_hold", _linkHold);
            if (oldValue != _linkHold)
            {
                _linkHold = oldValue;
                GetLiabilitieInfos();
            }
        }

        /// <summary>
        /// Each row is merged in its own dispatcher call, one after another in delivery order.
        /// </summary>
        void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            foreach (var item in obj)
            {
                Dispatcher.Invoke(() => UpdateRzrqPosiLiabilityInfo(item));
            }
        }

        void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            if (obj != null)
            {
                Dispatcher.Invoke(() => UpdateRzrqPosiLiabilityInfo(obj));
            }
        }


        /// <summary>
        /// Same merge as the liability summary, but the handlers invoke it synchronously. The
        /// data-centre thread waits until the grid collection has changed.
        /// </summary>
        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            // Matches on the same six fields as the liability summary: account, exchange group,
            // product, debt type, exchange and stock code.
            var info = LiabilitySumInfos.FirstOrDefault(o => o.AccountNo == item.asset_acco_no && o.ExchangeGroupNo == item.exch_group_no && o.ProductNo == item.pd_no && o.LiabilityType == item.debt_type && o.ExchangeNo == item.exch_no && o.StockCodeNo == item.stock_code_no);

            if (info != null)
            {
                // A matched row that now fails the filter, such as one with nothing owed and
                // nothing returned, is removed rather than updated.
                if (FilterOrderInfo(item))
                {
                    info.Update(item);
                }
                else
                {
                    LiabilitySumInfos.Remove(info);
                }
            }
            else
            {
                if (FilterOrderInfo(item))
                {
                    info = new RzrqLiabilitySumInfoModel(item);
                    LiabilitySumInfos.Add(info);
                }

            }
        }

        /// <summary>
        /// Rebuilds from the data centre's rows and swaps in the collection in one synchronous
        /// dispatcher call, so the grid is complete when the method returns.
        /// </summary>
        private void GetLiabilitieInfos()
        {
            var infos = new List<RzrqLiabilitySumInfoModel>();
            LiabilitySumInfos.Clear();
            // With linking on and no account chosen, the method stops after clearing and leaves
            // the grid empty. FilterOrderInfo repeats this check for rows that arrive later.
            if (_linkHold)
            {
                if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null || _selectedAccountInfo.AccountInfoList.Count == 0)
                {
                    return;
                }
            }

            var LiabilitySumInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo();

            foreach (var orderInfo in LiabilitySumInfo)
            {
                if (!FilterOrderInfo(orderInfo))
                {
                    continue;
                }
                var o = new RzrqLiabilitySumInfoModel(orderInfo);
                infos.Add(o);
            }

            Dispatcher.Invoke(() => LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>(infos));
        }

        private bool FilterOrderInfo(RzrqPosiLiabilityInfoModel orderInfo)
        {
            //负债类型：‘1’ 融资负债，‘2’ 融券负债

            if (orderInfo.debt_type == 1) return false;

            // A row is hidden only when its net quantity and its returned quantity are both zero.
            // Example: current 500, returned 0, short sales 0 and returned by trade 500 give a net
            // of 0, but the 500 returned keeps the row visible.
            if (orderInfo.curr_debt_qty - orderInfo.debt_return_qty + orderInfo.debt_loan_sell_strike_qty - orderInfo.loan_return_strike_qty == 0 && orderInfo.loan_return_strike_qty == 0) return false;

            // When linked, a row must belong to a selected account, matched on asset account,
            // exchange group and product.
            if (_linkHold)
            {
                if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null || _selectedAccountInfo.AccountInfoList.Count == 0)
                {
                    return false;
                }
                var account = _selectedAccountInfo.AccountInfoList.FirstOrDefault(p => p.AssetAccoNo == orderInfo.asset_acco_no && p.Exch_group_No == orderInfo.exch_group_no && p.Product_No == orderInfo.pd_no);
                if (account == null)
                {
                    return false;
                }
            }

            return true;
        }

        #region Grid
        private Telerik.Windows.Controls.RadGridView gridView = null;

        /// <summary>
        /// Stores the grid that the column dialog and the export use, and sets up its columns under
        /// ParentName.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;

            GridFieldManager.InitGridField(ParentName, gridView);
        }

        ICommand customColumnsCommand = null;

        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            var p = new GridParamDlgViewModel(ParentName, gridView);
            base.ShowDialog<GridParamDlgView>(p);
        }

        ICommand _exportDataCommand = null;

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                    _exportDataCommand = new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }
        private void ExportData()
        {
            var helper = new GridViewExportHelper();
            helper.Export(gridView,this); ;
        }
        #endregion

        #region

        ICommand _OrderSelectCmd = null;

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

        /// <summary>
        /// Refilters against the current link setting and account selection.
        /// </summary>
        private void DoOrderSelect()
        {
            GetLiabilitieInfos();
        }

        #endregion

        #region 双击选中

        ICommand _DBOrderInfoCommand = null;

        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (_DBOrderInfoCommand == null)
                {
                    _DBOrderInfoCommand = new DelegateCommand<object>(DoubleClickSelected);
                }
                return _DBOrderInfoCommand;
            }
        }

        /// <summary>
        /// Ignores null and any parameter that is not a liability row.
        /// </summary>
        private void DoubleClickSelected(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var p = obj as RzrqLiabilitySumInfoModel;
            if (p == null)
            {
                return;
            }

            // The published arguments carry the row's stock code with the ReturnStocks direction,
            // IsCheckByCode false and client type Other.
            var arg = new DoubleClickStockPositionEventArgs();

            arg.StockCodeNo = p.StockCodeNo;
            arg.IsCheckByCode = false;
            arg.Dir = WELVAVEX.Client.Commom.EventArgs.RzrqDir.ReturnStocks;
            arg.ClientType = Client.Commom.Enums.ClientType.Other;

            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Publish(arg);

        }
        #endregion

        #region 函数

        /// <summary>
        /// Only asks the data centre to query again. The grid changes only through the subscribed
        /// handlers or a reload.
        /// </summary>
        public void RefreshInfos()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }

        #endregion
    }

}
