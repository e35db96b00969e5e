/*
 * Lists the accounts a standard basket is chosen from and tells the position window which one is
 * picked. Accounts load once from InStockAccountDataCenter, leaving out target and root types;
 * later OnAccountUpdated events refresh existing rows or add new ones. When the selection command
 * runs, the current AccountInfo is published on the event aggregator, and
 * StandardAccountPositionInfoViewModel reloads positions for it. UnInit must run to detach the
 * account handler.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.SwitchCommand.StandardBasketCommand
{
    public class StandardAccountInfoViewModel : ClientPlugin.LDWindowViewModel
    {
        private AccountModel accountInfo;

        private ObservableCollection<AccountModel> accountInfos;
        public StandardAccountInfoViewModel()
        {
            // The list is loaded before the handler is attached, so no update event can find
            // AccountInfos null.
            GetAccountInfos();
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;
        }
        /// <summary>
        /// Read by PubSelectedInfo when the selection command runs; null means nothing is selected.
        /// </summary>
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
        /// Accounts are matched on account, product and exchange group; a known one is refreshed in
        /// place so grid rows and the selection keep their objects, an unknown one is copied into a
        /// new row unless it is a target or root account.
        /// </summary>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            myDispatachInvoke(() =>
            {
                var AccInfo = this.AccountInfos.FirstOrDefault(p => p.AssetAccoNo == obj.AssetAccoNo
                && p.Product_No == obj.Product_No && p.Exch_group_No == obj.Exch_group_No);
                if (AccInfo != null)
                {
                    AccInfo.copy(obj);
                }
                else if (obj.AssetAccoType != (int)Const.Define.EnAssetAccoType.AssetAccoTypeTarget
                     && obj.AssetAccoType != (int)Const.Define.EnAssetAccoType.AssetAccoTypeRoot)
                {
                    var newAccInfo = new AccountModel();
                    newAccInfo.copy(obj);
                    this.AccountInfos.Add(newAccInfo);
                }
            },"InAccountDataCenter_OnAccountUpdated");
        }

        /// <summary>
        /// Replaces AccountInfos with a new collection. The update handler adds copies, but this
        /// method adds the objects GetAccounts returns as they are. Target and root accounts are
        /// left out here and in the handler, so both paths show the same kinds of account.
        /// </summary>
        public void GetAccountInfos()
        {
            var allAccount = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            this.AccountInfos = new ObservableCollection<AccountModel>();
            foreach (var item in allAccount)
            {
                if (item.AssetAccoType != (int)Const.Define.EnAssetAccoType.AssetAccoTypeTarget
                     && item.AssetAccoType != (int)Const.Define.EnAssetAccoType.AssetAccoTypeRoot)
                {
                    this.AccountInfos.Add(item);
                }
            }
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
        /// The command argument is ignored; the selection is read from AccountInfo.
        /// </summary>
        private void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }

        /// <summary>
        /// Publishes even when nothing is selected; SelectedAccount is then null and the position
        /// window clears its rows.
        /// </summary>
        private void PubSelectedInfo()
        {
            StandardAccountSelectedEventArg arg = new StandardAccountSelectedEventArg();
            if (this.AccountInfo != null)
            { arg.SelectedAccount = this.AccountInfo; }
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StandardAccountSelectedEventArg>>().Publish(arg);
        }

        /// <summary>
        /// Detaches from the account data center so it stops calling into this view model after the
        /// window closes.
        /// </summary>
        public override void UnInit()
        {
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated -= InAccountDataCenter_OnAccountUpdated;
            base.UnInit();
        }
    }
}
