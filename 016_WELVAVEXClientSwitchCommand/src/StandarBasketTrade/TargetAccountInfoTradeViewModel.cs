/*
 * Feeds the target-account grid: it loads eligible accounts once, patches their figures as updates
 * arrive, and recalculates grid aggregates on a ten-second timer. Updates only set NeedUpdate; the
 * timer thread reads it and queues CalculateAggregates on the dispatcher, so a burst of updates
 * costs one recalculation. The grid comes in through SetRadGridView, and UnInit detaches the
 * handler and disposes the timer.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Threading;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using System.Windows.Input;
using LDsdkDefineEx;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.DataCenter;
using System.Data;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.SwitchCommand.StandarBasketTrade
{
    public class TargetAccountInfoTradeViewModel : LDWindowViewModel
    {
        //聚合数据刷新定时器
        readonly System.Timers.Timer timer = new System.Timers.Timer();
        private RadGridView gridView=null;      

        /// <summary>
        /// Static, so the reentrancy guard is shared by every instance: while one instance's tick
        /// runs, any other instance's tick is skipped, not queued.
        /// </summary>
        private static int inTimer = 0;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TargetAccountInfoTradeViewModel()
        {
            // Loaded before subscribing, so AccountInfos exists when the first update arrives.
            GetAccountInfos();
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;

            timer.AutoReset = true;
            timer.Interval = 10000;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
        }

        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a pool thread; swapping in 1 lets only one tick through, and a tick
            // that finds 1 does nothing.
            if (Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                // 更新账号聚合数据
                if (gridView != null && NeedUpdate)
                {
                    base.Dispatcher.BeginInvoke(new Action(() => { gridView.CalculateAggregates(); }));
                    // Cleared once the recalculation is queued, not after it has run.
                    NeedUpdate = false;
                }
                
                Interlocked.Exchange(ref inTimer, 0);
            }
        }

        /// <summary>
        /// 交易账户数据
        /// </summary>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            base.myDispatachInvoke(new Action((() =>
            {
                // Matched on AssetAccoNo, Exch_group_No and Product_No together; updates for
                // accounts not in the list are dropped, and matches are patched in place so the
                // collection keeps its instances.
                var tmp = AccountInfos.FirstOrDefault(p => p.AssetAccoNo == obj.AssetAccoNo &&
                                                      p.Exch_group_No == obj.Exch_group_No &&
                                                      p.Product_No == obj.Product_No);

                if (tmp != null)
                {
                    tmp.NAV = obj.NAV;
                    tmp.Available = obj.Available;
                    NeedUpdate = true;

                    tmp.Pd_Nav = obj.Pd_Nav;
                    NeedUpdate = true;
                }
            })));
        }

        #region 选择账户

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

        private ObservableCollection<AccountModel> selectedAccountInfos = new ObservableCollection<AccountModel>();

        public ObservableCollection<AccountModel> SelectedAccountInfos
        {
            get { return selectedAccountInfos; }
            set { SetProperty(ref selectedAccountInfos, value); }
        }

        public void GetAccountInfos()
        {
            // Keeps accounts whose Exter_Comm_Flag is 1, then drops AssetAccoType 6 and 4; each
            // call replaces AccountInfos with a fresh collection.
            var tmpAccountInfo =
                AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().Where(p => p.Exter_Comm_Flag == 1);

            AccountInfos = new ObservableCollection<AccountModel>();

            foreach (var item in tmpAccountInfo)
            {
                if (item.AssetAccoType != 6 &&
                    item.AssetAccoType != 4)
                {
                    AccountInfos.Add(item);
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

        private void SelectionChanged(object obj)
        {
            if (SelectedAccountInfos == null)
            {
                StandardAccountTradeDataCenter.Instance.SelectAccountInfosChanged(null);
                return;
            }

            // ToList hands over a snapshot, so later selection changes do not alter the list
            // already passed on; null goes out only if SelectedAccountInfos was set to null.
            StandardAccountTradeDataCenter.Instance.SelectAccountInfosChanged(SelectedAccountInfos.ToList());
        }

        #endregion

        public override void UnInit()
        {
            // Detaching stops the data center from calling into this instance after close;
            // stopping the timer means no new ticks start.
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated -= InAccountDataCenter_OnAccountUpdated;
            timer.Stop();
            timer.Dispose();
            base.UnInit();
        }
    }
}
