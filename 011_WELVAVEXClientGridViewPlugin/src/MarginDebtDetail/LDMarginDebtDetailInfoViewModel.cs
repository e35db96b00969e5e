/*
 * Builds grid rows from PosiDC.Ins.RzrqDetailPosi records of both debt types, each type shown or
 * hidden by the IsFina and IsLoan toggles. Those toggles are loaded from LocalConfig in Init and
 * written back in UnInit, so they survive reopening the view. As in the margin debt list, GetInfo
 * filters on a work dispatcher and swaps InfoList on the UI dispatcher. The link_hold setting and
 * the last received account selection restrict rows to the selected accounts. Changing a toggle
 * does not re-filter by itself; the check-status command calls GetInfo so the new toggle values
 * take effect.
 */
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Enums;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GridViewPlugin.MarginDebtDetail;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Client.GridViewPlugin.MarginDebtDetail
{
    public class LDMarginDebtDetailInfoViewModel : BaseGridViewModelEx<RzrqPosiDetailInfo, WELVAVEX.Client.DataCenter.Data.RzrqDetailPosiData>
    {
        private bool _isFina = false;
        /// <summary>
        /// When false, records with DebtType 1 are hidden on the next GetInfo; the setter itself
        /// does not rebuild the list.
        /// </summary>
        public bool IsFina
        {
            get { return _isFina; }
            set { SetProperty(ref _isFina, value); }
        }

        private bool _isLoan = false;
        /// <summary>
        /// When false, records with DebtType 2 are hidden on the next GetInfo.
        /// </summary>
        public bool IsLoan
        {
            get { return _isLoan; }
            set { SetProperty(ref _isLoan, value); }
        }

        private bool _linkHold = false;
        /// <summary>
        /// Starts empty rather than null, so with link on and no selection yet, GetInfo clears the
        /// list.
        /// </summary>
        private AccountSelectionChangedEventArgs _selectedAccountInfo = new AccountSelectionChangedEventArgs();

        public LDMarginDebtDetailInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
            _linkHold = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "link_hold", _linkHold);
        }

        public override void Init()
        {
            base.Init();
            // The toggles are restored after base.Init, so Filter sees the stored choices from the
            // first GetInfo that runs after this point.
            this.IsFina = LocalConfig.IsFina;
            this.IsLoan = LocalConfig.IsLoan;
        }

        public override void UnInit()
        {
            // Saved before base.UnInit so the next Init of this view restores the same choices.
            LocalConfig.IsFina = this.IsFina;
            LocalConfig.IsLoan = this.IsLoan;

            base.UnInit();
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

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (_linkHold)
                {
                    if (_selectedAccountInfo == null ||
                        _selectedAccountInfo.AccountInfoList == null ||
                        _selectedAccountInfo.AccountInfoList.Count == 0)
                    {
                        // With link on and no accounts selected, no record could pass Filter, so
                        // the list is emptied in place and the scan is skipped.
                        Dispatcher.Invoke(() =>
                        {
                            this.InfoList.Clear();
                        }, "GetInfo");
                        return;
                    }
                }
                List<RzrqPosiDetailInfo> infos = new List<RzrqPosiDetailInfo>();
                foreach (var items in PosiDC.Ins.RzrqDetailPosi.FindAll(p => Filter(p)))
                {
                    if (Filter(items))
                    {
                        RzrqPosiDetailInfo info = new RzrqPosiDetailInfo();
                        info.Create(items);
                        infos.Add(info);
                    }
                }
                Dispatcher.Invoke(() =>
                {
                    // A fresh collection replaces the old one in one assignment on the UI thread.
                    InfoList = new ObservableCollectionEx<RzrqPosiDetailInfo>(infos);
                }, "GetInfo");
            });
        }

        //--资产账户不统计不显示
        //--不显示融资合约
        //--不显示融券合约
        //--显示账户合约
        protected override bool Filter(WELVAVEX.Client.DataCenter.Data.RzrqDetailPosiData data)
        {
            var assetData = AccountDC.Ins.FindAsset(data.Account.AssetAccount.No);
            if (assetData != null && !assetData.CanStatistics)
            {
                return false;
            }

            // With both toggles off, no type 1 or type 2 record passes; a DebtType other than 1 or
            // 2 passes both toggle checks.
            if (!this.IsFina && data.DebtType == 1)
            {
                return false;
            }

            if (!this.IsLoan && data.DebtType == 2)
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
                // A record matches only when asset account, exchange group and product numbers all
                // equal those of one selected entry.
                if (_selectedAccountInfo.AccountInfoList.FirstOrDefault(p => p.AssetAccoNo == data.Account.AssetAccount.No &&
                                                                             p.Exch_group_No == data.Account.ExchGroup.No &&
                                                                             p.Product_No == data.Account.Product.No) == null)
                {
                    return false;
                }
            }
            return base.Filter(data);
        }

        private void DoSelectAccountEvent(AccountSelectionChangedEventArgs args)
        {
            // The selection is kept even with link off, so enabling link later filters by it
            // immediately.
            _selectedAccountInfo = args;
            if (_linkHold)
            {
                GetInfo();
            }
        }

        private void DoSetParam(OnParamChangedEventArgs args)
        {
            // Only link_hold is re-read; the list is rebuilt only when its value flips.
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
            PosiDC.Ins.RzrqDetailPosi.Refresh();
        }

        protected override void DoubleClickSelected(object obj)
        {
            if (obj == null) return;

            var info = obj as RzrqPosiDetailInfo;
            if (info == null) return;

            var evt = new DoubleClickStockPositionEventArgs();
            evt.StockCodeNo = info.StockCodeNo;
            evt.IsCheckByCode = false;
            // Direction comes from the row's own DebtType because both types can appear here; any
            // value other than 1 maps to Loan.
            evt.Dir = info.DebtType == 1 ? RzrqDir.Fina : RzrqDir.Loan;
            evt.ClientType = this._clientType;
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Publish(evt);
        }

        protected override void DoCheckStatusCommand()
        {
            // Rebuilding here makes the current IsFina and IsLoan values take effect in the list.
            GetInfo();
        }
    }
}
