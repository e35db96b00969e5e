/*
 * Builds the grid rows for one debt type from the position records in PosiDC.Ins.RzrqPosi. GetInfo
 * queues work on the plugin's work dispatcher, runs each record through Filter, wraps each
 * survivor in an RzrqPosiInfo, and then replaces InfoList on the UI dispatcher. The _linkHold flag
 * is read from config at construction and re-read when parameters change. When it is set, rows are
 * limited to the accounts in the last AccountSelectionChangedEventArgs received, and the list is
 * cleared if none are selected. Double-clicking a row publishes a stock-position event carrying
 * the row's code and a direction taken from the view's debt type.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Enums;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GridViewPlugin.MarginDebt;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace WELVAVEX.Client.GridViewPlugin.MarginDebt
{
    /// <summary>
    /// The debt type passed to the constructor is fixed for the instance's life, so one instance
    /// only ever shows records of that one type.
    /// </summary>
    public class LDMarginDebtInfoViewModel : BaseGridViewModelEx<RzrqPosiInfo, WELVAVEX.Client.DataCenter.Data.RzrqPosiData>
    {
        /// <summary>
        /// When true, rows are limited to the accounts in _selectedAccountInfo; kept in sync with
        /// the "link_hold" config entry.
        /// </summary>
        private bool _linkHold = false;
        /// <summary>
        /// Starts as an empty args object rather than null, so before any selection event arrives
        /// the checks see an empty account list.
        /// </summary>
        private AccountSelectionChangedEventArgs _selectedAccountInfo = new AccountSelectionChangedEventArgs();
        private int _DebtType = 1; // 1:融资 2:融券

        public LDMarginDebtInfoViewModel(BaseGridViewModelInitParam param, int debtType)
            : base(param)
        {
            _DebtType = debtType;
            // The field's current value, false, serves as the default when no link_hold entry
            // exists.
            _linkHold = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "link_hold", _linkHold);
        }

        public override void GetInfo()
        {
            // The scan runs off the UI thread; only the clear or the final list assignment is
            // marshalled through Dispatcher.Invoke.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (_linkHold)
                {
                    if (_selectedAccountInfo == null ||
                        _selectedAccountInfo.AccountInfoList == null ||
                        _selectedAccountInfo.AccountInfoList.Count == 0)
                    {
                        // With link on and nothing selected, Filter would reject every record
                        // anyway, so this skips the scan and empties the existing list in place.
                        Dispatcher.Invoke(() =>
                        {
                            this.InfoList.Clear();
                        }, "GetInfo");
                        return;
                    }
                }
                List<RzrqPosiInfo> infos = new List<RzrqPosiInfo>();
                foreach (var items in PosiDC.Ins.RzrqPosi.FindAll(p => Filter(p)))
                {
                    if (Filter(items))
                    {
                        RzrqPosiInfo info = new RzrqPosiInfo();
                        info.Create(items);
                        infos.Add(info);
                    }
                }
                Dispatcher.Invoke(() =>
                {
                    // A new collection replaces the old one wholesale, so rows that no longer pass
                    // Filter disappear without per-row removal.
                    InfoList = new ObservableCollectionEx<RzrqPosiInfo>(infos);
                }, "GetInfo");
            });
        }

        protected override bool Filter(WELVAVEX.Client.DataCenter.Data.RzrqPosiData data)
        {
            // Only a found asset record marked not countable hides the row; if no asset record is
            // found, the row is not excluded here.
            var assetData = AccountDC.Ins.FindAsset(data.Account.AssetAccount.No);
            if (assetData != null && !assetData.CanStatistics)
            {
                return false;
            }

            if (data.DebtType != _DebtType)
            {
                return false;
            }

            // Net unreturned interest, e.g. previous 10 minus returned 4 plus today's 3 minus
            // returned 9 gives 0.
            double int_d = data.PreInterestAmt - data.PreRetInterest + data.TodayInterestAmt - data.TodayRetInterest;
            // A type 1 record is dropped only when debt amount, return strike amount and net
            // interest are all zero, so type 1 with DebtAmt 0, FinaReturnStrikeAmt 0 and int_d 5
            // still shows; a type 2 record needs both quantities zero.
            if ((_DebtType == 1 && data.DebtAmt == 0 && data.FinaReturnStrikeAmt == 0 && int_d == 0) || 
                (_DebtType == 2 && data.DebtQty == 0 && data.LoanReturnStrikeQty == 0))
            {
                return false;
            }

            if (_linkHold)
            {
                if (_selectedAccountInfo == null ||
                    _selectedAccountInfo.AccountInfoList == null ||
                    _selectedAccountInfo.AccountInfoList.Count == 0)
                {
                    return false;
                }
                // A record matches a selected entry only when asset account, exchange group and
                // product numbers all agree.
                if (_selectedAccountInfo.AccountInfoList.FirstOrDefault(p => p.AssetAccoNo == data.Account.AssetAccount.No &&
                                                                             p.Exch_group_No == data.Account.ExchGroup.No &&
                                                                             p.Product_No == data.Account.Product.No) == null)
                {
                    return false;
                }
            }
            return base.Filter(data);
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            Subscribe<AccountSelectionChangedEventArgs>(DoSelectAccountEvent);
            Subscribe<OnParamChangedEventArgs>(DoSetParam);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            Unsubscribe<AccountSelectionChangedEventArgs>(DoSelectAccountEvent);
            Unsubscribe<OnParamChangedEventArgs>(DoSetParam);
        }

        private void DoSelectAccountEvent(AccountSelectionChangedEventArgs args)
        {
            // The selection is stored even with link off, so turning link on later filters by the
            // latest selection without waiting for another event.
            _selectedAccountInfo = args;
            if (_linkHold)
            {
                GetInfo();
            }
        }

        private void DoSetParam(OnParamChangedEventArgs args)
        {
            // Only link_hold is re-read, and the list is rebuilt only when its value actually
            // changes.
            bool tmpLinkHold = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "link_hold", _linkHold);
            if (tmpLinkHold != _linkHold)
            {
                _linkHold = tmpLinkHold;
                GetInfo();
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            PosiDC.Ins.RzrqPosi.Refresh();
        }

        protected override void DoubleClickSelected(object obj)
        {
            if (obj == null) return;

            var info = obj as RzrqPosiInfo;
            if (info == null) return;

            var evt = new DoubleClickStockPositionEventArgs();
            evt.StockCodeNo = info.StockCodeNo;
            evt.IsCheckByCode = false;
            // Direction follows the view's debt type, not the row, since every row here shares
            // that type.
            evt.Dir = _DebtType == 1 ? RzrqDir.Fina : RzrqDir.Loan;
            evt.ClientType = this._clientType;
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Publish(evt);
        }
    }
}
