/*
 * Drives the account list of the product switch screen on top of AccountViewModel: it decides
 * which accounts and groups may appear, orders them, and keeps ProductSwitchCenter's selected
 * accounts and account group in step with the UI. Every selection change writes the selected rows
 * to the center and then publishes a SwitchCalcEventArg so that listeners recalculate; a group
 * change publishes SwitchAccountEventArg instead. It subscribes to SwitchConditionEventArg to
 * toggle IsShow and rebuild groups when the account dimension changes, and UnInit must run to drop
 * that subscription.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using TradeBase.BaseInfo;
using TradeBase.ProductSwitchTrade.Center;
using TradeBase.ProductSwitchTrade.EventArg;
using WELVAVEX.Client.PanKou;
namespace TradeBase.ProductSwitchTrade.ViewModel
{
    public class ProductSwtichAccountViewModel : AccountViewModel
    {
        private SwitchConditionEventArg oldConditionArg;
        private Action<bool> UpdateView;
        private string _textFilter;
        /// <summary>
        /// Only asset accounts whose type is in this list pass AccountSetFilter.
        /// </summary>
        private List<int> _accountTypeList = new List<int>() { 1, 4, 5 };
        private PolicyParam policyParam;
        private bool _isShowExchGroup = true;

        public ProductSwtichAccountViewModel(AccountViewParam param) : base(param)
        {
            policyParam = ProductSwitchCenter.GetInstance().GetParam();
            // Seeds the last condition with the current account dimension, so the first condition
            // event rebuilds groups only if the dimension really changed.
            oldConditionArg = new SwitchConditionEventArg() { AccountDimension = policyParam.AccountDimension };
            InitAccountGroup();
            this.EventAggregator.GetEvent<PubSubEvent<SwitchConditionEventArg>>().Subscribe(OnConditionChanged);
        }

        private void OnConditionChanged(SwitchConditionEventArg arg)
        {
            TextFilter = string.Empty;
            // Fetched again because ClearParam may have replaced the shared parameter object since
            // the constructor ran.
            policyParam = Center.ProductSwitchCenter.GetInstance().GetParam();
            if (arg == null)
                return;
            if (arg.AccountDimension == 1)
            {
                IsShow = true;
            }
            else
            {
                IsShow = false;
            }
            // The group list is rebuilt only when the account dimension differs from the previous
            // event, since AccountSetFilter depends on that dimension.
            if (this.oldConditionArg == null || arg.AccountDimension != this.oldConditionArg.AccountDimension)
            {
                this.InitAccountGroup();
            }
            if (UpdateView != null)
            {
                UpdateView(IsShow);
            }
            this.oldConditionArg = arg;
        }
        public override void OnSetAccounts(System.Collections.Generic.List<AccountItem> templist)
        {
            base.OnSetAccounts(templist);
            // If order_type is unset or equals 公平交易, accounts of AssetAccoType 6 are dropped and
            // the incoming order is kept. Otherwise each non-6 account gets an Index from the
            // config, keyed by product, exchange group and asset account numbers joined by "-",
            // and the list is shown sorted by Index.
            var configValue = ConfigCenter.Instance.GetConfigStr(ConfigType.TradeConfig, "order_type");
            if (string.IsNullOrEmpty(configValue) || configValue.Equals("公平交易"))
            {
                Accounts = new System.Collections.ObjectModel.ObservableCollection<AccountItem>();
                foreach (var templis1t in templist)
                {
                    if (templis1t.AssetAccoType != 6)
                        Accounts.Add(templis1t);
                }

            }
            else
            {
                foreach (var templis1t in templist)
                {
                    if (templis1t.AssetAccoType != 6)
                    {
                        var value = templis1t.AccountInfo.ProductNo + "-" + templis1t.AccountInfo.ExchGroupNo + "-" + templis1t.AccountInfo.AssetAccoNo;
                        templis1t.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.Account, 0, value);
                    }

                }
                Accounts = new System.Collections.ObjectModel.ObservableCollection<AccountItem>(templist.OrderBy(p => p.Index));
            }
            // RealAccounts keeps the full incoming list regardless of the filtering above.
            RealAccounts = new System.Collections.Generic.List<AccountItem>(templist);
            ProductSwitchCenter.GetInstance().UpdateSelectedAccounts(Accounts == null ? new List<AccountItem> { } : Accounts.Where(p => p.IsSelect).ToList());
            // ChangeType 1 marks this as an account change; the selection handlers below leave
            // ChangeType at 0.
            EventAggregator.GetEvent<PubSubEvent<SwitchCalcEventArg>>().Publish(new SwitchCalcEventArg() { CalcModel = 3, ChangeType = 1 });

        }
        public override bool AccountSetFilter(AccountData data, List<AccountItem> tempList)
        {
            if (!_accountTypeList.Contains(data.AssetAccount.Type))
            {
                return false;
            }
            if (policyParam == null)
            {
                return true;
            }
            // With AccountDimension 2 an account is rejected when tempList already holds one of
            // the same product. Example: with accounts A1 and A2 of product P and A1 already in
            // tempList, A2 returns false.
            if (policyParam.AccountDimension == 2)
            {
                var temp = tempList.FirstOrDefault(p => p.PdNo == data.Product.No);
                if (temp != null)
                    return false;
            }
            return true;

        }

        public override bool GroupSetFilter(AccountGroupData data)
        {
            // Groups of type 2 and 5 are kept off this screen.
            if (
                data.AccountGroupType == 2
                || data.AccountGroupType == 5
                )
            {
                return false;
            }
            return true;
        }

        public override void OnAccountChanged()
        {
        }

        public override void OnAccountGroupChanged(LDAccountGroupInfoModel value, bool isChanged)
        {
            // Only a real change updates the center and notifies listeners.
            if (isChanged)
            {
                ProductSwitchCenter.GetInstance().UpdateAccoutGroup(value);
                this.EventAggregator.GetEvent<PubSubEvent<SwitchAccountEventArg>>().Publish(new SwitchAccountEventArg());
            }
        }

        public override void OnAccountGroupsChanged()
        {

        }

        public override void OnAccountPosiOrCapitalChanged()
        {
        }

        public override void OnCheckAll(bool? isSelectedAll)
        {
            ProductSwitchCenter.GetInstance().UpdateSelectedAccounts(Accounts == null ? new List<AccountItem> { } : Accounts.Where(p => p.IsSelect).ToList());
            EventAggregator.GetEvent<PubSubEvent<SwitchCalcEventArg>>().Publish(new SwitchCalcEventArg() { CalcModel = 3 });
        }

        public override void OnInsertAccount(AccountItem model)
        {
            // Hooks each inserted row's selection event, so ticking a single account resyncs the
            // center.
            model.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChanged);
        }

        private void ItemIsSelectedChanged(object sender, AccountEventArg e)
        {
            // Calls ReSetAllCheckBox first, then pushes the selected rows and publishes a
            // recalculation with CalcModel 3.
            ReSetAllCheckBox();
            ProductSwitchCenter.GetInstance().UpdateSelectedAccounts(Accounts == null ? new List<AccountItem> { } : Accounts.Where(p => p.IsSelect).ToList());
            EventAggregator.GetEvent<PubSubEvent<SwitchCalcEventArg>>().Publish(new SwitchCalcEventArg() { CalcModel = 3 });
        }

        public override void Subscribed()
        {

        }

        public override void UnSubscribed()
        {
        }

        public void SetAction(Action<bool> action)
        {
            this.UpdateView = action;
        }

        public string TextFilter
        {
            get { return _textFilter; }
            set
            {
                SetProperty(ref _textFilter, value);
            }
        }

        public bool IsShow
        {
            get { return _isShowExchGroup; }
            set
            {
                SetProperty(ref _isShowExchGroup, value);
            }
        }

        public override void UnInit()
        {
            base.UnInit();
            EventAggregator.GetEvent<PubSubEvent<SwitchConditionEventArg>>().Unsubscribe(OnConditionChanged);
        }

        public override void DoReCalc()
        {
            // Reuses the selection handler to resync and publish; that handler does not read its
            // arguments, so nulls are passed.
            ItemIsSelectedChanged(null, null);
        }
    }
}
