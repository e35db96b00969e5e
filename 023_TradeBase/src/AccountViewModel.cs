/*
 * Keeps a selectable list of trading accounts for one chosen account group, and keeps the list in
 * step with data-centre change notifications. The constructor stores the parameters, sets up the
 * grid and subscribes to the feeds. Setting AccountGroupInfo calls OnAccountGroupChanged and
 * GroupSetAccounts; GroupSetAccounts builds AccountItem objects and hands them to OnSetAccounts,
 * which publishes Accounts and RealAccounts. Change handlers run on the plugin's WorkDispatcher,
 * edit the displayed items in place and then call the abstract hooks, while bound collections are
 * replaced through Dispatcher. UnInit must be called to release the subscriptions taken in the
 * constructor.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using RadGridView = Telerik.Windows.Controls.RadGridView;

namespace TradeBase
{
    /// <summary>
    /// Derived views supply the abstract members. GroupSetFilter and AccountSetFilter decide which
    /// groups and accounts enter the lists, and the On... hooks react after each update. This base
    /// class never refreshes the grid itself.
    /// </summary>
    public abstract class AccountViewModel : ViewModelBase
    {
        /// <summary>
        /// Signature of ControlFocusEvent. It receives the name of the control that should take
        /// focus, as in "cbxAccount" when the group drop-down expands.
        /// </summary>
        public delegate void ControlFocusHandler(string controlName);

        /// <summary>
        /// Construction options kept for Subscribe, which reads the Sub* flags and FilterData to
        /// decide which data-centre feeds to join.
        /// </summary>
        private AccountViewParam _param;

        #region 订阅令牌

        /// <summary>
        /// Tokens returned by DataChangedHelper.Subscribe, held so UnSubscribe can release each
        /// feed. The optional ones stay unset when their _param flag is off.
        /// </summary>
        private SubscriptionToken AccountGroupToken;

        private SubscriptionToken CapitalToken;

        private SubscriptionToken PosiToken;

        private SubscriptionToken ExchGroupToken;

        private SubscriptionToken AccountToken;

        private SubscriptionToken ProductToken;

        private SubscriptionToken ProductAssetChangeToken;
        #endregion

        #region 属性

        /// <summary>
        /// 买卖方向
        /// </summary>
        public int Dir;

        /// <summary>
        /// 账号数量
        /// </summary>
        private int _TotalAccountCount;

        /// <summary>
        /// 真实账户列表
        /// </summary>
        public List<AccountItem> RealAccounts { get; set; }

        /// <summary>
        /// 判断是委托界面还是递单界面
        /// 委托只需要显示自定义列和组合表中字段
        /// 而递单界面不显示自定义和手动选择设置数量列
        /// </summary>
        private bool _isCommand;

        /// <summary>
        /// 判断是否委托列表
        /// </summary>
        private bool _isOrder;

        /// <summary>
        /// 缺省账号组名
        /// </summary>
        protected string DefualtGroupName { get; set; }

        #endregion

        #region 属性

        /// <summary>
        /// Holds the number of selected accounts in Accounts, not the list size. OnSetAccounts,
        /// AccountsFilter, GetTotalAccountCount and DoCheckAll recompute it after the list or the
        /// selections change.
        /// </summary>
        public int TotalAccountCount
        {
            get { return _TotalAccountCount; }
            set
            {
                SetProperty(ref _TotalAccountCount, value, "TotalAccountCount");
            }
        }

        /// <summary>
        /// Tri-state header check box: true when all are selected, false when none are, null when
        /// some are, as set by ReSetAllCheckBox. GroupSetAccounts also reads it to give new items
        /// their initial selection.
        /// </summary>
        public bool? IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                SetProperty(ref isAllSelected, value, "IsAllSelected");
            }
        }

        /// <summary>
        /// Set once from AccountViewParam, and the constructor sets IsOrder to its negation.
        /// DoCustomColumn uses it to choose which tagged columns the dialog offers.
        /// </summary>
        public bool IsCommand
        {
            get { return _isCommand; }
            set
            {
                SetProperty(ref _isCommand, value, "IsCommand");
            }
        }

        public bool IsOrder
        {
            get { return _isOrder; }
            set
            {
                SetProperty(ref _isOrder, value, "IsOrder");
            }
        }

        public ObservableCollection<LDAccountGroupInfoModel> AccountGroupInfos
        {
            get { return accountGroupInfos; }
            set
            {
                SetProperty(ref accountGroupInfos, value, "AccountGroupInfos");
            }
        }

        private LDAccountGroupInfoModel accountGroupInfo;

        /// <summary>
        /// Selecting a group is the main entry point for rebuilding the account list.
        /// </summary>
        public LDAccountGroupInfoModel AccountGroupInfo
        {
            get { return accountGroupInfo; }
            set
            {
                // SetProperty's result tells the hook whether the value actually differed. The
                // hook and the rebuild both run even when it did not, so assigning the same group
                // again still reloads the accounts.
                var result = SetProperty(ref accountGroupInfo, value, "AccountGroupInfo");
                OnAccountGroupChanged(value, result);
                // A null group leaves Accounts untouched, because GroupSetAccounts returns at
                // once.
                GroupSetAccounts(value);
            }
        }

        /// <summary>
        /// Only SetAccounts and SetIsPdNavTypeSelected read this list. Nothing in this class fills
        /// it, so SetAccounts does nothing until a derived class assigns it.
        /// </summary>
        public ObservableCollection<AccountItem> AllAccounts { get; set; }

        /// <summary>
        /// The visible list bound to the grid. OnSetAccounts, AccountsFilter, SetAccounts and
        /// GroupSetAccounts replace it as a whole rather than editing it, so bindings receive a new
        /// collection each time.
        /// </summary>
        public ObservableCollection<AccountItem> Accounts
        {
            get { return accounts; }
            set
            {
                SetProperty(ref accounts, value, "Accounts");
            }
        }

        public ObservableCollection<AccountItem> FilterAccounts
        {
            get { return filterAccounts; }
            set
            {
                SetProperty(ref filterAccounts, value, "FilterAccounts");
            }
        }

        /// <summary>
        /// Built fresh on each read from Accounts, so it follows the current text filter. An
        /// account hidden by AccountsFilter is left out even if its IsSelect is true.
        /// </summary>
        public List<AccountItem> SelectedAccounts
        {
            get
            {
                if (Accounts != null)
                {
                    return Accounts.Where(p => p.IsSelect).ToList();
                }
                return new List<AccountItem>();
            }
        }

        private AccountItem account;

        public AccountItem Account
        {
            get { return account; }
            set
            {
                SetProperty(ref account, value, "Account");
            }
        }

        public event ControlFocusHandler ControlFocusEvent;

        /// <summary>
        /// 账户组下拉展开的Command
        /// </summary>
        public DelegateCommand<object> GroupDownExpandCommand { get; private set; }
        #endregion


        #region 抽象方法
        /// <summary>
        /// 订阅成功
        /// </summary>
        public abstract void Subscribed();

        /// <summary>
        /// 取消订阅成功
        /// </summary>
        public abstract void UnSubscribed();

        /// <summary>
        /// 账户资金或者账户持仓发生变化
        /// </summary>
        public abstract void OnAccountPosiOrCapitalChanged();

        /// <summary>
        /// 账户发生变化
        /// </summary>
        public abstract void OnAccountChanged();

        /// <summary>
        /// 账户组发生变化
        /// </summary>
        public abstract void OnAccountGroupsChanged();

        /// <summary>
        /// 账户组更改事件
        /// </summary>
        public abstract void OnAccountGroupChanged(LDAccountGroupInfoModel value, bool isChanged);
        /// <summary>
        /// 组合参数过滤
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public abstract bool GroupSetFilter(AccountGroupData data);

        /// <summary>
        /// 账户参数过滤
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tempList"></param>
        /// <returns></returns>
        public abstract bool AccountSetFilter(AccountData data, List<AccountItem> tempList);

        /// <summary>
        /// 插入账户回调方法
        /// </summary>
        /// <param name="model"></param>
        public abstract void OnInsertAccount(AccountItem model);
        #endregion

        #region 方法
        /// <summary>
        /// Publishes a built list. When order_type is empty or the fair-trading value, the list
        /// keeps its build order; with either of the two specified-order values it is sorted by
        /// Index. Any other configured value leaves Accounts as GroupSetAccounts emptied it, though
        /// RealAccounts and the count are still refreshed.
        /// </summary>
        public virtual void OnSetAccounts(List<AccountItem> templist)
        {
            var sortField = ConfigCenter.Instance.GetConfigStr(ConfigType.ControlSetting, "order_type");

            // 不配置默认是公平
            if (string.IsNullOrEmpty(sortField) || sortField.Equals("公平交易"))
            {
                Accounts = new ObservableCollection<AccountItem>(templist);
            }
            else if (sortField.Equals("指定顺序") || sortField.Equals("账户下单-指定顺序"))
            {
                Accounts = new ObservableCollection<AccountItem>(templist.OrderBy(p => p.Index));
            }

            // RealAccounts keeps the list in build order and unfiltered. AccountsFilter rebuilds
            // Accounts from it, so filtering drops the Index ordering applied above.
            RealAccounts = new List<AccountItem>(templist);

            if (Accounts != null)
            {
                TotalAccountCount = Accounts.Where(p => p.IsSelect).Count();
            }
        }

        /// <summary>
        /// Reloads the group list from AccountGroupDC. The constructor does not call this, so
        /// derived classes must. Clearing in place keeps an existing collection, but
        /// GetAccountGroupInfos replaces it with a sorted copy anyway.
        /// </summary>
        public void InitAccountGroup()
        {
            if (AccountGroupInfos != null)
            {
                AccountGroupInfos.Clear();
            }
            else
            {
                AccountGroupInfos = new ObservableCollection<LDAccountGroupInfoModel>();
            }
            GetAccountGroupInfos();
        }

        /// <summary>
        /// Handles a group list pushed through the event aggregator. The list is built on the
        /// plugin worker, then swapped in on the UI dispatcher, keeping the previously selected
        /// group where possible.
        /// </summary>
        private void GroupChangedRecevied(AccountGroupEvent arg)
        {
            if (arg == null || arg.GroupInfo == null)
            {
                return;
            }
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
                {
                    // Snapshot of the current group's name and id, taken before the list is
                    // replaced, so the selection can be restored by GroupID afterwards.
                    LDAccountGroupInfoModel temp = new LDAccountGroupInfoModel();
                    if (AccountGroupInfo != null)
                    {
                        temp.AccountGroupName = AccountGroupInfo.AccountGroupName;
                        temp.GroupID = AccountGroupInfo.GroupID;
                    }

                    var tempList = new List<LDAccountGroupInfoModel>();
                    // Looks for a type-0 group owned by the current operator. OperatorAccount must
                    // be numeric, since it goes through int.Parse.
                    var opors = arg.GroupInfo.Where(p => p.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount) && p.pd_account_group_type == 0); 
                    // Without such a group, a synthetic all-accounts entry with GroupID 0 is
                    // added. GroupSetAccounts treats GroupID 0 as every account.
                    if (opors == null || opors.Count() == 0)
                    {
                        tempList.Add(new LDAccountGroupInfoModel() { GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });
                    }

                    if (arg.GroupInfo != null)
                    {
                        // Which group types pass depends on GridName. The third clause accepts
                        // type 0 for any grid, and types 1 and 3 for any grid except the two named
                        // ones. So a type-3 group passes everywhere except
                        // IncomeSwapCommandInputView, and a type-4 group passes only in
                        // ProductSwitchCommandView or IncomeSwapCommandInputView.
                        foreach (UnitGroupSetModel ss in arg.GroupInfo.Where(p=>
                            //委托和下单界面排除融资融券账户场外期权账户
                            (GridName == "ProductSwitchCommandView" && (p.pd_account_group_type == 3 || p.pd_account_group_type == 1 || p.pd_account_group_type == 4 || p.pd_account_group_type == 5 || p.pd_account_group_type == 0)) ||
                            //融资融券批量下单排除：资金账户
                            (GridName == "MultiRzrqOrderView" && p.pd_account_group_type == 3) ||
                            //批量下单和信用下单可以看到：资金账户 融资融券账户 全部账户
                            (p.pd_account_group_type == 0 || (GridName != "MultiRzrqOrderView" && GridName != "IncomeSwapCommandInputView" && (p.pd_account_group_type == 1 || p.pd_account_group_type == 3 || p.pd_account_group_type == 0))) ||
                            //收益互换界面只能看到自己创建的账户
                            (GridName == "IncomeSwapCommandInputView" && p.pd_account_group_type == 4)))
                        {
                            //排序默认0
                            int sort=0;
                            // remark_info holds the display order. A missing or non-numeric value
                            // leaves sort at 0, so such groups sort together ahead of any positive
                            // index.
                            int.TryParse(ss.remark_info,out sort);
                            // Type-0 groups get GroupID 0, so they share the all-accounts id and
                            // load every account rather than their detail rows.
                            var s = new LDAccountGroupInfoModel()
                            {
                                GroupID = ss.pd_account_group_type == 0 ? 0 : ss.group_no,
                                AccountGroupName = ss.GroupName,
                                index = sort
                            };
                            if (ss.DetailInfoDatas != null)
                            {
                                foreach (UnitGroupDetailModel ss1 in ss.DetailInfoDatas)
                                {
                                    s.DetailInfoDatas.Add(ss1);
                                }
                            }
                            tempList.Add(s);
                        }
                    }

                    // The collection and the selection are replaced on the UI thread because they
                    // are bound. Setting AccountGroupInfo here runs OnAccountGroupChanged again
                    // and rebuilds Accounts.
                    Dispatcher.Invoke(() =>
                        {
                            // OrderBy is stable, so groups with equal index keep their insertion
                            // order, and the synthetic entry added first stays first among index
                            // 0.
                            AccountGroupInfos = new ObservableCollection<LDAccountGroupInfoModel>(tempList.OrderBy(p=>p.index));
                            AccountGroupInfo =
                                AccountGroupInfos.FirstOrDefault(o => o.GroupID == temp.GroupID);
                            // If the previous group is gone, the first group after sorting is
                            // taken. An empty list leaves the selection null and Accounts
                            // unchanged.
                            if (AccountGroupInfo == null)
                            {
                                AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                            }
                        });
                });
        }

        /// <summary>
        /// 获取账户组
        /// </summary>
        private void GetAccountGroupInfos()
        {

            //获取有效账户组
            var data = AccountGroupDC.Ins.FindAll(p => p.IsValid);
            // With no valid groups, only the all-accounts entry is offered.
            if (data == null || data.Count == 0)
            {
                var temp = new LDAccountGroupInfoModel()
                {
                    GroupID = 0,
                    AccountGroupName = "全部账号",
                    Productname = "全部账户"
                };
                AccountGroupInfos.Add(temp);
            }
            else
            {
                // Same owner check as the event path, but it reads the data-centre fields OporNo
                // and AccountGroupType.
                var opors = data.Where(p => p.OporNo == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount) && p.AccountGroupType == 0);
                if (opors == null || opors.Count() == 0)
                {
                    var temp = new LDAccountGroupInfoModel() { GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" };
                    AccountGroupInfos.Add(temp);
                }
                foreach (AccountGroupData g in data)
                {
                    // Unlike the event path, group-type selection here is delegated to the derived
                    // GroupSetFilter.
                    if (GroupSetFilter(g))
                    {
                        List<UnitGroupDetailModel> u = new List<UnitGroupDetailModel>();
                        foreach (AccountGroupDetailData m in g.DetailInfoDatas)
                        {
                            UnitGroupDetailModel a = new UnitGroupDetailModel(m);
                            u.Add(a);
                        }
                        var index = 0;
                        // RemarkInfo gives the sort index; an unparsable value yields 0.
                        int.TryParse(g.RemarkInfo,out index);
                        // Productname copies the group name here, while the event path leaves it
                        // unset for real groups.
                        AccountGroupInfos.Add(new LDAccountGroupInfoModel
                                                  {
                                                      GroupID = g.AccountGroupType == 0 ? 0:g.GroupNo,
                                                      AccountGroupName = g.GroupName,
                                                      DetailInfoDatas = u,
                                                      Productname = g.GroupName,
                                                      index = index
                                                  });
                    }                   
                }
                
            }

            // Sorting creates a new collection, replacing the one InitAccountGroup cleared, so
            // bindings receive a change notification.
            AccountGroupInfos = new ObservableCollection<LDAccountGroupInfoModel>(AccountGroupInfos.OrderBy(p=>p.index));

            // A configured default group name is tried first. If no entry has that name, the
            // selection becomes null and falls through to the first group below.
            if (!string.IsNullOrWhiteSpace(DefualtGroupName))
            {
                AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == DefualtGroupName);
            }

            // If no default name is set and a group is already selected, that selection object is
            // kept as it is, even though the list was rebuilt.
            if (AccountGroupInfo == null)
            {
                AccountGroupInfo = AccountGroupInfos.FirstOrDefault();                
            }
        }

        /// <summary>
        /// 计算选中账号数量
        /// </summary>
        /// <returns></returns>
        public int GetTotalAccountCount()
        {
            // Also writes the count into TotalAccountCount, so calling it refreshes the bound
            // value. A null list counts as 0.
            TotalAccountCount = Accounts == null
                                    ? 0
                                    : Accounts.Where(p => p.IsSelect).Count();
            return TotalAccountCount;
        }

        /// <summary>
        /// 账号选中状态
        /// </summary>
        /// <returns></returns>
        public bool? ReSetAllCheckBox()
        {
            // Returns false without touching IsAllSelected when there is no list.
            if (Accounts == null)
            {
                return false;
            }
            // Example: with 5 accounts, 5 selected gives true, 0 gives false and 2 gives null. An
            // empty list counts as all selected, since 0 selected equals 0 items.
            if (GetTotalAccountCount() == Accounts.Count()) //全选
            {
                IsAllSelected = true;
            }
            else if (GetTotalAccountCount() == 0) //为选
            {
                IsAllSelected = false;
            }
            else //已选
            {
                IsAllSelected = null;
            }

            return IsAllSelected;
        }

        /// <summary>
        /// 账户过滤
        /// </summary>
        /// <param name="text"></param>
        public void AccountsFilter(string text)
        {
            // Runs through Dispatcher.BeginInvoke with the key "AccountsFilter". Filtering builds
            // new collections from the same AccountItem instances, so selections on hidden items
            // survive and return when the filter is cleared.
            Dispatcher.BeginInvoke(() =>
            {
                if (RealAccounts == null)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(text))
                {
                    Accounts = new ObservableCollection<AccountItem>(RealAccounts);
                }
                else
                {
                    // String.Contains is an ordinal, case-sensitive substring test on StringName.
                    Accounts = new ObservableCollection<AccountItem>(RealAccounts.Where(p => p.AccountInfo.StringName.Contains(text)));
                }

                if (Accounts != null)
                {
                    TotalAccountCount = Accounts.Where(p => p.IsSelect).Count();
                }
            }, "AccountsFilter", 360);
        }
        #endregion

        #region 订阅与取消
        /// <summary>
        /// 订阅
        /// </summary>
        private void Subscribe()
        {
            #region 订阅账户组
            // The group and asset-change feeds and both aggregator events are always joined. The
            // capital, position, exchange-group, account and product feeds are joined only when
            // the matching _param flag is set. Capital and position use _param.FilterData; the
            // rest use NoFilter.
            AccountGroupToken = DataChangedHelper.Subscribe<AccountGroupData>(FilterData.NoFilter, AccountGroupDataChanged);
            #endregion

            #region 账户资金
            if (_param.SubCapital)
                CapitalToken = DataChangedHelper.Subscribe<CapitalData>(_param.FilterData, CapitalChanged);
            #endregion

            #region 股票持仓
            if (_param.SubPosi)
                PosiToken = DataChangedHelper.Subscribe<StockPosiData>(_param.FilterData, PosiDataChanged);
            #endregion

            #region 交易组

            if (_param.SubExchGroup)
                ExchGroupToken = DataChangedHelper.Subscribe<ExchGroupData>(FilterData.NoFilter, ExchGroupDataChanged);
            #endregion

            #region 账户

            if (_param.SubAccount)
                AccountToken = DataChangedHelper.Subscribe<AccountData>(FilterData.NoFilter, AccountDataChanged);
            #endregion

            #region 产品数据

            if (_param.SubPd)
                ProductToken = DataChangedHelper.Subscribe<ProductData>(FilterData.NoFilter, ProductDataChanged);

            #endregion

            #region 可用资金
            ProductAssetChangeToken = DataChangedHelper.Subscribe<ProductAssetChangeData>(FilterData.NoFilter, ProductAssetChangeDataChanged);
            #endregion

            #region 账户组更改接受指令
            // No thread option is given, so Prism calls the handler on the publisher's thread.
            // That is why the handler moves its work onto WorkDispatcher.
            EventAggregator.GetEvent<PubSubEvent<AccountGroupEvent>>().Subscribe(GroupChangedRecevied);
            #endregion

            #region 排序账户
            EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Subscribe(SortAccounts);
            #endregion

            // Because Subscribe runs from the base constructor, this override runs before the body
            // of the derived constructor.
            Subscribed();
        }

        /// <summary>
        /// Recomputes account indexes in the configuration, then rebuilds the current group's list
        /// so the new order takes effect through OnSetAccounts.
        /// </summary>
        private void SortAccounts(SortAccount arg)
        {
            ConfigCenter.Instance.SetAccountIndex();
            GroupSetAccounts(AccountGroupInfo);
        }

        /// <summary>
        /// Matches each displayed account to the updated data by product, exchange group and asset
        /// account numbers, and updates it in place. The list itself is not rebuilt, so a newly
        /// added account appears only when the group is reloaded.
        /// </summary>
        private void AccountDataChanged(DataChangedEventArgs<AccountData> accountData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (Accounts == null || accountData == null || accountData.Datas == null)
                    return;

                bool isChanged = false;
                foreach (AccountItem account in Accounts)
                {
                    var newAccount =
                        accountData.Datas.FirstOrDefault(
                             p =>
                             p.Product.No == account.AccountInfo.ProductNo &&
                             p.ExchGroup.No == account.AccountInfo.ExchGroupNo &&
                             p.AssetAccount.No ==
                             account.AccountInfo.AssetAccoNo);

                    if (newAccount != null)
                    {
                        account.AccountInfo.UpdateAccount(newAccount);
                        isChanged = true;
                    }
                }

                // The hook fires once per batch, and only if at least one displayed account
                // matched.
                if (isChanged)
                    OnAccountChanged();
            });
        }

        /// <summary>
        /// 交易池更新
        /// </summary>
        /// <param name="exchGroupData"></param>
        private void ExchGroupDataChanged(DataChangedEventArgs<ExchGroupData> exchGroupData)
        {
            // Matched by product and exchange group only, so one exchange-group record updates
            // every asset account under it.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (Accounts == null || exchGroupData == null || exchGroupData.Datas == null)
                    return;

                bool isChanged = false;
                foreach (AccountItem account in Accounts)
                {
                    var exchGroup =
                        exchGroupData.Datas.FirstOrDefault(
                            p =>
                            p.PdNo == account.AccountInfo.ProductNo &&
                            p.No == account.AccountInfo.ExchGroupNo);

                    if (exchGroup != null)
                    {
                        account.AccountInfo.UpdateExchGroup(exchGroup);
                        isChanged = true;
                        // Besides AccountInfo, the item's own Nav and BeginEvaluNAVAsset are
                        // copied from the record.
                        account.Nav = exchGroup.NavAsset;
                        account.BeginEvaluNAVAsset = exchGroup.Nav.begin_evalu_nav_asset;
                    }
                }

                if (isChanged)
                    OnAccountChanged();
            });
        }

        /// <summary>
        /// 资金账户更新
        /// </summary>
        /// <param name="capitalData"></param>
        private void CapitalChanged(DataChangedEventArgs<CapitalData> capitalData)
        {
            // Matched by the same three numbers through each record's GetAccount(). This raises
            // OnAccountPosiOrCapitalChanged rather than OnAccountChanged.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (Accounts == null)
                    return;

                bool isChanged = false;
                foreach (AccountItem account in Accounts)
                {
                    var capital =
                        capitalData.Datas.FirstOrDefault(
                            p => p.GetAccount().Product.No ==account.AccountInfo.ProductNo && p.GetAccount().ExchGroup.No ==
                                account.AccountInfo.ExchGroupNo && p.GetAccount().AssetAccount.No ==account.AccountInfo.AssetAccoNo);

                    if (capital != null)
                    {
                        isChanged = true;
                        account.AccountInfo.UpdateCapital(capital);
                    }
                }

                if (isChanged)
                    OnAccountPosiOrCapitalChanged();
            });
        }

        private void PosiDataChanged(DataChangedEventArgs<StockPosiData> posiData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
                {
                    if (Accounts == null)
                        return;
                    bool isChanged = false;
                    foreach (AccountItem account in Accounts)
                    {
                        if (account.StockPositionInfo.StockCodeNo == 0)
                            return;
                        // A position is matched by the account's three numbers plus the item's
                        // StockCodeNo, so each item tracks one security. Records without an
                        // account or a code are passed over.
                        var stockPosis =
                                posiData.Datas.FirstOrDefault(
                                    p =>p.GetAccount() != null && p.GetAccount().Product.No == account.AccountInfo.ProductNo && p.GetAccount().ExchGroup.No == account.AccountInfo.ExchGroupNo&& p.GetAccount().AssetAccount.No == account.AccountInfo.AssetAccoNo && p.Code != null && p.Code.CodeInfo.CodeNo == account.StockPositionInfo.StockCodeNo);
                        if (stockPosis != null)
                        {
                            isChanged = true;
                            account.StockPositionInfo.UpdateStockPosiData(stockPosis);
                        }
                    }
                    if (isChanged)
                        OnAccountPosiOrCapitalChanged();
                });
        }

        /// <summary>
        /// 产品数据变化
        /// </summary>
        /// <param name="productData"></param>
        private void ProductDataChanged(DataChangedEventArgs<ProductData> productData)
        {
            // Matched by product number alone, so all accounts of one product update together, and
            // each item's asset change is recomputed afterwards.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (Accounts == null) return;
                foreach (AccountItem account in Accounts)
                {
                    var product =
                        productData.Datas.FirstOrDefault(p => p.No == account.AccountInfo.ProductNo);

                    if (product != null)
                    {
                        account.AccountInfo.UpdatePorduct(product);
                        account.UpdateAssetChange();
                    }
                }
                // Unlike the other handlers, this raises OnAccountChanged after every batch, even
                // when nothing matched.
                OnAccountChanged();
            });
        }

        /// <summary>
        /// 账户组数据变化
        /// </summary>
        /// <param name="accountGroupData"></param>
        private void AccountGroupDataChanged(DataChangedEventArgs<AccountGroupData> accountGroupData)
        {
            // Merges changed groups into a copy of the current list. The bound collection is
            // replaced only when the selected group's details changed or nothing is selected.
            if (accountGroupData == null) return;
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // groupno is captured before merging so the same group can be selected again. With
                // no selection it is 0, the all-accounts id.
                int groupno = AccountGroupInfo == null ? 0 : AccountGroupInfo.GroupID;
                bool isGroupnoExec = false; //添加多账户组id受管控

                // New groups are added to this copy, while existing entries are edited in place on
                // the shared model objects.
                var groups = accountGroupInfos == null ? new List<LDAccountGroupInfoModel>() : accountGroupInfos.ToList();

                foreach (AccountGroupData Group in accountGroupData.Datas)
                {
                    // && binds tighter than ||, so an entry matches by GroupID, or by name only
                    // when the incoming name is the all-accounts name. This catches type-0 groups,
                    // whose list id is 0 but whose GroupNo may differ.
                    LDAccountGroupInfoModel g =
                       groups.FirstOrDefault(p => p.GroupID == Group.GroupNo || p.AccountGroupName == Group.GroupName && Group.GroupName == "全部账号");
                    if (g == null)
                    {
                        //改变之后的值
                        LDAccountGroupInfoModel m = new LDAccountGroupInfoModel();

                        // Same type rules as GroupChangedRecevied, but with no
                        // IncomeSwapCommandInputView case. So a type-4 group is added only for
                        // ProductSwitchCommandView. Groups added here get no index from
                        // RemarkInfo.
                        if ((   //场外期权下单界面不显示融资融券账户组和普通用户
                                (GridName == "ProductSwitchCommandView" && (Group.AccountGroupType == 3 || 
                                                                            Group.AccountGroupType == 1 ||
                                                                            Group.AccountGroupType == 4 ||
                                                                            Group.AccountGroupType == 5 ||
                                                                            Group.AccountGroupType == 0)) ||
                                //融资融券批量下单排除：资金账户
                                (GridName == "MultiRzrqOrderView" && Group.AccountGroupType == 3) ||
                                //batch下单区分账户类型
                                (Group.AccountGroupType == 0 ||
                                (
                                    GridName != "MultiRzrqOrderView" &&
                                    (Group.AccountGroupType == 1 ||
                                     Group.AccountGroupType == 3 ||
                                     Group.AccountGroupType == 0))))

                            )
                        {
                            m.GroupID = Group.AccountGroupType == 0 ? 0:Group.GroupNo;

                            m.AccountGroupName = Group.GroupName;
                            if (Group.DetailInfoDatas != null)
                            {
                                // isGroupnoExec marks that the selected group's details changed.
                                // It is set only when the change carries detail rows.
                                if (groupno == Group.GroupNo)
                                {
                                    isGroupnoExec = true;
                                }
                                foreach (AccountGroupDetailData o in Group.DetailInfoDatas)
                                {
                                    UnitGroupDetailModel p = new UnitGroupDetailModel(o);
                                    m.DetailInfoDatas.Add(p);
                                }
                            }

                            groups.Add(m);
                        }
                    }
                    else
                    {
                        //只改名字
                        g.AccountGroupName = Group.GroupName;                        
                        if (Group.DetailInfoDatas != null)
                        {
                            if (groupno == Group.GroupNo)
                            {
                                isGroupnoExec = true;
                            }
                            // Detail rows are replaced, not merged, so the group's membership
                            // becomes exactly the incoming list.
                            g.DetailInfoDatas = new List<UnitGroupDetailModel>();
                            foreach (AccountGroupDetailData o in Group.DetailInfoDatas)
                            {
                                UnitGroupDetailModel p = new UnitGroupDetailModel(o);
                                g.DetailInfoDatas.Add(p);
                            }
                        }
                    }
                }

                // Reassigning the selection rebuilds Accounts with the new membership. If the
                // selected id is no longer in the list, the selection becomes null and Accounts is
                // left as it was.
                if (isGroupnoExec || AccountGroupInfo == null)
                {
                    Dispatcher.Invoke(() =>
                    {
                        AccountGroupInfos = new ObservableCollection<LDAccountGroupInfoModel>(groups.OrderBy(p=>p.index));
                        AccountGroupInfo =
                            AccountGroupInfos.FirstOrDefault(o => o.GroupID == groupno);
                    });
                }

                OnAccountGroupsChanged();
            });
        }

        /// <summary>
        /// 可用资金发生变化
        /// </summary>
        /// <param name="accountChangeData"></param>
        private void ProductAssetChangeDataChanged(DataChangedEventArgs<ProductAssetChangeData> accountChangeData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (Accounts == null || accountChangeData == null || accountChangeData.Datas == null)
                    return;

                bool isChanged = false;

                foreach (AccountItem account in Accounts)
                {
                    // Any record carrying an account's product number triggers that item's
                    // recalculation. The record itself is not passed to UpdateAssetChange.
                    var newAccountChange = accountChangeData.Datas.FirstOrDefault(p => p.ProductNo == account.AccountInfo.ProductNo);
                    if (newAccountChange != null)
                    {
                        account.UpdateAssetChange();
                        isChanged = true;
                    }
                }

                if (isChanged)
                    OnAccountChanged();
            });
        }

        /// <summary>
        /// Releases every feed token, including those left unset when a _param flag was off. It
        /// then drops the aggregator handlers and finally calls the derived hook.
        /// </summary>
        private void UnSubscribe()
        {
            DataChangedHelper.Unsubscribe<CapitalData>(CapitalToken);
            DataChangedHelper.Unsubscribe<ExchGroupData>(ExchGroupToken);
            DataChangedHelper.Unsubscribe<AccountGroupData>(AccountGroupToken);
            DataChangedHelper.Unsubscribe<AccountData>(AccountToken);
            DataChangedHelper.Unsubscribe<StockPosiData>(PosiToken);
            DataChangedHelper.Unsubscribe<ProductData>(ProductToken);
            DataChangedHelper.Unsubscribe<ProductAssetChangeData>(ProductAssetChangeToken);
            EventAggregator.GetEvent<PubSubEvent<AccountGroupEvent>>().Unsubscribe(GroupChangedRecevied);
            EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Unsubscribe(SortAccounts);
            UnSubscribed();
        }
        #endregion

        /// <summary>
        /// Order matters here. _param, IsCommand and the grid name are set before Subscribe,
        /// because the group handlers read GridName as soon as events arrive. The group list is not
        /// loaded here.
        /// </summary>
        public AccountViewModel(AccountViewParam param)
        {
            _clientType = param.ClientType;
            _configType = param.ConfigType;

            _param = param;
            IsCommand = param.IsCommand;
            IsOrder = !IsCommand;
            SetGridName(_param.GridName, _param.GridView);
            Subscribe();
            
            // The command is created after Subscribe, so it exists only once the feeds are joined.
            GroupDownExpandCommand = new DelegateCommand<object>(OnGroupDownExpandCommandExecuted);
        }

        /// <summary>
        /// Clearing the selection lets the drop-down open with no chosen group. GroupSetAccounts
        /// ignores null, so the account list stays as it was.
        /// </summary>
        void OnGroupDownExpandCommandExecuted(object obj)
        {
            AccountGroupInfo = null;
            //控件焦点
            ControlFocusEvent("cbxAccount");
        }

        /// <summary>
        /// 逆初始化处理
        /// </summary>
        public override void UnInit()
        {
            UnSubscribe();
        }

        /// <summary>
        /// Starts false, so items built on the first group load are unselected until the user
        /// checks all. A null state becomes true when a group loads.
        /// </summary>
        private bool? isAllSelected = false;
        private ObservableCollection<LDAccountGroupInfoModel> accountGroupInfos = new ObservableCollection<LDAccountGroupInfoModel>();
        private ObservableCollection<AccountItem> accounts = new ObservableCollection<AccountItem>();
        private ObservableCollection<AccountItem> filterAccounts = new ObservableCollection<AccountItem>();
        private ICommand _checkAllCommand;
        /// <summary>
        /// 全选command
        /// </summary>
        public ICommand CheckAllCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return _checkAllCommand ?? (_checkAllCommand = new DelegateCommand(DoCheckAll));
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        private void DoCheckAll()
        {
            // Applies the header state to the visible items only; items hidden by the text filter
            // keep their own state. The count is then recomputed and the derived hook is told the
            // new header state.
            foreach (var item in Accounts)
                item.SetIsSelect(IsAllSelected.Value);
            TotalAccountCount = Accounts.Where(p => p.IsSelect).Count();
            OnCheckAll(IsAllSelected);
        }
        /// <summary>
        /// 重新计算
        /// </summary>
        public abstract void DoReCalc();
        /// <summary>
        /// 全选表格操作方法
        /// </summary>
        /// <param name="isSelectedAll"></param>
        public abstract void OnCheckAll(bool? isSelectedAll);

        private ICommand customColumnsCommand;
        /// <summary>
        /// 自定义列command
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                return customColumnsCommand ?? (customColumnsCommand = new DelegateCommand(DoCustomColumn));
            }
        }
        /// <summary>
        /// 设置表格名称和表格
        /// </summary>
        public void SetGridName(string GridName, RadGridView gridView)
        {
            // GridName also drives the group-type rules in GroupChangedRecevied and
            // AccountGroupDataChanged, so it must be set before any group event arrives.
            this.GridName = GridName;
            this.gridView = gridView;
            SetRadGridView();
        }
        /// <summary>
        /// 为gridView设置自定义列
        /// </summary>
        public void SetRadGridView()
        {
            //设置列数据
            GridFieldManager.InitGridField(GridName, gridView);
        }

        /// <summary>
        /// The grid handed in through AccountViewParam; it is used for column setup, the
        /// custom-column dialog and export.
        /// </summary>
        public RadGridView gridView { get;private set; }

        public string GridName { get; private set; }

        /// <summary>
        /// 自定义列事件
        /// </summary>
        private void DoCustomColumn()
        {
            // The predicate decides which columns the dialog lists. Untagged columns always
            // appear, plus those tagged Command in command mode or Order otherwise. For example, a
            // column tagged Order is hidden from a command view's dialog.
            GridParamDlgViewModel dlg = new GridParamDlgViewModel(GridName, gridView, item =>
                {
                    if (IsCommand)
                    {
                        if (item.Tag == null || string.IsNullOrWhiteSpace(item.Tag.ToString()))
                            return true;
                        if (item.Tag.ToString() == "Command")
                            return true;
                        return false;
                    }
                    if (item.Tag == null || string.IsNullOrWhiteSpace(item.Tag.ToString()))
                        return true;
                    if (item.Tag.ToString() == "Order")
                        return true;
                    return false;

                });
            // The dialog receives the grid itself, so column choices apply to this view's grid.
            ShowDialog<GridParamDlgView>(dlg);

        }

        private ICommand _exportDataCommand;
        /// <summary>
        /// 导出gridView的数据
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                return _exportDataCommand ?? (_exportDataCommand = new DelegateCommand(ExportData));
            }
        }

        /// <summary>
        /// 导出gridView的数据
        /// </summary>
        private void ExportData()
        {
            // Exports the current grid contents; the view model is passed along with the grid.
            var export = new GridViewExportHelper();
            export.Export(gridView, this);
        }

        /// <summary>
        /// 设置账户组
        /// </summary>
        /// <param name="accountGroup"></param>
        public virtual void GroupSetAccounts(LDAccountGroupInfoModel accountGroup)
        {
            // Rebuilds the list for a group. GroupID 0 takes every account from AccountDC; any
            // other id looks up each detail row in Index order. A candidate becomes an item only
            // if it passes AccountSetFilter, which receives the list built so far, and the product
            // filter.
            if (accountGroup == null)
                return;
            List<AccountItem> tempList = new List<AccountItem>();
            // Accounts and RealAccounts are emptied first, so the view shows nothing until
            // OnSetAccounts publishes the result.
            Accounts = new ObservableCollection<AccountItem>();
            RealAccounts = new List<AccountItem>();
            var allAccounts = AccountDC.Ins.AllAccount();
            if (accountGroup.GroupID == 0)
            {
                //查询所有账号
                foreach (AccountData accountData in allAccounts)
                {
                    if (AccountSetFilter(accountData, tempList)&&FilterAccountHelper.filterOrderAccountByPdNo(accountData.Product.No))
                    {
                        // A partial header state is turned into true, so new items are created
                        // selected. A false state creates them unselected.
                        if (!IsAllSelected.HasValue)
                        {
                            IsAllSelected = true;
                        }
                        AccountItem temp = new AccountItem(new AccountInfo(accountData), IsAllSelected == null || IsAllSelected == true, null, Dir,  false);
                        // In this branch the hook sees the item before it joins tempList; in the
                        // group branch below it runs after the item is added.
                        OnInsertAccount(temp);
                        tempList.Add(temp);
                    }
                }
            }
            else
            {
                // Detail rows are read from the AccountGroupInfo property, not the accountGroup
                // argument, so they come from the current selection.
                foreach (UnitGroupDetailModel detailUnit in AccountGroupInfo.DetailInfoDatas.OrderBy(p => p.Index)
                    )
                {
                    AccountData accountData = allAccounts
                        .FirstOrDefault(o =>
                                        {
                                            // A row matches an account only when the exchange
                                            // group, product and asset account all agree. A row
                                            // with no matching account is skipped.
                                            if (detailUnit.exch_group_no.CompareTo(o.ExchGroup.No) == 0)
                                                if (detailUnit.pd_no.CompareTo(o.Product.No) == 0)
                                                    return detailUnit.asset_acco_no == o.AssetAccount.No;
                                            return false;
                                        });
                    if (accountData != null
                        && (AccountSetFilter(accountData,tempList))&&FilterAccountHelper.filterOrderAccountByPdNo(accountData.Product.No))
                    {
                        if (!IsAllSelected.HasValue)
                        {
                            IsAllSelected = true;
                        }
                        AccountItem temp = new AccountItem(new AccountInfo(accountData), IsAllSelected == null || IsAllSelected == true, detailUnit, Dir,  false);
                        tempList.Add(temp);
                        OnInsertAccount(temp);
                    }
                }
            }
            // Hands the list to the overridable publisher, which sets Accounts, RealAccounts and
            // the selected count.
            OnSetAccounts(tempList);
        }

        /// <summary>
        /// 获取所有账号
        /// </summary>
        /// <param name="operatorNo"></param>
        protected void SetAccounts(string operatorNo)
        {
            // Filters AllAccounts to products the operator supports and replaces Accounts. When
            // AllAccounts is null or empty it returns, leaving the old list. RealAccounts and
            // TotalAccountCount are not updated here.
            if (AllAccounts == null)
                return;
            if (AllAccounts.Count <= 0)
                return;
            Accounts =
                new ObservableCollection<AccountItem>(
                    AllAccounts.Where(
                        t =>
                        AccountDC.Ins.OperatorSupportPdDC.ExistsOpertorPd(operatorNo,
                                                                                                   t.PdNo))
                    );
        }

        /// <summary>
        /// Pushes the flag into all three lists. An item present in several lists simply receives
        /// the same value again.
        /// </summary>
        protected void SetIsPdNavTypeSelected(bool isPdNavTypeSelected)
        {
            if (Accounts != null && Accounts.Count > 0)
            {
                foreach (AccountItem accounts in Accounts)
                {
                    accounts.IsPdNavTypeSelected = isPdNavTypeSelected;
                }
            }

            if (AllAccounts != null && AllAccounts.Count > 0)
            {
                foreach (AccountItem accounts in AllAccounts)
                {
                    accounts.IsPdNavTypeSelected = isPdNavTypeSelected;
                }
            }

            if (RealAccounts !=null && RealAccounts.Count>0)
            {
                foreach (AccountItem accounts in RealAccounts)
                {
                    accounts.IsPdNavTypeSelected = isPdNavTypeSelected;
                }
            }
        }
    }
}
