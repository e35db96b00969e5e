using WELVAVEX.Client.BondCommand.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVAVEX.Client.BondCommand.Model
{
    public class AccountHelper : LDViewModelBase
    {
        /// <summary>
        /// 如属性为True，则过滤掉OTC账户的账户
        /// </summary>
        protected bool _filiterOTC = false;
        /// <summary>
        /// Passing a non-null obj subscribes to live account updates and loads accounts at once.
        /// With null, both lists start empty and nothing is subscribed.
        /// </summary>
        public AccountHelper(Object obj=null,bool filiterOTC=false)
        {
            AllAccounts = new ObservableCollection<AccountExpand>();
            accounts = new ObservableCollection<AccountExpand>();
            _filiterOTC = filiterOTC;
            if (obj != null)
            {
                AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;
                // A non-string obj leaves limit null.
                limit = obj as string;
                Init(obj);
            }
        }

        /// <summary>
        /// 过滤指定股权
        /// </summary>
        string limit = string.Empty;
        /// <summary>
        /// 账户更新事件
        /// </summary>
        /// <param name="obj"></param>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            // Live updates go through the same product filter as the initial load. AssetAccoType 6
            // is skipped here as in InitAccountInfo.
            if (!FilterAccountHelper.filterCommandAccountByPdNo(obj.Product_No))
                return;

            if (obj.AssetAccoType == 6)
                return;

            if (_filiterOTC)
            {
                if (obj.AssetAccoType == 4)
                    return;
            }

            // The lookup and the add are marshalled to the UI dispatcher because this event arrives
            // off the UI thread and Accounts is bound to the view.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                //账户是否已经存在
                var addAccount = Accounts.FirstOrDefault(p => p.AccountInfo.Product_No == obj.Product_No && p.AccountInfo.Exch_group_No == obj.Exch_group_No && p.AccountInfo.AssetAccoNo == obj.AssetAccoNo);

                if (addAccount != null)
                {
                    addAccount.UpDateInfo(obj);
                    return;
                }

                // The account is added at most once, on the first trade code whose limit string, and
                // whose account limit string, does not contain limit. With no trade codes the account
                // is never added.
                foreach (var t in obj.TradeCodes)
                {
                    // Because && binds tighter than ||, this reads as: obj is null, or limit is null,
                    // or (the trade code lacks limit and the account lacks limit).
                    if (obj == null || limit == null || !t.busi_limit_str.Contains(limit) && !obj.BusiLimitStr.Contains(limit))
                    {
                        var accountInfo = new AccountExpand(obj);
                        Accounts.Add(accountInfo);
                        break;
                    }
                }
            }), "InAccountDataCenter_OnAccountUpdated");
        }

        ObservableCollection<AccountExpand> accounts;
        public ObservableCollection<AccountExpand> Accounts
        {
            get
            {
                return accounts;
            }

            set
            {
                SetProperty(ref accounts, value);
            }
        }

        /// <summary>
        /// 检索账户
        /// </summary>
        public ObservableCollection<AccountExpand> AllAccounts { get; set; }

        /// <summary>
        /// 获取账户信息
        /// </summary>
        /// <param name="obj"></param>
        private void InitAccountInfo(object obj)
        {
            var accounts = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            if (accounts != null)
            {
                // This reload clears the bound list in place, on the calling thread, rather than
                // replacing the collection.
                Accounts.Clear();
                foreach (var info in accounts)
                {
                    if (!FilterAccountHelper.filterCommandAccountByPdNo(info.Product_No))
                        continue;

                    if (info.AssetAccoType == 6)
                        continue;

                    if (_filiterOTC)
                    {
                        //过滤OTC账户
                        if (info.AssetAccoType == 4)
                            continue;
                    }

                    foreach (var t in info.TradeCodes)
                    {
                        // When obj is null or not a string the first trade code qualifies. Otherwise
                        // the same limit-exclusion rule as the live update applies.
                        if (obj == null || !(obj is string) || !t.busi_limit_str.Contains(obj as string) && !info.BusiLimitStr.Contains(obj as string))
                        {
                            var accountInfo = new AccountExpand(info);
                            Accounts.Add(accountInfo);
                            break;
                        }


                    }
                }
            }
        }


        public void Init(object obj)
        {
            InitAccountInfo(obj);
        }


        protected void SetAccounts(string operatorNo)
        {
            if (AllAccounts == null)
                return;

            if (AllAccounts.Count <= 0)
                return;

            // This replaces the Accounts collection instead of changing it, so bindings get a
            // property change. It only keeps accounts whose product the operator is permitted to
            // handle.
            Accounts = new ObservableCollection<AccountExpand>(AllAccounts.Where(t => DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.ExistsOpertorPd(operatorNo, t.AccountInfo.Product_No)));
        }
    }
}
