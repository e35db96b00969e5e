/*
 * Lists the accounts that can be chosen as targets and hands the chosen set to
 * StandardAccountCommandDataCenter. Rows load once from InStockAccountDataCenter, leaving out
 * target and root types. OnAccountUpdated events from InAccountDataCenter only refresh three
 * figures on rows already listed. The view keeps SelectedAccountInfos equal to the grid's
 * selection, and the selection command passes a copy of it on, which also rebuilds the operator
 * list there.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.SwitchCommand.StandardBasketCommand
{
    public class TargetAccountInfoViewModel : ClientPlugin.LDWindowViewModel
    {
        private AccountModel accountInfo;

        private ObservableCollection<AccountModel> accountInfos;

        private ObservableCollection<AccountModel> selectedAccountInfos = new ObservableCollection<AccountModel>();
        public TargetAccountInfoViewModel()
        {
            GetAccountInfos();
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;
        }

        /// <summary>
        /// Accounts are matched on asset account, exchange group and product. An unknown account is
        /// ignored, and for a known one only NAV, AvailableCommand and Pd_Nav are copied, changing
        /// the listed object in place.
        /// </summary>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            myDispatachInvoke(() =>
            {
                var AccInfo = this.AccountInfos.FirstOrDefault(p => p.AssetAccoNo == obj.AssetAccoNo
                && p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No);
                if (AccInfo != null)
                {
                    AccInfo.NAV = obj.NAV;
                    AccInfo.AvailableCommand = obj.AvailableCommand;
                    AccInfo.Pd_Nav = obj.Pd_Nav;
                }
            });
        }

        public AccountModel AccountInfo
        {
            get
            {
                return this.accountInfo;
            }
            set
            {
                this.SetProperty(ref this.accountInfo, value);
            }
        }

        public ObservableCollection<AccountModel> AccountInfos
        {
            get
            {
                return this.accountInfos;
            }
            set
            {
                this.SetProperty(ref this.accountInfos, value);
            }
        }

        /// <summary>
        /// Filled by the view on each grid selection change and read by SelectionChanged.
        /// </summary>
        public ObservableCollection<AccountModel> SelectedAccountInfos
        {
            get
            {
                return this.selectedAccountInfos;
            }
            set
            {
                this.SetProperty(ref this.selectedAccountInfos, value);
            }
        }

        /// <summary>
        /// Builds a new collection each time, so a call replaces every row.
        /// </summary>
        public void GetAccountInfos()
        {
            var allAccount = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            this.AccountInfos = new ObservableCollection<AccountModel>(allAccount.Where(o => o.AssetAccoType != (int)Const.Define.EnAssetAccoType.AssetAccoTypeTarget
                     && o.AssetAccoType != (int)Const.Define.EnAssetAccoType.AssetAccoTypeRoot));
        }

        private ICommand selectionChangedCommand;

        public ICommand SelectionChangedCommand
        {
            get
            {
                if (selectionChangedCommand == null)
                {
                    selectionChangedCommand = new DelegateCommand(SelectionChanged);
                }
                return selectionChangedCommand;
            }
        }

        /// <summary>
        /// Passes a copy made by ToList, so later selection changes in the view do not alter the
        /// stored list. Null and an empty selection both make the data center clear its accounts
        /// and operators.
        /// </summary>
        private void SelectionChanged(object obj)
        {
            if (this.SelectedAccountInfos == null)
            {
                StandardAccountCommandDataCenter.Instance.SelectAccountInfosChanged(null);
                return;
            }
            StandardAccountCommandDataCenter.Instance.SelectAccountInfosChanged(this.SelectedAccountInfos.ToList());
        }

        public void RefreshInfos()
        {

        }
    }
}
