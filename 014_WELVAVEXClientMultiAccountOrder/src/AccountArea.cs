/*
 * Keeps a view model's account list in step with its selection count and order quantity totals.
 * SetAccounts fills Accounts with the accounts in AllAccounts whose product the operator supports,
 * and also saves that set in RealAccounts. AccountsFilter later narrows Accounts from RealAccounts
 * by text. FilteredAccounts wraps Accounts in a CollectionViewSource, which RefreshAccountsCommand
 * and SetAccounts refresh. Selection changes go through DoChangeAsync, which applies any bulk
 * select and then calls the owner-supplied hooks ActionAutoCalcQty and, optionally,
 * FilterOperator.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Data;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.Windows.Data;
using WELVAVEX.Client.Contract;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public class AccountArea : LDViewModelBase
    {
        /// <summary>
        /// Called by AllDateChange only when operatorfilter is true; a null value means no call.
        /// </summary>
        public Action FilterOperator;
        /// <summary>
        /// Receives the initiative flag on every AllDateChange run; skipped when null.
        /// </summary>
        public Action<bool> ActionAutoCalcQty;
        public Action<int> SetPosition;

        /// <summary>
        /// Detaches every handler recorded in ActionList from SetPosition and then empties the
        /// list, so the old handlers stop running once new ones are attached.
        /// </summary>
        public void RemoveAction()
        {
            if (ActionList == null)
            {
                ActionList = new List<Action<int>>();
            }
            else
            {
                foreach (var item in ActionList)
                {
                    SetPosition -= item;
                }
                ActionList.Clear();
            }
        }
        /// <summary>
        /// When true, DoChangeAsync returns at once, so no bulk selection or recalculation hook
        /// runs.
        /// </summary>
        protected bool DoNotCalc = false;
        protected bool InitedAccountGroupInfo = false;
        protected bool InitedAllotTypeInfo = false;
        protected bool InitedVoulme = false;
        protected List<Action<int>> ActionList = new List<Action<int>>();
        /// <summary>
        /// Holds the operator-filtered set that SetAccounts builds; AccountsFilter rebuilds
        /// Accounts from it.
        /// </summary>
        public List<Account> RealAccounts = new List<Account>();
        protected RadGridView gridView;
        public AccountArea()
        {

            all_accounts = new ObservableAccountCollection();
            accounts = new ObservableAccountCollection();
            filteredaccounts = new CollectionViewSource();

            this.filteredaccounts.Source = Accounts;
            filteredaccounts.Filter += FilterAccounts;
            this.RefreshAccountsCommand = new Telerik.Windows.Controls.DelegateCommand(OnRefreshAccountCommandExecuted);

        }

        private CollectionViewSource filteredaccounts;

        public int TotalAccountCount
        {
            get { return totalAccountCount; }
            set
            {
                if (totalAccountCount != value)
                {
                    this.SetProperty(ref this.totalAccountCount, value, "TotalAccountCount");
                }
            }
        }

        private double? totalOrderQty = 0;

        public double? TotalOrderQty
        {
            get { return totalOrderQty; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }
                this.SetProperty(ref this.totalOrderQty, value, "TotalOrderQty");
            }
        }

        private double totalOrderAmt;

        public double TotalOrderAmt
        {
            get { return totalOrderAmt; }
            set
            {
                this.SetProperty(ref this.totalOrderAmt, value, "TotalOrderAmt");
            }
        }

        private bool? isAllSelected;

        public bool? IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                if (this.isAllSelected != value)
                {
                    this.SetProperty(ref this.isAllSelected, value, "IsAllSelected");
                }
            }
        }

        /// <summary>
        /// Runs AllDateChange on the calling thread unless DoNotCalc is set; allselect null leaves
        /// every account's selection unchanged.
        /// </summary>
        public void DoChangeAsync(bool? allselect, bool initiative = true, bool operatorfilter = false)
        {
            if (this.DoNotCalc)
                return;
            AllDateChange(allselect, initiative, operatorfilter);
           
        }

        /// <summary>
        /// Selection is applied before ActionAutoCalcQty so the hook sees the new state. For
        /// example, allselect=false deselects each account in accounts (the visible set, not
        /// AllAccounts), calls OnAccountSelectChanged, then calls ActionAutoCalcQty(initiative).
        /// </summary>
        private void AllDateChange(bool? allselect, bool initiative, bool operatorfilter)
        {
            if (allselect != null)
            {
                foreach (var item in this.accounts)
                {
                    item.SetIsSelect(allselect.Value);
                }
                this.OnAccountSelectChanged();
            }

            if (this.ActionAutoCalcQty != null)
            {
                this.ActionAutoCalcQty(initiative);
            }

            if (operatorfilter)
            {
                if (this.FilterOperator != null)
                {
                    this.FilterOperator();
                }
            }

        }

        public ICommand RefreshAccountsCommand { get; set; }

        public CollectionViewSource FilteredAccounts
        {
            get { return this.filteredaccounts; }
        }
        private void OnRefreshAccountCommandExecuted(object obj)
        {
            FilteredAccounts.View.Refresh();
        }

        public ObservableAccountCollection accounts;
        public ObservableAccountCollection Accounts
        {
            get
            {
                if (accounts == null)
                {
                    accounts = new ObservableAccountCollection();
                }
                return accounts;
            }
            set
            {
                this.SetProperty(ref this.accounts, value, "Accounts");
            }
        }
        public ObservableAccountCollection all_accounts;
        public ObservableAccountCollection AllAccounts
        {
            get
            {
                if (all_accounts == null)
                {
                    all_accounts = new ObservableAccountCollection();
                }
                return all_accounts;
            }
            set
            {
                this.SetProperty(ref this.all_accounts, value, "AllAccounts");
            }
        }

        /// <summary>
        /// Keeps each account from RealAccounts whose AccountInfo.ToString() contains text, using
        /// the ordinal, case-sensitive string.Contains. Accounts with a null AccountInfo are
        /// dropped. Example: info strings "A1" and "B2" with text "A" leave only "A1"; an empty
        /// text keeps every account with non-null info.
        /// </summary>
        public void AccountsFilter(string text)
        {
            this.Accounts.Clear();
            if (this.RealAccounts != null)
            {
                if (this.RealAccounts.Count > 0)
                {
                    foreach (var item in this.RealAccounts)
                    {
                        if (item.AccountInfo != null)
                        {
                            var str = item.AccountInfo.ToString();
                            if (str != null)
                            {
                                if (str.Contains(text))
                                {
                                    this.Accounts.Add(item);
                                }
                            }
                        }

                    }
                }
            }

            // Counts only the selected accounts among those now visible, not all matches.
            if (Accounts != null)
                TotalAccountCount = this.Accounts.Where(p => p.IsSelect).Count();
        }

        private void FilterAccounts(object sender, FilterEventArgs e)
        {
        }

        /// <summary>
        /// Sums OrderQty plus OtherExchOrderQty over the selected accounts only. Example: selected
        /// accounts with 100+0 and 50+20 give 170.
        /// </summary>
        protected void ItemOrderQtyChanged(object sender, AccountEventArg arg)
        {
            this.TotalOrderQty = this.Accounts.Where(p => p.IsSelect).Sum(o => o.OrderQty + o.OtherExchOrderQty);
         
        }

        /// <summary>
        /// DoChangeAsync(null) reruns the hooks without changing any selection;
        /// OnAccountSelectChanged is called here because the null path skips it, and it runs even
        /// when DoNotCalc is set.
        /// </summary>
        protected void ItemIsSelectedChanged(object sender, AccountEventArg arg)
        {
            this.DoChangeAsync(null);
            this.OnAccountSelectChanged();
        }

        public int totalAccountCount;

        /// <summary>
        /// Hook for subclasses, called after bulk or single selection changes; it does nothing
        /// here.
        /// </summary>
        public virtual void OnAccountSelectChanged()
        {

        }

        /// <summary>
        /// Affects only the accounts currently in Accounts, not AllAccounts.
        /// </summary>
        public void SetOrderDir(string orderdir)
        {
            foreach (var item in Accounts)
            {
                item.order_dir = orderdir;
            }
        }

        /// <summary>
        /// Produces one "product-exchgroup-assetacco+" entry per selected account, so a trailing
        /// "+" remains. Example: "P1-G1-A1+P2-G2-A2+". The result is empty when none are selected.
        /// </summary>
        public string ToSelectedAccountsString()
        {
            var str = string.Empty;
            foreach (var item in Accounts)
            {
                if (item.IsSelect)
                {
                    str += item.AccountInfo.Product_No + "-" + item.AccountInfo.Exch_group_No + "-" + item.AccountInfo.AssetAccoNo + "+";
                }
            }
            return str;
        }

        /// <summary>
        /// Returns early on an empty AllAccounts, leaving Accounts and RealAccounts as they were.
        /// Otherwise it replaces both, recomputes TotalOrderQty and refreshes the view.
        /// </summary>
        protected void SetAccounts(string operatorNo)
        {
            if (this.AllAccounts == null)
                return;
            if (this.AllAccounts.Count <= 0)
                return;
            // This local variable shadows the accounts field. The query is deferred, so
            // ExistsOpertorPd runs once for the foreach and again for ToList.
            var accounts = from t in this.AllAccounts where (DC.AccountDC.Ins.OperatorSupportPdDC.ExistsOpertorPd(operatorNo, t.AccountInfo.Product_No)) select t;
            Accounts.Clear();
            foreach (var item in accounts)
            {
                Accounts.Add(item);
            }

            this.RealAccounts = accounts.ToList<Account>();

            this.TotalOrderQty = this.Accounts.Where(p => p.IsSelect).Sum(o => o.OrderQty + o.OtherExchOrderQty);
            this.filteredaccounts.View.Refresh();
        }
    }
}
