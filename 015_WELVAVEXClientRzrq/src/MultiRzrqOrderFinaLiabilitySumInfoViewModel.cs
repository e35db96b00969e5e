/*
 * Keeps a grid-bound list of financing liability summary rows in step with the trading data
 * center. Rows are filtered by debt type and remaining amount and, when account linking is on, by
 * the accounts selected elsewhere. The constructor builds the list once, then subscribes to the
 * data center's bulk and single-row pushes and to account-selection and parameter-change events,
 * all of which UnInit detaches. GetLiabilitieInfos rebuilds the whole collection, while
 * UpdateRzrqPosiLiabilityInfo edits one row in place; both go through FilterOrderInfo, so a row
 * that stops passing it is removed on its next push.
 */
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace WELVAVEX.Client.Rzrq
{
    public class MultiRzrqOrderFinaLiabilitySumInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Edited in place by pushed updates, but replaced by a new instance through the setter on
        /// every full rebuild.
        /// </summary>
        ObservableCollection<RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>();

        public ObservableCollection<RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get
            {
                return _LiabilitySumInfos;
            }
            set
            {
                SetProperty(ref _LiabilitySumInfos, value);
            }
        }

        private RzrqLiabilitySumInfoModel _SelectedLiabilityInfo;
        public RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set
            {
                SetProperty(ref _SelectedLiabilityInfo, value);
            }
        }

        /// <summary>
        /// Starts as an empty args object rather than null, so before any selection event the
        /// AccountInfoList null and empty checks decide what shows.
        /// </summary>
        AccountSelectionChangedEventArgs _selectedAccountInfo = new AccountSelectionChangedEventArgs();

        /// <summary>
        /// When true, only rows belonging to the selected accounts are kept, and a missing
        /// selection shows nothing.
        /// </summary>
        bool _linkHold;
        public MultiRzrqOrderFinaLiabilitySumInfoViewModel()
        {
            // The field's current value, false at this point, is passed as the fallback argument.
            _linkHold = ConfigCenter.Instance.GetConfigBool(ConfigType.Option, "link_hold", _linkHold);

            GetLiabilitieInfos();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            EventAggregator.GetEvent<PubSubEvent<AccountSelectionChangedEventArgs>>().Subscribe(DoSelectAccountEvent);
            EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Subscribe(DoSetParam);
        }

        /// <summary>
        /// The data center is reached through a static instance, so without these removals it would
        /// keep calling into this view model after the view closes.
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
        /// The selection is stored even when linking is off, so turning linking on later through
        /// DoSetParam filters against the latest selection.
        /// </summary>
        void DoSelectAccountEvent(AccountSelectionChangedEventArgs args)
        {
            _selectedAccountInfo = args;
            if (_linkHold)
            {
                GetLiabilitieInfos();
            }
        }

        /// <summary>
        /// Rebuilds only when link_hold actually changed value; any other parameter change is
        /// ignored here.
        /// </summary>
        void DoSetParam(OnParamChangedEventArgs args)
        {
            var linkhold =  ConfigCenter.Instance.GetConfigBool(ConfigType.Option, "link_hold", _linkHold);
            if (linkhold != _linkHold)
            {
                _linkHold = linkhold;

                GetLiabilitieInfos();
            }
        }

        void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            foreach (var item in obj)
            {
                UpdateRzrqPosiLiabilityInfo(item);
            }
        }

        void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            if (obj != null)
            {
                UpdateRzrqPosiLiabilityInfo(obj);
            }
        }

        /// <summary>
        /// A pushed row that matches an existing row is updated, or removed if it no longer passes
        /// the filter; an unmatched row that passes is appended. For example, a row whose remaining
        /// amount reaches zero is dropped on that push.
        /// </summary>
        void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            // The lookup, update, add and remove all run together through the dispatcher, so
            // they never overlap a change made to the collection on the UI thread.
            Dispatcher.Invoke(() =>
            {
            // A row is identified by all six fields together, so two rows that differ only in
            // stock code stay separate.
            var info = LiabilitySumInfos.FirstOrDefault(o => o.AccountNo == item.asset_acco_no &&
                                                                                  o.ExchangeGroupNo == item.exch_group_no &&
                                                                                  o.ProductNo == item.pd_no &&
                                                                                  o.LiabilityType == item.debt_type &&
                                                                                  o.ExchangeNo == item.exch_no &&
                                                                                  o.StockCodeNo == item.stock_code_no);
            if (info != null)
            {
                if (FilterOrderInfo(item))
                {
                    // The row is updated in place, on the same dispatcher pass as the add and
                    // remove.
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
            }, "UpdateRzrqPosiLiabilityInfo");
        }

        /// <summary>
        /// Clears the current rows, stops there if linking is on with no accounts selected, and
        /// otherwise filters a fresh data center snapshot into a new collection.
        /// </summary>
        void GetLiabilitieInfos()
        {
            List<RzrqLiabilitySumInfoModel> infos = new List<RzrqLiabilitySumInfoModel>();
            // Clearing happens before the early return, so an empty selection under linking leaves
            // the grid empty.
            LiabilitySumInfos.Clear();

            if (_linkHold)
            {
                if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null || _selectedAccountInfo.AccountInfoList.Count == 0)
                {
                    return;
                }
            }

            var liabilitysInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo();
            foreach (var o in liabilitysInfo)
            {
                if (FilterOrderInfo(o))
                {
                    RzrqLiabilitySumInfoModel item = new RzrqLiabilitySumInfoModel(o);
                    infos.Add(item);
                }

            }

            // The whole list is swapped in one assignment through the property setter instead of
            // adding the rows one at a time.
            Dispatcher.Invoke(() => { LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>(infos); },"GetLiabilitieInfos");
        }

        bool FilterOrderInfo(RzrqPosiLiabilityInfoModel orderInfo)
        {
            // Debt type 2 rows never appear in this summary.
            if (orderInfo.debt_type == 2)
            {
                return  false;
            }
            // Example: 1000 current debt, 200 returned, 0 bought, 800 return strike gives 0; the
            // row is still kept because the return strike is not 0.
            var ff = orderInfo.curr_debt_amt
                - orderInfo.debt_return_amt
                + orderInfo.debt_fina_buy_strike_amt
                - orderInfo.fina_return_strike_amt;

            // A row is dropped only when both the net amount and the return strike are zero.
            if (ff == 0
                && orderInfo.fina_return_strike_amt == 0)
            {
                return false;
            }

            if (_linkHold)
            {
                if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null || _selectedAccountInfo.AccountInfoList.Count == 0)
                {
                    return false;
                }

                // An account matches on asset account, exchange group and product together.
                if (_selectedAccountInfo.AccountInfoList.FirstOrDefault(p => p.AssetAccoNo == orderInfo.asset_acco_no && p.Exch_group_No == orderInfo.exch_group_no && p.Product_No == orderInfo.pd_no) == null)
                {
                    return false;
                }
            }

            return true;
        }

        string ParentName = "MultiRzrqOrderFinaLiabilitySumInfoView";

        RadGridView gridView;
        /// <summary>
        /// gridView stays null until this is called, and the column and export commands pass it on
        /// as is.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField(ParentName, gridView);

        }        

        ICommand customColumnsCommand;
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
        void DoCustomColumn()
        {
            GridParamDlgViewModel dlgViewModel = new GridParamDlgViewModel(ParentName, gridView);
            ShowDialog<GridParamDlgView>(dlgViewModel);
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
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);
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

        void DoOrderSelect()
        {
            GetLiabilitieInfos();
        }

        ICommand _DBOrderInfoCommand;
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
        /// 双击，最新价弹出盘口查价
        /// </summary>
        /// <param name="obj"></param>
        private void DoubleClickSelected(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var item = obj as RzrqLiabilitySumInfoModel;

            if (item == null)
            {
                return;
            }

            // Summary rows always publish the compensate direction, with IsCheckByCode false.
            DoubleClickStockPositionEventArgs arg = new DoubleClickStockPositionEventArgs();
            arg.StockCodeNo = item.StockCodeNo;
            arg.IsCheckByCode = false;
            arg.Dir = RzrqDir.DirCompensate;
            arg.ClientType = ClientType.RzrqTrader;
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Publish(arg);
        }

        /// <summary>
        /// This only issues the query and does not touch LiabilitySumInfos itself.
        /// </summary>
        public void RefreshInfos()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }
    }
}
