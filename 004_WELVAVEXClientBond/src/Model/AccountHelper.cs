/*
 * Keeps an observable list of AccountExpand entries built from the in-stock account data center.
 * Accounts are filtered by product, by an Exter_Comm_Flag of 1 and by a business-limit string.
 * When constructed with an argument, it subscribes to account updates and loads the current
 * accounts. Later updates either refresh a matching entry in place or add a new one through the
 * Dispatcher. Without an argument the list starts empty and no subscription is made.
 */
using WELVAVEX.Client.DataCenter;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Bond.Model
{
    public class AccountHelper : LDViewModelBase
    {
        private int totalAccountCount;
        private ObservableCollection<AccountExpand> accounts;
        /// <summary>
        /// Business-limit text taken from the constructor argument and used by the update handler.
        /// </summary>
        private string limit = string.Empty;
        private ObservableCollection<AccountExpand> _accountsFiliter = new ObservableCollection<AccountExpand>();

        public AccountHelper(object obj = null)
        {
            accounts = new ObservableCollection<AccountExpand>();
            if (obj != null)
            {
                // The subscription is made before Init loads the current accounts.
                AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;
                limit = obj as string;
                Init(obj);
            }
        }

        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            // An update is dropped unless its product passes the order-account filter and
            // Exter_Comm_Flag is 1, the same tests the initial load applies.
            if (!FilterAccountHelper.filterOrderAccountByPdNo(obj.Product_No))
            {
                return;
            }
            if (obj.Exter_Comm_Flag != 1)
            {
                return;
            }
            // An existing entry is matched on product number, exchange group number and asset
            // account number, none of which UpDateInfo changes.
            var temp = Accounts.FirstOrDefault(p => p.AccountInfo.Product_No == obj.Product_No && p.AccountInfo.Exch_group_No == obj.Exch_group_No && p.AccountInfo.AssetAccoNo == obj.AssetAccoNo);
            if (temp != null)
            {
                temp.UpDateInfo(obj);
            }
            else
            {
                // A new account is added at most once, on the first trade code whose
                // busi_limit_str lacks the limit while the account's own BusiLimitStr also lacks
                // it. An account with no trade codes is never added.
                foreach (var temp1 in obj.TradeCodes)
                {
                    if (obj == null || (!temp1.busi_limit_str.Contains(limit) && !obj.BusiLimitStr.Contains(limit)))
                    {
                        AccountExpand accountTemp = new AccountExpand(obj);
                        // The add is queued on the Dispatcher with BeginInvoke, so the entry
                        // appears in Accounts only once the dispatcher runs the action. In-place
                        // updates above run on the event's thread instead.
                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Accounts.Add(accountTemp);
                        }));
                        break;
                    }
                }
            }
        }

        public int TotalAccountCount
        {
            get
            {
                return totalAccountCount;
            }

            set
            {
                this.SetProperty(ref this.totalAccountCount, value);
            }
        }

        public ObservableCollection<AccountExpand> Accounts
        {
            get
            {
                return accounts;
            }

            set
            {
                this.SetProperty(ref this.accounts, value);
            }
        }

        public ObservableCollection<AccountExpand> AccountsFiliter
        {
            get
            {
                return _accountsFiliter;
            }

            set
            {
                this.SetProperty(ref this._accountsFiliter, value);
            }
        }

        private void InitAccountInfo(object obj)
        {
            // A null result leaves the current list untouched. Otherwise the list is cleared and
            // rebuilt synchronously on the caller's thread.
            var _accounts = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            if (_accounts != null)
            {
                Accounts.Clear();
                foreach (var temp in _accounts)
                {
                    // Besides the product and flag tests, securities accounts are skipped here.
                    if (FilterAccountHelper.filterOrderAccountByPdNo(temp.Product_No) && temp.Exter_Comm_Flag == 1 && temp.AssetAccoType != (int)AccountType.SecuAccount)
                    {
                        foreach (var temp1 in temp.TradeCodes)
                        {
                            // A null obj admits every remaining account that has at least one
                            // trade code. The break keeps each account from being added more than
                            // once.
                            if (obj == null || (!temp1.busi_limit_str.Contains(obj as string) && !temp.BusiLimitStr.Contains(obj as string)))
                            {
                                AccountExpand accountTemp = new AccountExpand(temp);
                                Accounts.Add(accountTemp);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the list with the given limit. It does not change the stored limit that the
        /// update handler uses.
        /// </summary>
        public void Init(object obj)
        {
            InitAccountInfo(obj);
        }
    }
}
