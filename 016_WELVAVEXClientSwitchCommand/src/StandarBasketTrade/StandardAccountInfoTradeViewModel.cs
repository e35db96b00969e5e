/*
 * Keeps a bindable list of stock accounts from the account data center, limited to Exter_Comm_Flag
 * 1 and excluding AssetAccoType 4 and 6, and keeps it current from the center's update event.
 * Updates to known rows set NeedUpdate, and a ten-second timer turns that flag into one aggregate
 * recalculation on the dispatcher. Choosing a row through SelectionChangedCommand publishes a tab
 * switch and then the chosen account, which StandardAccountPositionInfoTradeViewModel uses to load
 * positions. UnInit detaches the update handler and disposes the timer.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Utils;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.SwitchCommand.StandarBasketTrade
{
    public class StandardAccountInfoTradeViewModel : LDWindowViewModel
    {
        System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Re-entrancy guard for Timer_Elapsed, set to 1 while a tick runs; being static, one flag
        /// is shared by every instance of this view model.
        /// </summary>
        private static int inTimer;
        RadGridView gridView;
        public StandardAccountInfoTradeViewModel()
        {
            // The list is loaded before the update handler is attached, so AccountInfos already
            // exists when the first update arrives.
            GetAccountInfos();
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += new Action<AccountModel>(InAccountDataCenter_OnAccountUpdated);
            timer.AutoReset = true;
            int interval = 0;
            int.TryParse(DateTime.Now.Ticks.ToString(), out interval);
            // Fires every 10 seconds and repeats because AutoReset is true; Elapsed runs on a
            // thread-pool thread, not the UI thread.
            timer.Interval = 10000;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            timer.Start();
        }

        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Exchange returns the old value, so only a tick that finds 0 goes on; an overlapping
            // tick finds 1 and skips this round.
            if (Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                if (gridView != null && NeedUpdate)
                {
                    // The grid belongs to the UI thread, so the recalculation is queued there;
                    // NeedUpdate is cleared right after queuing, before the recalculation has run.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        gridView.CalculateAggregates();
                    }));
                    NeedUpdate = false;

                }
                Interlocked.Exchange(ref inTimer, 0);
            }
        }

        #region 页面绑定

        /// <summary>
        /// 被选中账户
        /// </summary>
        private AccountModel accountInfo;

        public AccountModel AccountInfo
        {
            get { return accountInfo; }
            set { SetProperty(ref accountInfo, value); }
        }

        private ObservableCollection<AccountModel> accountInfos;

        public ObservableCollection<AccountModel> AccountInfos
        {
            get { return accountInfos; }
            set { SetProperty(ref accountInfos, value); }
        }

        /// <summary>
        /// An account is matched on AssetAccoNo, Product_No and Exch_group_No; a known account is
        /// copied over in place, otherwise a copy is appended. An appended account must pass the
        /// Exter_Comm_Flag and AssetAccoType filters applied by GetAccountInfos.
        /// </summary>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            myDispatachInvoke(() =>
            {
                AccountModel accountInfo = AccountInfos.FirstOrDefault(p =>
                                                    p.AssetAccoNo == obj.AssetAccoNo && p.Product_No == obj.Product_No && p.Exch_group_No == obj.Exch_group_No);
                if (accountInfo != null)
                {
                    accountInfo.copy(obj);
                    NeedUpdate = true;
                }
                else if (obj.Exter_Comm_Flag == 1 && obj.AssetAccoType != 6 && obj.AssetAccoType != 4)
                {
                    var temp = new AccountModel();
                    temp.copy(obj);
                    AccountInfos.Add(temp);
                }
            });
        }

        //获取账户信息
        public void GetAccountInfos()
        {
            // A new collection replaces the old one through SetProperty, so bindings see one swap
            // rather than individual adds.
            var accounts = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().Where(p => p.Exter_Comm_Flag == 1);
            AccountInfos = new ObservableCollection<AccountModel>();

            foreach (var temp in accounts)
            {
                if (temp.AssetAccoType != 6 && temp.AssetAccoType != 4)
                {
                    AccountInfos.Add(temp);
                }
            }
        }

        #endregion

        #region 选择账户交易

        /// <summary>
        /// 选择切换事件
        /// </summary>
        private ICommand selectionChangedCommand;

        public ICommand SelectionChangedCommand
        {
            get
            {
                if (selectionChangedCommand == null)
                    selectionChangedCommand = new DelegateCommand(SelectionChanged);
                return selectionChangedCommand;
            }
        }

        private void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }

        /// <summary>
        /// 发布已选择信息
        /// </summary>
        private void PubSelectedInfo()
        {
            //切换Tab到此窗口
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.ChangeTab>>().Publish(
                new WELVAVEX.Client.Commom.EventArgs.ChangeTab() { IsOrder = false, ClieneType = (int)ClientType.HForm });

            // With no row selected, the argument goes out with SelectedAccount null, and the
            // position view model then clears its positions.
            StandardAccountTradeSelectedEventArg arg = new StandardAccountTradeSelectedEventArg();

            if (AccountInfo != null)
            {
                arg.SelectedAccount = AccountInfo;
            }
            // The tab switch goes out first, and the position view answers it by reloading with
            // the account it already holds; this second event then delivers the new account.
            EventAggregator.GetEvent<PubSubEvent<StandardAccountTradeSelectedEventArg>>().Publish(arg);
        }

        #endregion

        public override void UnInit()
        {
            // A fresh delegate still removes the earlier handler, because delegate equality
            // compares target and method.
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated -= new Action<AccountModel>(InAccountDataCenter_OnAccountUpdated);
            timer.Stop();
            timer.Dispose();
            base.UnInit();
        }
    }
}
