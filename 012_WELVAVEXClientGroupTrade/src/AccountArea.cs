/*
 * Holds the account list for group trading, with the totals and the select-all state the UI binds
 * to. Accounts is the one collection behind everything: FilteredAccounts wraps it in a
 * CollectionViewSource, and RefreshAccountsCommand re-evaluates that view. DoChangeAsync applies a
 * select-all choice to every account on a worker thread while holding lockAccounts, then invokes
 * ActionAutoCalcQty. After the await it derives IsAllSelected from TotalAccountCount.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GroupTrade
{
    using ClientPlugin;
    using System.Linq;

    /// <summary>
    /// Carries no data of its own and only gives the event a distinct type over EventArgs.
    /// </summary>
    public class AccountEventArg : EventArgs
    {
        public AccountEventArg()
            : base()
        {
        }
    }

    public class AccountArea : LDViewModelBase
    {
        #region 变量
        private CollectionViewSource filteredaccounts;

        [Obsolete("CalcTotalAvailableAMT 是过期的 删除掉")]
        public Action CalcTotalAvailableAMT = null;   //当计算总量的时候用，把账户的可用金额都算出来，或者某一账户价格或数量改变时

        /// <summary>
        /// Invoked from AllDateChange on the worker thread that DoChangeAsync starts, and receives
        /// its initiative flag; when it is null, no recalculation happens.
        /// </summary>
        public Action<bool> ActionAutoCalcQty = null; //当修改某账户数量或价格时，反算整个账户数量


        public ObservableCollection<Account> accounts;
        protected RadGridView gridView;

        public int totalAccountCount=0;

        /// <summary>
        /// 匹配账户总数量
        /// </summary>
        private double? totalOrderQty = 0;

        /// <summary>
        /// 匹配账户挂单金额
        /// </summary>
        private double totalOrderAmt;

        private bool? isAllSelected;

        /// <summary>
        /// AllDateChange holds this lock while it walks Accounts off the UI thread; because it is
        /// public, other code can take the same lock.
        /// </summary>
        public Object lockAccounts = new object();
        #endregion 变量
        #region 属性
        public AccountArea()
        {
            accounts = new ObservableCollection<Account>();

            filteredaccounts = new CollectionViewSource();

            // The view source reads through the Accounts property, so both share one collection.
            // The lazy creation in that getter only runs if the public field was later set to
            // null.
            filteredaccounts.Source = Accounts;
            RefreshAccountsCommand = new DelegateCommand(OnRefreshAccountCommandExecuted);
        }

        public int TotalAccountCount
        {
            set 
            {
                if(totalAccountCount!=value)
                {
                    SetProperty(ref totalAccountCount, value);
                }
            }
            get { return totalAccountCount; }
        }

        public double? TotalOrderQty
        {
            get { return totalOrderQty; }
            set
            {
                // A null quantity is stored as 0, so after any assignment through this setter the
                // property is never null; for example, assigning null leaves TotalOrderQty at 0.
                if (!value.HasValue)
                {
                    value = 0;
                }

                SetProperty(ref totalOrderQty, value);
            }
        }

        public double TotalOrderAmt
        {
            get { return totalOrderAmt; }
            set
            {
                SetProperty(ref totalOrderAmt, value);
            }
        }

        public bool? IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                if (isAllSelected != value)
                {
                    SetProperty(ref isAllSelected, value);
                }
            }
        }

        /// <summary>
        /// Runs AllDateChange on a thread-pool task, then maps TotalAccountCount to the three-state
        /// checkbox: equal to Accounts.Count gives true, 0 gives false, and any other value gives
        /// null. With 5 accounts, a count of 5 gives true and 3 gives null; with no accounts and a
        /// count of 0, the first test matches, so the result is true.
        /// </summary>
        public async void DoChangeAsync(bool? allselect,bool initiative=true)
        {
            await Task.Factory.StartNew(() =>
            {
                AllDateChange(allselect,initiative);
            });

            if (TotalAccountCount == Accounts.Count)
            {
                IsAllSelected = true;
            }
            else if (TotalAccountCount == 0)
            {
                IsAllSelected = false;
            }
            else
            {
                IsAllSelected = null;
            }
        }

        private void AllDateChange(bool? allselect,bool initiative)
        {
            // A null choice leaves every account's selection unchanged but still triggers the
            // quantity recalculation below.
            if (allselect != null)
            {
                lock (lockAccounts)
                {
                    foreach (var item in Accounts)
                    {
                        item.SetIsSelect(allselect.Value);
                    }
                }
            }
            if (ActionAutoCalcQty != null)
            {
                ActionAutoCalcQty(initiative);
            }
        }

        public ICommand RefreshAccountsCommand { get; set; }

        public CollectionViewSource FilteredAccounts
        {
            get
            {
                return filteredaccounts;
            }

        }
        private void OnRefreshAccountCommandExecuted(object obj)
        {
            // Rebuilds the view's filtering and sorting over the same Accounts collection without
            // replacing it.
            FilteredAccounts.View.Refresh();
        }

        #endregion 属性

        #region 账户账户列表
        public ObservableCollection<Account> Accounts
        {
            get
            {
                if (accounts == null)
                {
                    accounts = new ObservableCollection<Account>();
                }
                return accounts;
            }
        }

        
        #endregion
    }
}
