/*
 * Drives a futures command entry screen that turns one volume figure into per-account order
 * quantities across the account groups of a chosen investment group, then sends them as commands.
 * Choosing an investment group rebuilds the nested AccountGroups/AccountItem tree from the account
 * data center, and data-change subscriptions keep capital, positions, accounts, exchange groups
 * and products on those items current. DoCalcQty runs CalcOneQty for each selected account:
 * quantity type, then split between groups, then split within the group, then a cap by capital or
 * closable volume. DoOK and DoOrder set directions, optionally run the risk dialog, build one
 * StockCommandInfoRsp per account and pass the batch to the risk model for confirmation. Most work
 * is queued with WorkDispatcher under PluginID; Init must run before use, and UnInit releases
 * subscriptions and saves configuration.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.DataCenter.Global;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    /// <summary>
    /// Screen model built on TradeBaseViewModel. Price, Volume, QtyTypeInfo, AllotTypeInfo,
    /// SelectedContractCode, _localConfig and the _notCalc flags used below are not declared in
    /// this class; the constructor fixes the client and config types that the rest of the class
    /// reads.
    /// </summary>
    public class FutuInvestCommandViewModel : TradeBaseViewModel
    {
        #region 成员
        private bool _isShowPankou = true;

        /// <summary>
        /// The eight button captions are filled by InitBtnContent. When a direction is selected,
        /// its caption is copied into OKContenName, so the confirm button always shows the chosen
        /// direction's wording.
        /// </summary>
        private string _buyOpenBtnContent;
        private string _buyCloseBtnContent;
        private string _longAimRatioBtnContent;
        private string _sellOpenBtnContent;
        private string _sellCloseBtnContent;
        private string _shortAimRatioBtnContent;
        private string _sellCloseTodayBtnContent;
        private string _buyCloseTodayBtnContent;

        /// <summary>
        /// There is one flag per direction. Setters react only when a flag turns true and never
        /// clear the others, so code that switches direction (CalcByDoubleClickPosiInfo) clears the
        /// rest explicitly. Later methods test the flags in a fixed order, so the first true flag
        /// decides.
        /// </summary>
        private bool _isSelectBuyOpen;
        private bool _isSelectBuyClose;
        private bool _isSelectBuyCloseToday;
        private bool _isSelectSellOpen;
        private bool _isSelectSellClose;
        private bool _isSelectSellCloseToday;
        /// <summary>
        /// Shown only when the selected contract's exchange is CoZC, as decided in
        /// OnStockCodeChanged; every other exchange hides the close-today choices.
        /// </summary>
        private Visibility _visibleColseToday = Visibility.Collapsed;

        /// <summary>
        /// Holds only valid groups of type InvestMulti, rebuilt by GetInvestGroupInfos. Groups
        /// whose detail entries point at unknown account groups keep only the entries that resolve.
        /// </summary>
        private ObservableCollection<InvestGroupInfo> _investGroupInfos = new ObservableCollection<InvestGroupInfo>();
        private InvestGroupInfo _investGroupInfo;
        /// <summary>
        /// The allotment type chosen here splits the computed quantity between account groups. The
        /// inherited AllotTypeInfo then splits each group's share between the accounts inside it.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _investAllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private OrderQtyTypeInfo _investAllotTypeInfo;
        private bool _isLockInvestAllot;
        private ObservableCollection<OperatorInfoModel> _operatorInfos = new ObservableCollection<OperatorInfoModel>();
        private OperatorInfoModel _operatorInfo;
        /// <summary>
        /// Nullable so a third "mixed" state can exist. OnInvestGroupsChanged turns null into true
        /// as soon as it adds an account.
        /// </summary>
        private bool? _isAllSelected = false;
        /// <summary>
        /// Replaced with a new collection on every investment-group change instead of being edited
        /// in place; handlers that loop over it re-read the property each time.
        /// </summary>
        private ObservableCollection<AccountGroup> _accountGroups = new ObservableCollection<AccountGroup>();
        //策略交易时间
        private InputMode _timeInputMode;
        /// <summary>
        /// Set in Init to 15:00:00 on the operator's init date. For non-PB systems it becomes the
        /// end date and end time of every command sent.
        /// </summary>
        private DateTime _commandEndDate;

        //投资方向
        private OrderQtyTypeInfo _selectInvestmentType;
        /// <summary>
        /// A fixed list of three hedge types built in Init. The selected item's Qty_type is used as
        /// the hedge type for position lookups, margin requests, risk rows and commands.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _allinvestmentTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private string _okContenName;
        private int _totalAccountCount = 0;
        private long _totalOrderQty = 0;
        /// <summary>
        /// Read from configuration in InitBtnContent. When true, captions use long/short wording
        /// instead of buy/sell wording.
        /// </summary>
        private bool _isOrderWayBullBear;
        /// <summary>
        /// Created once. DoRiskCalc uses it for the trial-calculation dialog and DoOrder uses it
        /// for final confirmation; IsStock is turned off in Init.
        /// </summary>
        private RiskModel _riskModel = new RiskModel(ConfigType.Noknow);

        /// <summary>
        /// Tokens returned by DataChangedHelper.Subscribe are kept so that UnSubscribe releases
        /// exactly the subscriptions made in Subscribe.
        /// </summary>
        private SubscriptionToken AccountGroupToken;
        private SubscriptionToken CapitalToken;
        private SubscriptionToken PosiToken;
        private SubscriptionToken ExchGroupToken;
        private SubscriptionToken AccountToken;
        private SubscriptionToken ProductToken;

        /// <summary>
        /// Upper and lower limit prices from the latest quote. They stay 0 until UpdateQuotation
        /// runs, and CalcOneQty skips its limit clamp while a value is 0.
        /// </summary>
        private double _upPrice = 0;
        private double _downPrice = 0;

        //是否显示盘口
        public bool IsShowPankou { get { return _isShowPankou; } set { SetProperty(ref _isShowPankou, value); } }

        #endregion

        #region 属性

        #region 按钮名称
        //买开
        public string BuyOpenBtnContent { get { return _buyOpenBtnContent; } set { SetProperty(ref _buyOpenBtnContent, value); } }
        //买平
        public string BuyCloseBtnContent { get { return _buyCloseBtnContent; } set { SetProperty(ref _buyCloseBtnContent, value); } }
        //买多目标到
        public string LongAimRatioBtnContent { get { return _longAimRatioBtnContent; } set { SetProperty(ref _longAimRatioBtnContent, value); } }
        //卖开
        public string SellOpenBtnContent { get { return _sellOpenBtnContent; } set { SetProperty(ref _sellOpenBtnContent, value); } }
        //卖平
        public string SellCloseBtnContent { get { return _sellCloseBtnContent; } set { SetProperty(ref _sellCloseBtnContent, value); } }
        //卖空目标到
        public string ShortAimRatioBtnContent { get { return _shortAimRatioBtnContent; } set { SetProperty(ref _shortAimRatioBtnContent, value); } }
        //卖平今
        public string SellCloseTodayBtnContent { get { return _sellCloseTodayBtnContent; } set { SetProperty(ref _sellCloseTodayBtnContent, value); } }
        //买平今
        public string BuyCloseTodayBtnContent { get { return _buyCloseTodayBtnContent; } set { SetProperty(ref _buyCloseTodayBtnContent, value); } }
        #endregion

        #region 是否选中
        public bool IsSelectBuyOpen
        {
            get { return _isSelectBuyOpen; }
            set
            {
                // The equality guard makes OnDirChanged and its recalculation run only on a real
                // change. Setting the flag to false only stores it.
                if (_isSelectBuyOpen == value) return;
                SetProperty(ref _isSelectBuyOpen, value);
                if (value)
                {
                    // OnDirChanged restyles the panel, stores Dir, refreshes positions, resets
                    // Volume and recalculates, so a caption copied after it reflects the new
                    // state.
                    OnDirChanged((int)DirType.BuyOpen);
                    OKContenName = BuyOpenBtnContent;
                }
            }
        }

        /// <summary>
        /// Same pattern as the buy-open flag. In JudgeAimAccoDir this direction maps to OrderDir 1
        /// with ContrcDir 2.
        /// </summary>
        public bool IsSelectBuyClose
        {
            get { return _isSelectBuyClose; }
            set
            {
                if (_isSelectBuyClose == value) return;
                SetProperty(ref _isSelectBuyClose, value);
                if (value)
                {
                    OnDirChanged((int)DirType.BuyClose);
                    OKContenName = BuyCloseBtnContent;
                }
            }
        }

        /// <summary>
        /// Close-today variant. It maps to ContrcDir 3, and CalcOneQty caps it by today's closable
        /// volume instead of the total.
        /// </summary>
        public bool IsSelectBuyCloseToday
        {
            get { return _isSelectBuyCloseToday; }
            set
            {
                if (_isSelectBuyCloseToday == value) return;
                SetProperty(ref _isSelectBuyCloseToday, value);
                if (value)
                {
                    OnDirChanged((int)DirType.BuyCloseToday);
                    OKContenName = BuyCloseTodayBtnContent;
                }
            }
        }

        public bool IsSelectSellOpen
        {
            get { return _isSelectSellOpen; }
            set
            {
                if (_isSelectSellOpen == value) return;
                SetProperty(ref _isSelectSellOpen, value);
                if (value)
                {
                    OnDirChanged((int)DirType.SellOpen);
                    OKContenName = SellOpenBtnContent;
                }
            }
        }

        /// <summary>
        /// Sell-close maps to OrderDir 2, ContrcDir 2. CalcByDoubleClickPosiInfo selects it when
        /// the double-clicked position is short.
        /// </summary>
        public bool IsSelectSellClose
        {
            get { return _isSelectSellClose; }
            set
            {
                if (_isSelectSellClose == value) return;
                SetProperty(ref _isSelectSellClose, value);
                if (value)
                {
                    OnDirChanged((int)DirType.SellClose);
                    OKContenName = SellCloseBtnContent;
                }
            }
        }

        /// <summary>
        /// Sell close-today maps to OrderDir 2, ContrcDir 3. Like sell-close and buy-open, it
        /// passes direction argument 1 to SetFutuPosition.
        /// </summary>
        public bool IsSelectSellCloseToday
        {
            get { return _isSelectSellCloseToday; }
            set
            {
                if (_isSelectSellCloseToday == value) return;
                SetProperty(ref _isSelectSellCloseToday, value);
                if (value)
                {
                    OnDirChanged((int)DirType.SellCloseToday);
                    OKContenName = SellCloseTodayBtnContent;
                }
            }
        }

        public Visibility VisibleColseToday
        {
            get { return _visibleColseToday; }
            set { SetProperty(ref _visibleColseToday, value); }
        }
        #endregion

        //指令投资组列表
        public ObservableCollection<InvestGroupInfo> InvestGroupInfos { get { return _investGroupInfos; } set { SetProperty(ref _investGroupInfos, value); } }
        //指令投资组当前选中
        public InvestGroupInfo InvestGroupInfo
        {
            get { return _investGroupInfo; }
            set
            {
                // OnInvestGroupsChanged runs on every assignment, even when the same group is
                // assigned again, so any set rebuilds the account tree and resets Volume.
                SetProperty(ref _investGroupInfo, value);
                OnInvestGroupsChanged();
                if (InvestGroupInfo != null)
                {
                    // The group name is remembered in local config, and GetInvestGroupInfos
                    // matches it by name to restore the selection on the next load.
                    _localConfig.AccountGroupName = this.InvestGroupInfo.InvestGroupName;
                }
            }
        }

        //指令投资组改变
        private void OnInvestGroupsChanged()
        {
            // With no group selected, the previous AccountGroups stay on screen unchanged.
            if (InvestGroupInfo == null)
                return;

            //取消订阅
            foreach (AccountGroup item in AccountGroups)
            {
                // RemoveHandler is called on every old group and account before the collection is
                // replaced, pairing with the AddEventHandler calls made when they were built.
                item.RemoveHandler();
                foreach (AccountItem subItem in item.AccountInfos)
                {
                    subItem.RemoveHandler();
                }
            }

            AccountGroups = new ObservableCollection<AccountGroup>();
            var tmpAccountGroups = new List<AccountGroup>();

            //取出所有组合持仓数据
            var allAccoData = DC.AccountDC.Ins.AllAccount();

            // Each detail unit of the investment group becomes one AccountGroup. It starts
            // selected and carries the group weight used by the group-level Weight allotment.
            foreach (var detailUnit in InvestGroupInfo.DetailInfoDatas)
            {
                AccountGroup accountGroup = new AccountGroup();
                accountGroup.IsSelect = true;
                accountGroup.AccountGroupName = detailUnit.GroupName;
                accountGroup.AccountGroupNo = detailUnit.GroupNo;
                accountGroup.WeightRatio = detailUnit.WeightRatio;
                accountGroup.AccountInfos = new ObservableCollection<AccountItem>();
                accountGroup.AddEventHandler(AccountEventType.IsSelectEvent, OnGroupsSelectedChanged);

                foreach (var groupUnit in detailUnit.DetailInfoDatas)
                {
                    // An account matches only when exchange group number, product number and asset
                    // account number are all equal. The nested if/else is a three-way AND, and the
                    // first match wins.
                    var itemAccoData = allAccoData.FirstOrDefault(o => {
                        if (groupUnit.ExchGroupNo.CompareTo(o.ExchGroup.No) == 0) // 当投资组中的市场组与账户中的市场组相同时
                            if (groupUnit.PdNo.CompareTo(o.Product.No) == 0)
                                return (groupUnit.AssetAccoNo == o.AssetAccount.No);
                            else
                                return false;
                        else 
                            return false;
                    });


                    // An account that has no match, fails AccountSetFilter or fails the product
                    // filter is left out. The group itself is still added, even if it ends up with
                    // no accounts.
                    if (itemAccoData != null && AccountSetFilter(itemAccoData) && FilterAccountHelper.filterOrderAccountByPdNo(itemAccoData.Product.No))
                    {
                        if (!IsAllSelected.HasValue)
                            IsAllSelected = true;
                        // After the null check above, the second argument is whatever
                        // IsAllSelected holds. IsSelect is forced true a few lines later
                        // regardless.
                        var accountInfo = new AccountItem(new AccountInfo(itemAccoData), (!IsAllSelected.HasValue || IsAllSelected.Value) , Dir,true);
                        accountInfo.AddEventHandler(AccountEventType.IsSelectEvent, OnAccountsSelectedChanged);
                        accountInfo.AddEventHandler(AccountEventType.OrderQtyEvent, OnAccountsQtyChanged);
                        // Stores the per-account weight from the group detail. The account-level
                        // Weight allotment in CalcOneQty divides by the sum of these across
                        // selected accounts.
                        accountInfo.AccountWeightRatio = groupUnit.WeightRatio;
                        accountInfo.AccountGroupNo = detailUnit.GroupNo;
                        accountInfo.IsSelect = true;
                        if (SelectedContractCode != null)
                        {
                            // Loads the account's futures position for the current contract.
                            // Direction argument 1 is used for buy-open, sell-close and
                            // sell-close-today, and 2 for the rest, with the selected hedge type.
                            accountInfo.SetFutuPosition(
                                SelectedContractCode.CodeNo,
                                SelectedContractCode.ExchangeNo,
                                (((IsSelectBuyOpen || IsSelectSellClose || IsSelectSellCloseToday) ? 1 : 2)), SelectInvestmentType.Qty_type);
                        }
                        accountGroup.AccountInfos.Add(accountInfo);
                    }
                }
                tmpAccountGroups.Add(accountGroup);
            }
            // Builds the trader list from the new accounts on the work dispatcher, then applies it
            // on the UI thread.
            CommandOperateAdd(tmpAccountGroups);

            // The finished list is published in one assignment, so bindings see the complete tree
            // once.
            AccountGroups = new ObservableCollection<AccountGroup>(tmpAccountGroups);

            // Counts selected accounts across all groups; for example, groups with 3 and 2
            // selected accounts give 5.
            TotalAccountCount = AccountGroups.Sum(p => p.AccountInfos.Count(o => o.IsSelect));

            // New accounts need margin ratios for the current contract before order amounts can be
            // computed.
            GetAssetMarginRatio();

            // Resets the volume input so a parameter typed for the previous group is not reused.
            Volume = 0;
        }

        public bool AccountSetFilter(AccountData data)
        {
            // When freeze filtering is on, an account is rejected if its product, exchange group
            // or asset account has Status "2".
            if (_localConfig.FiliterFreezeAccount)
            {
                if (data.Product.Status == "2" ||
                    data.ExchGroup.Status == "2" ||
                    data.AssetAccount.Status == "2")
                {
                    return false;
                }
            }
            // filter acco_type 资产单元类型 面向期货账户（客户账户）类型 1：一般的；2：机构
            if (data.AssetAccount.Type != 2)
            {
                return false;
            }
            return true;
        }

        //指令操作员
        public void CommandOperateAdd(List<AccountGroup> templist)
        {
            // Gathering runs on the work dispatcher. The collection and selection are applied
            // through Dispatcher.Invoke. If traders are not required, the list is empty and
            // OperatorInfo becomes null.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () => {
                List<OperatorInfoModel> tmpOporList = new List<OperatorInfoModel>();
                foreach (AccountGroup tmpGroup in templist)
                {
                    foreach (AccountItem item in tmpGroup.AccountInfos)
                    {
                        if (ConfigDataCenter.IsCommandNeedTrader)
                            OperatorInfosAdd(item, tmpOporList);
                    }
                }
                Dispatcher.Invoke(new Action(() => {
                    OperatorInfos = new ObservableCollection<OperatorInfoModel>(tmpOporList);


                    // Reselects the trader saved in local config when that trader is still listed;
                    // otherwise it takes the first entry.
                    var oldOperator = OperatorInfos.FirstOrDefault(p => p.OperatorNo == _localConfig.OperatorNo);
                    if (oldOperator == null)
                    {
                        OperatorInfo = OperatorInfos.FirstOrDefault();
                    }
                    else
                    {
                        OperatorInfo = oldOperator;
                    }
                }), nameof(CommandOperateAdd));
            });
        }

        private void OperatorInfosAdd(AccountItem item, List<OperatorInfoModel> oporList)
        {
            // Looks up every exchange group whose number equals the account's and collects their
            // operators. Duplicates are removed by OperatorNo across all accounts, so the first
            // name seen for a number is kept.
            var accoundata = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.ExchGroupDatas.FindAll(p => p.No == item.ExchGroupNo);
            foreach (var exchGroupInfo in accoundata)
            {
                foreach (var itemOp in exchGroupInfo.OperatorInfoDatas)
                {
                    var itemOporInfo = oporList.FirstOrDefault(p => p.OperatorNo == itemOp.No);
                    if (itemOporInfo == null)
                    {
                        var model = new OperatorInfoModel();
                        model.OperatorNo = itemOp.No;
                        model.Operator_name = itemOp.Name;
                        oporList.Add(model);
                    }
                }

            }
        }

        //指令分配方式
        public ObservableCollection<OrderQtyTypeInfo> InvestAllotTypeInfos { get { return _investAllotTypeInfos; } set { SetProperty(ref _investAllotTypeInfos, value); } }
        public OrderQtyTypeInfo InvestAllotTypeInfo
        {
            get
            {
                // With nothing selected, the getter returns a new OrderQtyTypeInfo with an empty
                // name and Qty_type 99 on each call, so callers reading Qty_type do not hit null.
                if (_investAllotTypeInfo != null)
                    return _investAllotTypeInfo;
                else
                    return new OrderQtyTypeInfo("", 99);
            }
            set
            {
                SetProperty(ref _investAllotTypeInfo, value);
                // Persists the group-level allotment choice, then recalculates, because it changes
                // every account's share.
                _localConfig.Invest_Allot_Qty_type = this.InvestAllotTypeInfo.Qty_type;
                DoCalcQty();
            }
        }

        //是否锁标，交易指令输入时，是否需要保持输入锁标记
        public bool IsLockInvestAllot { get { return _isLockInvestAllot; } set { SetProperty(ref _isLockInvestAllot, value); if (_loaded)_localConfig.IsLockInvestAllot = value; } }

        //交易员列表
        public ObservableCollection<OperatorInfoModel> OperatorInfos { get { return _operatorInfos; } set { SetProperty(ref _operatorInfos, value); } }
        //当前交易员
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set
            {
                SetProperty(ref _operatorInfo, value);
                // A null selection, for example from an empty trader list, is not persisted, so
                // the last saved trader number survives.
                if (value != null)
                {
                    _localConfig.OperatorNo = OperatorInfo.OperatorNo;
                }
            }
        }

        public bool? IsAllSelected { get { return _isAllSelected; } set { SetProperty(ref _isAllSelected, value); } }
        public ObservableCollection<AccountGroup> AccountGroups { get { return _accountGroups; } set { SetProperty(ref _accountGroups, value); } }
        #region 策略相关
        //策略交易时间编辑样式
        public InputMode TimeInputMode { get { return _timeInputMode; } set { SetProperty(ref _timeInputMode, value); } }
        //策略交易题结束时间
        public DateTime CommandEndDate { get { return _commandEndDate; } set { SetProperty(ref _commandEndDate, value); } }

        #endregion

        //投资方向数据源属性
        public ObservableCollection<OrderQtyTypeInfo> AllInvestmentTypeInfos { get { return _allinvestmentTypeInfos; } set { SetProperty(ref _allinvestmentTypeInfos, value); } }
        public OrderQtyTypeInfo SelectInvestmentType
        {
            get { return _selectInvestmentType; }
            set
            {
                // Margin ratio and position both depend on the hedge type, so both are refreshed
                // on each change.
                SetProperty(ref _selectInvestmentType, value);
                GetAssetMarginRatio();
                SetFutuPosition();
            }
        }

        public string OKContenName { get { return _okContenName; } set { SetProperty(ref _okContenName, value); } }

        public int TotalAccountCount { get { return _totalAccountCount; } set { SetProperty(ref _totalAccountCount, value); } }

        public long TotalOrderQty { get { return _totalOrderQty; } set { SetProperty(ref _totalOrderQty, value); } }

        #endregion

        #region 构造函数
        public FutuInvestCommandViewModel()
        {
            // Both types select the command-flavoured configuration used throughout. Init passes
            // _configType and a separate FutuInvestCommand type to the base initializer.
            _clientType = ClientType.FutuCommand;
            _configType = ConfigType.FutuCommand;
        }

        #endregion

        #region 通用方法

        public void Init()
        {
            // Subscriptions come first, so data changes that arrive while the lists are being
            // filled are not missed.
            Subscribe();

            Init(_configType, false, true, ConfigType.FutuInvestCommand);

            var initDate = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();

            // InitDate's string is read as a year in digits 1–4, a month in 5–6 and a day in 7–8;
            // the end time is fixed at 15:00:00.
            this.CommandEndDate = new DateTime(int.Parse(initDate.Substring(0, 4)), int.Parse(initDate.Substring(4, 2)), int.Parse(initDate.Substring(6, 2)), 15, 0, 0);
            // The investment groups load on the work dispatcher, so AccountGroups may still be
            // empty when the lines below run.
            InitInvestGroup();

            QtyTypeInfosInit();
            AllotTypeInfosInit();
            InitPriceType();
            InitBtnContent();

            var investmentTypeInfos = new List<OrderQtyTypeInfo>();
            investmentTypeInfos.Add(new OrderQtyTypeInfo("投机", 1));
            investmentTypeInfos.Add(new OrderQtyTypeInfo("套保", 2));
            investmentTypeInfos.Add(new OrderQtyTypeInfo("套利", 3));
            AllInvestmentTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(investmentTypeInfos);
            // Defaults to the first hedge type, which is labelled speculation with Qty_type 1.
            this.SelectInvestmentType = AllInvestmentTypeInfos.FirstOrDefault();

            IsLockInvestAllot = _localConfig.IsLockInvestAllot;

            IsShowAllot = true;
            this._riskModel.IsStock = false;

            // The saved direction is restored last, so OnDirChanged's recalculation sees the
            // quantity, allotment and price lists already built. Close-today values come back as
            // plain close, and any unknown value becomes buy-open.
            var dir = _localConfig.Dir;
            switch (dir)
            {

                case (int)DirType.BuyOpen:
                    IsSelectBuyOpen = true;
                    break;
                case (int)DirType.BuyClose:
                case (int)DirType.BuyCloseToday:
                    IsSelectBuyClose = true;
                    break;
                case (int)DirType.SellOpen:
                    IsSelectSellOpen = true;
                    break;
                case (int)DirType.SellClose:
                case (int)DirType.SellCloseToday:
                    IsSelectSellClose = true;
                    break;
                default:
                    IsSelectBuyOpen = true;
                    break;
            }
        }

        //初始化指令投资组
        public void InitInvestGroup()
        {
            // The collection is cleared at once and refilled asynchronously; GetInvestGroupInfos
            // then picks the selection.
            InvestGroupInfos = new ObservableCollection<InvestGroupInfo>();
            GetInvestGroupInfos();
        }

        private void GetInvestGroupInfos()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID,() => {
                List<InvestGroupInfo> tmpInfList = new List<InvestGroupInfo>();
                // Only groups flagged IsValid with AccountGroupType InvestMulti are used. A detail
                // key without a matching account group is skipped, not treated as an error.
                var investGroupDataList = DC.InvestGroupDC.Ins.FindAll(p => p.IsValid);
                if (investGroupDataList != null && investGroupDataList.Count > 0)
                {
                    foreach (var data in investGroupDataList)
                    {
                        if (data.AccountGroupType == (int)AccountGroupType.InvestMulti)
                        {
                            List<InvestGroupDetailInfo> infGroupDetailList = new List<InvestGroupDetailInfo>();
                            foreach (var de in data.DetailInfoDatas)
                            {
                                var agInfo = DC.AccountGroupDC.Ins.FastFindFirst(de.Key);

                                if (agInfo == null)
                                {
                                    continue;
                                }
                                InvestGroupDetailInfo model = new InvestGroupDetailInfo(agInfo, de.Value);
                                infGroupDetailList.Add(model);
                            }
                            tmpInfList.Add(new InvestGroupInfo { InvestGroupNo = data.InvestGroupNo, InvestGroupName = data.GroupName, DetailInfoDatas = infGroupDetailList, GroupType = data.AccountGroupType });
                        }

                    }

                }
                InvestGroupInfos = new ObservableCollection<InvestGroupInfo>(tmpInfList);

                // Prefers the group whose name was saved last. Setting InvestGroupInfo rebuilds
                // the account tree here on the work dispatcher.
                if (!string.IsNullOrWhiteSpace(_localConfig?.AccountGroupName))
                {
                    InvestGroupInfo = InvestGroupInfos.FirstOrDefault(p => p.InvestGroupName == _localConfig.AccountGroupName);
                }
                if (InvestGroupInfo == null)
                {
                    // Falls back to the first group when the saved name is missing or no longer
                    // present; with no groups at all, the selection stays null.
                    InvestGroupInfo = InvestGroupInfos.FirstOrDefault();
                }
            });
        }

        //初始化按钮名称
        private void InitBtnContent()
        {
            // In long/short mode the captions swap meaning. BuyClose is labelled as closing a
            // short, SellClose as closing a long, and the close-today buttons likewise.
            _isOrderWayBullBear = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "IsOrderWayBullBear", false);
            if (_isOrderWayBullBear)
            {
                this.BuyOpenBtnContent = "多头开仓";
                this.BuyCloseBtnContent = "空头平仓";
                this.LongAimRatioBtnContent = "多头目标到";

                this.SellOpenBtnContent = "空头开仓";
                this.SellCloseBtnContent = "多头平仓";
                this.ShortAimRatioBtnContent = "空头目标到";
                this.BuyCloseTodayBtnContent = "平今空头";
                this.SellCloseTodayBtnContent = "平今多头";
            }
            else
            {
                this.BuyOpenBtnContent = "买开仓";
                this.BuyCloseBtnContent = "买平仓";
                this.LongAimRatioBtnContent = "买多目标到";
                this.SellOpenBtnContent = "卖开仓";
                this.SellCloseBtnContent = "卖平仓";
                this.ShortAimRatioBtnContent = "卖空目标到";
                this.BuyCloseTodayBtnContent = "买平今";
                this.SellCloseTodayBtnContent = "卖平今";
            }

        }

        public override void UnInit()
        {
            // Base teardown runs first. Then this class's subscriptions are released, and view and
            // command settings are saved.
            base.UnInit();

            UnSubscribe();
            SaveViewConfig(_viewConfigType);
            SaveConfig(_configType);
        }

        #region "事件相关"

        protected override void Subscribe()
        {
            // Six data-center subscriptions are made, one per data type, with account groups
            // filtered differently from the rest. Each has a matching Unsubscribe call.
            AccountGroupToken = DataChangedHelper.Subscribe<AccountGroupData>(FilterData.Dircet, AccountGroupDataChanged);
            CapitalToken = DataChangedHelper.Subscribe<CapitalData>(FilterData.Res, CapitalChanged);
            PosiToken = DataChangedHelper.Subscribe<StockPosiData>(FilterData.Res, PosiDataChanged);
            ExchGroupToken = DataChangedHelper.Subscribe<ExchGroupData>(FilterData.Res, ExchGroupDataChanged);
            AccountToken = DataChangedHelper.Subscribe<AccountData>(FilterData.Res, AccountDataChanged);
            ProductToken = DataChangedHelper.Subscribe<ProductData>(FilterData.Res, ProductDataChanged);
            
            // Three aggregator events are handled: account-group change, investment-group change,
            // and a double-click on a futures position.
            this.EventAggregator.GetEvent<PubSubEvent<AccountGroupEvent>>().Subscribe(GroupChangedRecevied);
            this.EventAggregator.GetEvent<PubSubEvent<InvestGroupEvent>>().Subscribe(InvestGroupChangedRecevied);
            this.EventAggregator.GetEvent<PubSubEvent<DoubleClickFutuPositionEventArgs>>().Subscribe(CalcByDoubleClickPosiInfo);
        }



        private void AccountGroupDataChanged(DataChangedEventArgs<AccountGroupData> accountGroupData)
        {
            if (accountGroupData == null)
                return;
            // Without a current investment group no account tree exists that a change could
            // affect.
            if (InvestGroupInfo == null || InvestGroupInfo.DetailInfoDatas == null)
            {
                return;
            }

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () => {
                bool result = false;
                // Rebuilds only when at least one changed account group is part of the current
                // investment group. For example, a change to a group in another investment group
                // is ignored.
                foreach (var group in accountGroupData.Datas)
                {
                    if (InvestGroupInfo.DetailInfoDatas.FirstOrDefault(o => o.GroupNo == group.GroupNo) != null)
                    {
                        result = true;
                    }
                }
                if (result)
                {
                    OnInvestGroupsChanged();
                }
            });
        }

        private void CapitalChanged(DataChangedEventArgs<CapitalData> capitalData)
        {
            if (AccountGroups == null)
                return;

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (AccountGroup g in AccountGroups)
                {
                    foreach (AccountItem account in g.AccountInfos)
                    {
                        // Capital rows are matched to a displayed account by product, exchange
                        // group and asset account number; accounts without a row in this event
                        // keep their old capital.
                        var stockPositionInfo = capitalData.Datas.FirstOrDefault(p => p.GetAccount().Product.No == account.AccountInfo.ProductNo
                                   && p.GetAccount().ExchGroup.No == account.AccountInfo.ExchGroupNo
                                   && p.GetAccount().AssetAccount.No == account.AccountInfo.AssetAccoNo);
                        if (stockPositionInfo != null)
                        {
                            account.AccountInfo.UpdateCapital(stockPositionInfo);
                        }
                    }
                }
            });
        }

        private void PosiDataChanged(DataChangedEventArgs<StockPosiData> posiData)
        {
            if (AccountGroups == null)
                return;

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (AccountGroup g in AccountGroups)
                {
                    foreach (AccountItem account in g.AccountInfos)
                    {
                        if (account.StockPositionInfo.StockCodeNo == 0)
                        {
                            return;
                        }
                        // Position rows must match the account's three numbers and also the code
                        // number already held in the account's StockPositionInfo. Rows without an
                        // account or code are skipped by the null checks.
                        var stockPositionInfo = posiData.Datas.FirstOrDefault(p => p.GetAccount() != null && p.GetAccount().Product.No == account.AccountInfo.ProductNo
                               && p.GetAccount().ExchGroup.No == account.AccountInfo.ExchGroupNo
                               && p.GetAccount().AssetAccount.No == account.AccountInfo.AssetAccoNo &&p.Code!=null
                               && p.Code.CodeInfo.CodeNo == account.StockPositionInfo.StockCodeNo);
                        if (stockPositionInfo != null)
                        {
                            account.StockPositionInfo.UpdateStockPosiData(stockPositionInfo);
                        }
                    }
                }
            });
        }

        private void ExchGroupDataChanged(DataChangedEventArgs<ExchGroupData> exchGroupData)
        {
            if (AccountGroups == null || exchGroupData == null || exchGroupData.Datas == null)
                return;
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (AccountGroup g in AccountGroups)
                {
                    foreach (AccountItem account in g.AccountInfos)
                    {
                        // Matching uses only product and exchange group, so every displayed
                        // account under that exchange group receives the same NAV and beginning
                        // NAV.
                        var exchgroup = exchGroupData.Datas.FirstOrDefault(p => p.PdNo == account.AccountInfo.ProductNo
                          && p.No == account.AccountInfo.ExchGroupNo);
                        if (exchgroup != null)
                        {
                            account.AccountInfo.UpdateExchGroup(exchgroup);
                            account.Nav = exchgroup.NavAsset;
                            account.BeginEvaluNAVAsset = exchgroup.Nav.begin_evalu_nav_asset;
                        }
                    }
                }
            });
        }

        private void AccountDataChanged(DataChangedEventArgs<AccountData> accountData)
        {
            if (AccountGroups == null || accountData == null || accountData.Datas == null)
                return;
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (AccountGroup g in AccountGroups)
                {
                    foreach (AccountItem account in g.AccountInfos)
                    {
                        // Account rows are matched by product, exchange group and asset account,
                        // the same key used when the tree was built.
                        var acc = accountData.Datas.FirstOrDefault(p => p.Product.No == account.AccountInfo.ProductNo
                          && p.ExchGroup.No == account.AccountInfo.ExchGroupNo
                          && p.AssetAccount.No == account.AccountInfo.AssetAccoNo);
                        if (acc != null)
                        {
                            account.AccountInfo.UpdateAccount(acc);
                        }
                    }
                }
            });
        }

        private void ProductDataChanged(DataChangedEventArgs<ProductData> productData)
        {
            if (AccountGroups == null)
                return;

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (AccountGroup g in AccountGroups)
                {
                    foreach (AccountItem account in g.AccountInfos)
                    {
                        // Products are matched by number alone, so all accounts of that product
                        // are refreshed. UpdateAssetChange then runs so derived asset values
                        // follow.
                        var product = productData.Datas.FirstOrDefault(p => p.No == account.AccountInfo.ProductNo);
                        if (product != null)
                        {
                            account.AccountInfo.UpdatePorduct(product);

                            account.UpdateAssetChange();
                        }
                    }
                }
            });
        }


        private void GroupChangedRecevied(AccountGroupEvent arg)
        {
            // Any account-group change reloads the whole investment-group list instead of patching
            // it.
            InitInvestGroup();
        }

        //收到投资组改变通知
        private void InvestGroupChangedRecevied(InvestGroupEvent arg)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (arg == null || arg.GroupInfo == null)
                    return;
                // Name and number are copied before the reload, because InitInvestGroup replaces
                // InvestGroupInfos and the selection is then searched by number.
                InvestGroupInfo temp = null;
                if (InvestGroupInfo != null)
                {
                    temp = new InvestGroupInfo();
                    temp.InvestGroupName = InvestGroupInfo.InvestGroupName;
                    temp.InvestGroupNo = InvestGroupInfo.InvestGroupNo;
                }

                if (arg.GroupInfo != null)
                {
                    InitInvestGroup();
                }
                if (temp != null)
                {
                    InvestGroupInfo = InvestGroupInfos.FirstOrDefault(P => P.InvestGroupNo == temp.InvestGroupNo);
                    if (InvestGroupInfo == null)
                    {
                        InvestGroupInfo = InvestGroupInfos.FirstOrDefault();
                    }

                    // Recalculates after reselection, because group weights or membership may have
                    // changed.
                    DoCalcQty();
                }
            });
        }

        private void CalcByDoubleClickPosiInfo(DoubleClickFutuPositionEventArgs args)
        {
            if (args != null)
            {
                // Switches the contract to the double-clicked position's code; an unknown code
                // number leaves SelectedContractCode null.
                this.SelectedContractCode = WELVAVEX.Client.DataCenter.DC.CodeDC.Ins.FastFindFirst(args.CodeNo)?.CodeInfo;
                foreach (var item in AccountGroups)
                {
                    foreach (var item1 in item.AccountInfos)
                    {
                        // Only the account owning the position stays selected. Each group is then
                        // selected if any of its accounts is, which leaves exactly one group
                        // selected.
                        if (item1.AccountInfo.AssetAccoNo == args.AssetAccoNo && item1.AccountInfo.ExchGroupNo == args.ExchGroupNo && item1.AccountInfo.ProductNo == args.ProductNo)
                        {
                            item1.IsSelect = true;
                        }
                        else
                        {
                            item1.IsSelect = false;
                        }

                    }
                    item.SetIsSelect(item.AccountInfos.Count(o => o.IsSelect) > 0);
                }
                // Unless the direction is locked, a short position selects sell-close and anything
                // else selects buy-close. The others are cleared first, so only one flag ends up
                // true.
                if (!IsLockDir)
                {
                    if (args.LngshtType == (int)FutuPositionLongShortType.ShortActionType)
                    {
                        IsSelectBuyClose = IsSelectBuyCloseToday = IsSelectBuyOpen = IsSelectSellCloseToday = IsSelectSellOpen = false;
                        IsSelectSellClose = true;
                    }
                    else 
                    {
                        IsSelectSellClose = IsSelectBuyCloseToday = IsSelectBuyOpen = IsSelectSellCloseToday = IsSelectSellOpen = false;
                        IsSelectBuyClose = true;
                    }
                }

                // Matches the position's hedge flag to a hedge type and falls back to the first
                // type. The setter reloads margins and positions.
                SelectInvestmentType = AllInvestmentTypeInfos.FirstOrDefault(o => o.Qty_type == args.HedgeFlag);

                if (SelectInvestmentType is null)
                {
                    SelectInvestmentType = AllInvestmentTypeInfos.FirstOrDefault();
                }

                // Only absolute-quantity mode can take the closable lots directly as Volume; money
                // and margin modes start from 0.
                if (this.QtyTypeInfo.Qty_type == (int)QtyType.AbsoluteQty)
                {
                    Volume = args.CanCloseVolume;
                }
                else
                    Volume = 0;
            }

        }

        protected override void UnSubscribe()
        {
            DataChangedHelper.Unsubscribe<CapitalData>(CapitalToken);
            DataChangedHelper.Unsubscribe<ExchGroupData>(ExchGroupToken);
            DataChangedHelper.Unsubscribe<AccountGroupData>(AccountGroupToken);
            DataChangedHelper.Unsubscribe<AccountData>(AccountToken);
            DataChangedHelper.Unsubscribe<StockPosiData>(PosiToken);
            DataChangedHelper.Unsubscribe<ProductData>(ProductToken);

            this.EventAggregator.GetEvent<PubSubEvent<AccountGroupEvent>>().Unsubscribe(GroupChangedRecevied);
            this.EventAggregator.GetEvent<PubSubEvent<InvestGroupEvent>>().Unsubscribe(InvestGroupChangedRecevied);
            this.EventAggregator.GetEvent<PubSubEvent<DoubleClickFutuPositionEventArgs>>().Unsubscribe(CalcByDoubleClickPosiInfo);
        }
        #endregion

        #endregion

        #region 共享方法
        public void SetAllCheck(bool? isChecked)
        {
            // Calls SetIsSelect on every group and account, then recalculates once, instead of
            // going through the per-item selection handlers.
            foreach (var g in AccountGroups)
            {
                g.SetIsSelect(isChecked.Value);
                foreach (var account in g.AccountInfos)
                {
                    account.SetIsSelect(isChecked.Value);
                }
            }
            DoCalcQty();
        }

        private void OnGroupsSelectedChanged(object sender, AccountEventArg e)
        {
            var group = sender as AccountGroup;
            // A group checkbox pushes its state to all of its accounts, then quantities are
            // recomputed.
            foreach (var account in group.AccountInfos)
            {
                account.SetIsSelect(group.IsSelect);
            }
            DoCalcQty();
        }

        private void OnAccountsSelectedChanged(object sender, AccountEventArg e)
        {
            var account = sender as AccountItem;

            // An account's group is found by AccountGroupNo. The group stays selected while at
            // least one of its accounts is.
            var group = AccountGroups.FirstOrDefault(p => p.AccountGroupNo == account.AccountGroupNo);
            if (group != null)
            {
                group.SetIsSelect(group.AccountInfos.Count(o => o.IsSelect) > 0);
            }
            DoCalcQty();
        }

        private void OnAccountsQtyChanged(object sender, AccountEventArg e)
        {
            var account = sender as AccountItem;
            // When Price is near 0, the actual limit price found by CalcOneQty is used. Amount =
            // price × quantity × MinUnit × margin ratio; for example, 4000 × 2 × 10 × 0.1 = 8000.
            // Without a contract, MinUnit counts as 0.
            if (Price < 0.00001)
            {
                account.OrderAmt = account.CommActualLimitPrice * account.OrderQty.Value * (SelectedContractCode == null ? 0 : SelectedContractCode.MinUnit) * account.MarginRatio;
            }
            else
                account.OrderAmt = account.OrderPrice * account.OrderQty.Value * (SelectedContractCode == null ? 0 : SelectedContractCode.MinUnit) * account.MarginRatio;

            var group = AccountGroups.FirstOrDefault(p => p.AccountGroupNo == account.AccountGroupNo);
            if (group != null)
            {
                // After a manual edit only the edited account's group and the grand total are
                // re-summed; other groups keep their values.
                group.OrderQty = group.AccountInfos.Sum(o => o.OrderQty);
                group.OrderAmt = group.AccountInfos.Sum(o => o.OrderAmt);
            }

            TotalOrderQty = AccountGroups.Sum(o => o.OrderQty).Value;
        }

        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            if (code != null)
            {
                if (this.QtyTypeInfo != null)
                {
                    // Absolute quantity is entered in whole lots (手) with no upper bound.
                    if ((int)QtyType.AbsoluteQty == this.QtyTypeInfo.Qty_type)
                    {
                        this.VolumeStepValue = 1;
                        this.VolumeDecimal = 0;
                        this.VolumeMaxnum = long.MaxValue;
                        this.VolumeUnit = "手";
                        this.IsShowAllot = true;
                    }
                    else if ((int)QtyType.AbsoluteMoney == this.QtyTypeInfo.Qty_type || (int)QtyType.AbsoluteMargin == this.QtyTypeInfo.Qty_type)
                    {
                        this.VolumeStepValue = 1;

                        VolumeDecimal = 0;
                        VolumeMaxnum = long.MaxValue;
                        this.VolumeUnit = "万元";
                        this.IsShowAllot = true;
                    }
                }
                else
                {
                    // With no quantity type, the step falls back to the contract's MinUnit, or 100
                    // without a contract.
                    this.VolumeStepValue = SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit;
                    this.VolumeUnit = "";
                }

                // Price step and decimals come from SelectedContractCode, not from the code
                // parameter, so the two are expected to refer to the same contract.
                this.PriceStepValue = this.SelectedContractCode.StepPrice;
                this.PriceDecimal = this.SelectedContractCode.Precision;
                this.CrossButtonVisibility = Visibility.Visible;
                this.CodeText = code.StockCode;
                // Close-today buttons are shown only for contracts on exchange CoZC; on that
                // exchange CalcOneQty also caps plain closes by yesterday's closable volume.
                if ((int)ExchangeType.CoZC == code.ExchangeNo)
                {
                    VisibleColseToday = Visibility.Visible;
                }
                else
                {
                    VisibleColseToday = Visibility.Collapsed;
                }

                // Subscribes to quotes for the new contract, so UpdateQuotation can supply last
                // and limit prices, then refreshes positions and margins for it.
                DC.QuotationDC.Instance.SubQuotation(SelectedContractCode.ExchangeNo, SelectedContractCode.Code, this);

                SetFutuPosition();
                GetAssetMarginRatio();
            }
            else
            {
                CrossButtonVisibility = Visibility.Hidden;
                CodeText = "";
                Volume = 0;
            }
            // The price is reset and the latest quote requested both when a code is chosen and
            // when it is cleared.
            SetPrice(0);
            ReqLastQuotation();
        }

        private void SetFutuPosition()
        {
            // Needs accounts, a contract and a hedge type. Until all three exist, positions are
            // not loaded.
            if (AccountGroups != null && SelectedContractCode != null && SelectInvestmentType != null)
            {
                foreach (var g in AccountGroups)
                {
                    foreach (var account in g.AccountInfos)
                    {
                        account.SetFutuPosition(
                        SelectedContractCode.CodeNo,
                        SelectedContractCode.ExchangeNo,
                        (((IsSelectBuyOpen || IsSelectSellClose || IsSelectSellCloseToday) ? 1 : 2)), SelectInvestmentType.Qty_type);
                    }
                }
            }
        }

        protected override void OnDirChanged(int dir)
        {
            // The two flags block DoCalcQty while Dir, positions, quantity type and Volume change,
            // which could otherwise start several recalculations. They are cleared at the end and
            // one recalculation runs.
            _notCalc = true;
            _dirNotCalc = true;
            // The three buy directions share the buy styling and the three sell directions share
            // the sell styling; resources are looked up in the application.
            switch (dir)
            {
                case (int)DirType.BuyOpen:
                case (int)DirType.BuyClose:
                case (int)DirType.BuyCloseToday:
                    BSModelType = "buy";
                    BackgroundBrush = LDStyle.BuyBorderStock;
                    ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                    break;
                case (int)DirType.SellOpen:
                case (int)DirType.SellClose:
                case (int)DirType.SellCloseToday:
                    BSModelType = "sell";
                    BackgroundBrush = LDStyle.SellBorderStock;
                    ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                    break;
            }

            Dir = dir;
            // Dir is stored in local config, and Init restores it on the next start.
            _localConfig.Dir = dir;
            SetFutuPosition();
            SetQtyTypeInfo();
            this.SetShortCutAttribute(dir);

            Volume = 0;
            _notCalc = false;
            _dirNotCalc = false;

            DoCalcQty();
        }

        protected override void QtyTypeInfosInit()
        {
            List<OrderQtyTypeInfo> infos = new List<OrderQtyTypeInfo>();
            infos.Add(new OrderQtyTypeInfo("绝对数量", (int)QtyType.AbsoluteQty));
            infos.Add(new OrderQtyTypeInfo("绝对金额", (int)QtyType.AbsoluteMoney));
            infos.Add(new OrderQtyTypeInfo("绝对保证金", (int)QtyType.AbsoluteMargin));
            // GetVaildList filters the candidate quantity types. The saved choice is restored when
            // still present, and Qty_type 99 is treated like a missing choice.
            infos = SystemFunctionCenter.Instance.GetVaildList(infos, true);
            //只添加响应的报价委托类型
            this.QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(infos);
            this.QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Qty_type == _localConfig.Qty_type);
            if (QtyTypeInfo == null || QtyTypeInfo.Qty_type == 99)
            {
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault();
            }
        }

        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            if (isChanged && qtytype != null)
            {
                if ((int)QtyType.AbsoluteQty == qtytype.Qty_type)
                {
                    // Same unit rules as in OnStockCodeChanged: lots for absolute quantity,
                    // ten-thousands for money and margin.
                    this.VolumeStepValue = 1;
                    VolumeDecimal = 0;
                    VolumeMaxnum = long.MaxValue;
                    this.VolumeUnit = "手";
                }
                else if ((int)QtyType.AbsoluteMoney == qtytype.Qty_type || (int)QtyType.AbsoluteMargin == qtytype.Qty_type)
                {
                    this.VolumeStepValue = 1;
                    VolumeDecimal = 0;
                    VolumeMaxnum = long.MaxValue;
                    this.VolumeUnit = "万元";
                }
                // Persists the new type and clears Volume, because a number typed in lots means
                // something else in ten-thousands.
                _localConfig.Qty_type = QtyTypeInfo.Qty_type;
                SetVolume(0);
                DoCalcQty();
            }

        }

        protected override void AllotTypeInfosInit()
        {
            // The first list fills InvestAllotTypeInfos, which split between account groups. The
            // second, with the same values, fills AllotTypeInfos, which split between accounts
            // inside a group; only the weight label differs.
            List<OrderQtyTypeInfo> infos = new List<OrderQtyTypeInfo>();
            infos.Add(new OrderQtyTypeInfo("平均分配", (int)AllotType.EvenDistribution));
            infos.Add(new OrderQtyTypeInfo("账户组权重", (int)AllotType.Weight));
            infos.Add(new OrderQtyTypeInfo("持仓权重", (int)AllotType.PositionWeight));
            //只添加响应的报价委托类型
            infos = SystemFunctionCenter.Instance.GetVaildList(infos, false);
            InvestAllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(infos);
            this.InvestAllotTypeInfo = InvestAllotTypeInfos.FirstOrDefault(o => o.Qty_type == _localConfig.Invest_Allot_Qty_type);
            if (this.InvestAllotTypeInfo == null)
            {
                this.InvestAllotTypeInfo = InvestAllotTypeInfos.FirstOrDefault();
            }

            infos = new List<OrderQtyTypeInfo>();
            infos.Add(new OrderQtyTypeInfo("平均分配", (int)AllotType.EvenDistribution));
            infos.Add(new OrderQtyTypeInfo("账户权重", (int)AllotType.Weight));
            infos.Add(new OrderQtyTypeInfo("持仓权重", (int)AllotType.PositionWeight));
            //只添加响应的报价委托类型
            infos = SystemFunctionCenter.Instance.GetVaildList(infos, false);

            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(infos);
            this.AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Qty_type == _localConfig.Allot_Qty_type);
            if (AllotTypeInfo == null || AllotTypeInfo.Qty_type == 99)
            {
                this.AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
            }
        }

        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            // Only the within-group allotment is persisted here; the group-level choice is
            // persisted by the InvestAllotTypeInfo setter.
            _localConfig.Allot_Qty_type = this.AllotTypeInfo.Qty_type;

            DoCalcQty();
        }

        protected override void UpdateQuotation(WELVAVEX.Client.Commom.Extensions.QuotationData obj, string StockCode, int ExchangeNo)
        {
            RealTimeData = new StockRealTime(SelectedContractCode.CodeNo, SelectedContractCode.Name, obj.futuData, (double)SelectedContractCode.StepPrice);
            _lastPrice = RealTimeData.LastPrice;
            // With no trade yet, the last price is near 0, and the previous close is used so
            // market-price estimates stay positive.
            if (_lastPrice < 0.000001)
            {
                _lastPrice = RealTimeData.PrevClose;
            }
            _upPrice = RealTimeData.UpperLimitPrice;
            _downPrice = RealTimeData.LowerLimitPrice;

            // _autoPrice is one-shot: the first quote after it is set copies the last price into
            // Price, and later quotes leave Price alone.
            if (this._autoPrice)
            {
                _autoPrice = false;
                Price = _lastPrice;
            }

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (var group in AccountGroups)
                {
                    foreach (var account in group.AccountInfos)
                    {
                        // Only positions in the quoted instrument and exchange are updated.
                        // Floating profit for a long is last × volume × multiple − open amount;
                        // for example, 4000 × 2 × 10 − 79000 = 1000. For a short, the sign is
                        // reversed.
                        if (account.FutuPositionInfo != null && account.FutuPositionInfo.InstrumentId == StockCode && account.FutuPositionInfo.Exchange_no == ExchangeNo)
                        {
                            account.FutuPositionInfo.Last_price = this.RealTimeData.LastPrice;
                            if (account.FutuPositionInfo.PosiDirection == (int)FutuPositionType.PositionLong)
                            {
                                account.FutuPositionInfo.PositionProfitByDate = RealTimeData.LastPrice * account.FutuPositionInfo.TotalVolume * account.FutuPositionInfo.VolumeMultiple - account.FutuPositionInfo.OpenAmount;
                            }
                            else
                            {
                                account.FutuPositionInfo.PositionProfitByDate = account.FutuPositionInfo.OpenAmount - RealTimeData.LastPrice * account.FutuPositionInfo.TotalVolume * account.FutuPositionInfo.VolumeMultiple;
                            }
                        }
                    }
                }
            });
        }

        public override void DoSetParam()
        {
            var imp = new FutuInvestCommandParamDlgViewModel();

            var result = this.ShowDialog<FutuInvestCommandParamDlgView>(imp);

            // After the dialog is accepted, four settings are re-read into local config, the
            // configuration is reloaded, and captions are rebuilt, since the long/short wording
            // flag may have changed.
            if (result == true)
            {
                //比较当前策略委托策略设置改变，通知页面策略设置信息，重新刷新
                _localConfig.BuyPriceType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "buy_price_type", 0);
                _localConfig.SellPriceType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "sell_price_type", 0);

                _localConfig.IsAllSelected = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "IsAllSelected", true);

                _localConfig.ContiAutoCalc = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "ContiIsAutoCalc", false);

                LoadConfig(_configType);
                InitBtnContent();
            }
        }

        #region 业务相关
        public override void DoCalcQty()
        {
            // Any of the three suppression flags skips the whole calculation; OnDirChanged uses
            // two of them to batch its changes.
            if (_notCalc || _dirNotCalc) return;

            if (_copyNotCalc) return;

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // IsBusy is raised while quantities are being computed; DoOK refuses to send while
                // it is set.
                IsBusy = true;
                //欲计算账户
                if (AccountGroups == null) return;
                // Refreshes the shared calculation parameters before any account is computed.
                GetCalcParam();
                foreach (var group in AccountGroups)
                {
                    foreach (var accoutInfo in group.AccountInfos)
                    {
                        //要计算的账户

                        if (accoutInfo.IsSelect == false)
                        {
                            // Unselected accounts are zeroed, including their per-account
                            // parameter, so they add nothing to group sums.
                            accoutInfo.OrderQty = 0;
                            accoutInfo.QtyParameter = 0;
                        }
                        else
                        {
                            // Each selected account's quantity comes from CalcOneQty. Its amount
                            // uses the same price rule as OnAccountsQtyChanged: actual limit price
                            // in market mode, order price otherwise.
                            accoutInfo.OrderOtyMinUnit = SelectedContractCode == null ? 1 : SelectedContractCode.MinUnit;
                            accoutInfo.OrderQty = CalcOneQty(accoutInfo, true);
                            # region 计价方式

                            if (this.Price < 0.00001)
                            {
                                accoutInfo.OrderAmt = accoutInfo.CommActualLimitPrice * accoutInfo.OrderQty.Value * (SelectedContractCode == null ? 0 : SelectedContractCode.MinUnit) * accoutInfo.MarginRatio;
                            }
                            else
                                accoutInfo.OrderAmt = accoutInfo.OrderPrice * accoutInfo.OrderQty.Value * (SelectedContractCode == null ? 0 : SelectedContractCode.MinUnit) * accoutInfo.MarginRatio;
                            # endregion
                        }
                    }
                    // Group totals are re-summed from their accounts after each group, then the
                    // grand totals are re-summed across all groups.
                    group.FutuPositionInfo = null;
                    group.OrderQty = group.AccountInfos.Sum(o => o.OrderQty);
                    group.OrderAmt = group.AccountInfos.Sum(o => o.OrderAmt);
                }
                TotalOrderQty = AccountGroups.Sum(o => o.OrderQty).Value;
                TotalAccountCount = AccountGroups.Sum(p => p.AccountInfos.Count(o => o.IsSelect));
                IsBusy = false;
            });



        }

        private long CalcOneQty(AccountItem calcAccountInfo, bool isAutoCalc = true)
        {
            if (SelectedContractCode == null)
                return 0;
            if (calcAccountInfo.IsSelect == false)
            {
                return 0;
            }
            double param = 0d; //计算参数
            // Automatic calculation always starts from the shared Volume; otherwise an account's
            // own QtyParameter is used when set.
            if (isAutoCalc)
            {
                param = Volume.Value;
            }
            else
            {
                param = calcAccountInfo.QtyParameter == null ? Volume.Value : calcAccountInfo.QtyParameter.Value;
            }
            LogHelper.Logger.Debug("期货指令 计算,数量参数获取:" + Volume + "_" + calcAccountInfo.QtyParameter);

            double price = Price.Value; //计算价格
            double commNoLimitPriceRatio = calcAccountInfo.AccountInfo.CommNoLimitPriceRatio;  //非限价交易比例

            #region 市价计算

            // Cleared first, so an account that is not priced in market mode does not keep an old
            // actual limit price.
            calcAccountInfo.CommActualLimitPrice = 0;

            {
                //市价计算
                if (Price < 0.00001)
                {
                    LogHelper.Logger.Debug("期货指令 计算,价格计算:" + _lastPrice + "_" + commNoLimitPriceRatio + "_" + _upPrice + "_" + _downPrice);

                    //市价计算：开仓买，平仓卖，平今卖；开仓卖，平仓买，平今买
                    price = Math.Round(_lastPrice * (1.0 + commNoLimitPriceRatio * ((IsSelectBuyOpen || IsSelectSellClose || IsSelectSellCloseToday) ? 1 : -1)), SelectedContractCode.Precision);
                    //超价计算控制
                    if (IsSelectBuyOpen || IsSelectSellOpen)
                    {
                        if (_upPrice != 0)
                        {
                            price = Math.Min(price, _upPrice);
                        }
                    }
                    else if (!IsSelectBuyOpen && !IsSelectSellOpen)
                    {
                        if (_downPrice != 0)
                        {
                            price = Math.Max(price, _downPrice);
                        }
                    }

                }
            }

            #endregion


            double dqty = 0d;
            long resultOrderQty = 0;  //计算结果

            //0为反取整  1为四舍五入
            int isZeroDeal = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(ConfigType.CommandConfg, "Futu_zero_deal", 0);
            switch (QtyTypeInfo.Qty_type)
            {
                case (int)QtyType.AbsoluteQty:
                    // Absolute quantity is the parameter rounded to whole lots.
                    dqty = CalculateHelper.ConvertToRoundInt64(param);
                    break;
                case (int)QtyType.AbsoluteMoney:
                    // Money mode: parameter × 10000 / price / MinUnit. For example, 10
                    // (ten-thousands) at price 4000 with MinUnit 10 gives 100000 / 4000 / 10 = 2.5
                    // lots before allotment.
                    dqty = param * 10000 / price / SelectedContractCode.MinUnit;
                    LogHelper.Logger.Debug("期货指令 计算,绝对金额数量计算:" + param + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + dqty);
                    break;
                case (int)QtyType.AbsoluteMargin:
                    // Margin mode also divides by the account's margin ratio. For example, 100000
                    // / (4000 × 10 × 0.1) = 25 lots.
                    dqty = param * 10000 / (price * SelectedContractCode.MinUnit * calcAccountInfo.MarginRatio);
                    LogHelper.Logger.Debug("期货指令 计算,绝对保证金数量计算:" + param + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.MarginRatio + "_" + dqty);
                    break;
            }

            //分别计算策略数量。
            var calcGroups = AccountGroups.Where(o => o.IsSelect);
            var group = AccountGroups.FirstOrDefault(p => p.AccountGroupNo == calcAccountInfo.AccountGroupNo);
            #region 策略计算

            // First split, between selected groups. Weight gives group weight / total weight; for
            // example, weights 2 and 3 and 25 lots give the first group 10. Even divides by the
            // selected-group count. PositionWeight uses the selected accounts' Current_qty of the
            // group over that of all selected groups.
            switch (this.InvestAllotTypeInfo.Qty_type)
            {
                case (int)AllotType.Weight:
                    {
                        var alltotal = calcGroups.Sum(o => o.WeightRatio);
                        if (alltotal > 0.000001)
                        {
                            dqty = group.WeightRatio / alltotal * dqty;
                        }
                        else
                        {
                            dqty = 0;
                        }
                    }
                    break;
                case (int)AllotType.EvenDistribution:
                    dqty = dqty / calcGroups.Count();
                    break;
                case (int)AllotType.PositionWeight:
                    {
                        var alltotal = calcGroups.Sum(o => o.AccountInfos.Where(x => x.IsSelect).Sum(p => p.FutuPositionInfo == null ? 0 : p.FutuPositionInfo.Current_qty));

                        var GroupTotal = group.AccountInfos.Where(o => o.IsSelect).Sum(p => p.FutuPositionInfo == null ? 0 : p.FutuPositionInfo.Current_qty);
                        if (alltotal < 0.000001)
                        {
                            dqty = 0;
                        }
                        else
                        {
                            dqty = dqty * GroupTotal / alltotal;
                        }
                        break;
                    }
            }
            #endregion
            // Second split, inside the account's group, with the same three rules on account
            // weights, the count of selected accounts, or account position. For example, 10 lots
            // split evenly over 4 accounts gives 2.5.
            switch (this.AllotTypeInfo.Qty_type)
            {
                case (int)AllotType.Weight:
                    {
                        var alltotal = group.AccountInfos.Where(p => p.IsSelect).Sum(p => p.AccountWeightRatio);
                        if (alltotal > 0.000001)
                        {
                            dqty = calcAccountInfo.AccountWeightRatio / alltotal * dqty;
                        }
                        else
                        {
                            dqty = 0;
                        }
                        break;
                    }
                case (int)AllotType.EvenDistribution:
                    dqty = dqty / group.AccountInfos.Where(o => o.IsSelect).Count();
                    break;
                case (int)AllotType.PositionWeight:
                    {
                        var alltotal = group.AccountInfos.Where(o => o.IsSelect).Sum(p => p.FutuPositionInfo == null ? 0 : p.FutuPositionInfo.Current_qty);

                        var AccountPositionQtyAll = calcAccountInfo.FutuPositionInfo == null ? 0 : calcAccountInfo.FutuPositionInfo.Current_qty;
                        if (alltotal < 0.000001)
                        {
                            dqty = 0;
                        }
                        else
                        {
                            dqty = dqty * AccountPositionQtyAll / alltotal;
                        }
                        break;
                    }
            }

            // Rounding happens only after both splits. For example, 2.5 becomes 3 under setting 1.
            // Math.Abs makes the result non-negative.
            if (isZeroDeal == 1)
            {
                resultOrderQty = Math.Abs((long)Math.Round(dqty, 0, MidpointRounding.AwayFromZero));
            }
            else if (isZeroDeal == 0)
            {
                resultOrderQty = Math.Abs(CalculateHelper.ConvertToInt64(dqty));
            }

            long canmaxOrderQty = 0;
            var product_ex = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetProductInfoByNo(calcAccountInfo.AccountInfo.ProductNo);
            bool checkCapitalFirst = true;
            bool checkPosiFirst = true;
            // Both checks default to true when no product information is found; otherwise the
            // product decides from the operator's business configuration string.
            if (product_ex != null)
            {
                var operatorData = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
                checkCapitalFirst = product_ex.CheckValidCommandCapit(operatorData.Busi_config_str);
                checkPosiFirst = product_ex.CheckValidCommandPosi(operatorData.Busi_config_str);
            }

            if (IsSelectBuyOpen || IsSelectSellOpen)
            {
                //买开可以净资金计算最大可用数量
                if (price > 0)
                {
                    // Opening is limited by capital: available command funds / (price × margin
                    // ratio × MinUnit). For example, 50000 / (4000 × 0.1 × 10) = 12.5 before
                    // conversion. When price is 0, the limit stays 0.
                    canmaxOrderQty = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.CommandAvailable / (price * calcAccountInfo.MarginRatio * SelectedContractCode.MinUnit));
                }
                LogHelper.Logger.Debug("期货指令 可用金额校验:" + canmaxOrderQty);

                if (resultOrderQty > canmaxOrderQty
                    && checkCapitalFirst)
                {
                    // With enable_false_type 1 (the default), an over-limit quantity is cut to the
                    // limit; any other setting drops it to 0.
                    if (WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "enable_false_type", 1) == 1)
                    {
                        resultOrderQty = canmaxOrderQty;
                    }
                    else
                    {
                        resultOrderQty = 0;
                    }
                }
                if (resultOrderQty < 0)
                {
                    resultOrderQty = 0;
                }
            }
            else if (IsSelectBuyClose || IsSelectSellClose)//卖平 买平都用可平数量校验
            {
                long canCloseVolume = 0;
                // On exchange CoZC, plain closes are limited by yesterday's closable volume;
                // elsewhere they are limited by the total closable volume.
                if (SelectedContractCode.ExchangeNo == (int)ExchangeType.CoZC)
                {
                    // An account with no position has nothing to close, here and on the
                    // close-today path below.
                    canCloseVolume = calcAccountInfo.FutuPositionInfo?.CommandYesterdayCanCloseVolume ?? 0;
                }
                else
                {
                    canCloseVolume = calcAccountInfo.FutuPositionInfo?.CommandCanCloseVolume ?? 0;
                }
                LogHelper.Logger.Debug("期货指令 可平校验:" + canCloseVolume);
                if (resultOrderQty > canCloseVolume && checkPosiFirst)
                {
                    // When over the closable volume: setting 1 cuts to closable; otherwise an
                    // excess under one MinUnit still cuts to closable, and a larger excess drops
                    // to 0. For example, 12 wanted, 10 closable and MinUnit 10 gives 10.
                    if (WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "enable_false_type", 1) == 1)
                    {
                        resultOrderQty = canCloseVolume;
                    }
                    else if (resultOrderQty - canCloseVolume < SelectedContractCode.MinUnit)//差值不足一手的按实际计算
                    {
                        resultOrderQty = canCloseVolume;
                    }
                    else
                    {
                        resultOrderQty = 0;
                    }
                }
                if (resultOrderQty < 0)
                {
                    resultOrderQty = 0;
                }
            }
            else if (IsSelectBuyCloseToday || IsSelectSellCloseToday)
            {
                // Close-today orders are limited only by today's closable volume, with the same
                // cut-or-zero rules as plain closes.
                long canCloseTodayVolume = calcAccountInfo.FutuPositionInfo?.CommandTodayCanCloseVolume ?? 0;
                LogHelper.Logger.Debug("期货指令 今仓可平校验:" + canCloseTodayVolume);
                if (resultOrderQty > canCloseTodayVolume
                    && checkPosiFirst)
                {
                    if (WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "enable_false_type", 1) == 1)
                    {
                        resultOrderQty = canCloseTodayVolume;
                    }
                    else if (resultOrderQty - canCloseTodayVolume < SelectedContractCode.MinUnit)//差值不足一手的按实际计算
                    {
                        resultOrderQty = canCloseTodayVolume;
                    }
                    else
                    {
                        resultOrderQty = 0;
                    }

                }
                if (resultOrderQty < 0)
                {
                    resultOrderQty = 0;
                }
            }
            //订单价格销量可能变动，重新手动计算
            #region L计价方式
            if (price != 0)
            {
                # region 计价方式

                // The computed price is stored on the account for amounts and commands. The actual
                // limit price is set only in market mode (Price near 0), where the command's own
                // limit price is 0.
                calcAccountInfo.OrderPrice = price;
                if (Price < 0.00001)
                {
                    calcAccountInfo.CommActualLimitPrice = price;

                }
                # endregion
            }
            else
            {
                calcAccountInfo.OrderPrice = 0;
                if (Price < 0.00001)
                {
                    calcAccountInfo.CommActualLimitPrice = 0;

                }
            }
            #endregion

            //计算结果日志
            try
            {
                string logInfo = string.Format("期货指令，账户：{0}，净值:{1},持仓数量{2},数量策略：{3} {4} {5},数量参数：{6},订单数量{7},最新价{8},订单价格{9} ,合约代码：{10},最小单位：{11},方向：{12}。",
                    calcAccountInfo.AccountInfo.ToString(), calcAccountInfo.AccountInfo.NAV, calcAccountInfo.StockPositionInfo == null ? 0 : calcAccountInfo.StockPositionInfo.OrderAvailableQty,
                    QtyTypeInfo.Qty_type, this.InvestAllotTypeInfo.Qty_type, this.AllotTypeInfo.Qty_type, param, resultOrderQty, _lastPrice, price, SelectedContractCode.Code, SelectedContractCode.MinUnit,
                    IsSelectBuyOpen ? "开仓买" : IsSelectSellOpen ? "开仓卖" : IsSelectBuyClose ? "买平仓" : IsSelectSellClose ? "卖平仓" : IsSelectBuyCloseToday ? "买平今" : IsSelectSellCloseToday ? "卖平今" : "");
                LogHelper.Logger.Debug(logInfo);
            }
            catch (Exception)
            {
            }
            return resultOrderQty;
        }

        public override void DoRiskCalc()
        {
            // Requires at least one selected group with a positive summed quantity before opening
            // the trial calculation.
            if (this.AccountGroups.Count(p => p.IsSelect && p.OrderQty > 0) <= 0)
            {
                this.Alert("试算数量为0！");
                return;
            }
            #region 获取指令买卖方向
            // Directions must be stamped on accounts first, because each risk row copies OrderDir
            // and ContrcDir.
            JudgeAimAccoDir();
            #endregion
            var batchNo = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.FutuMultiRiskCalc);

            //先把所有账户加入试算模块
            var riskinfos = GetMultiRiskInfos(AccountGroups, _calcParam);
            _riskModel.ShowFutuCommandInfoRsps(riskinfos, batchNo, (int)AccountType.FuturesAccount, true);
            var result = this.ShowDialog<MultiRiskCalcView>(_riskModel);
            // When the dialog is accepted, DoOK runs with FromRisk set, so neither DoOK nor
            // DoOrder opens the risk dialog again; the flag is cleared afterwards.
            if (result == true)
            {
                FromRisk = true;
                DoOK();
                FromRisk = false;
            }
        }

        public List<RiskCalcModel> GetMultiRiskInfos(IList<AccountGroup> accountGroups, CalcParam calcParam, int buyDir = 0, int sellDir = 0)
        {
            // Null input yields an empty list. Only selected accounts with a positive CalcOrderQty
            // produce a row, and the row's quantity is taken from OrderQty.
            if (accountGroups == null)
            {
                return new List<RiskCalcModel>();
            }
            List<RiskCalcModel> models = new List<RiskCalcModel>();
            foreach (var group in accountGroups)
            {
                var infos = group.AccountInfos.Where(p => { if (p.IsSelect) { var qty = p.CalcOrderQty; if (qty <= 0) return false; return qty.HasValue; } return false; });
                foreach (var account in infos)
                {
                    var riskinfo = GetRiskInfo(account, calcParam, account.OrderQty.Value);
                    models.Add(riskinfo);
                }
            }
            return models;
        }

        public RiskCalcModel GetRiskInfo(AccountItem account, CalcParam calcParam, long totalQty)
        {
            RiskCalcModel riskInfo = new RiskCalcModel();
            riskInfo.Product_No = account.AccountInfo.ProductNo;
            riskInfo.Exch_group_No = account.AccountInfo.ExchGroupNo;
            riskInfo.Product_Name = account.AccountInfo.ProductName;
            riskInfo.Exch_group_name = account.AccountInfo.ExchGroupName;
            riskInfo.StockCode = calcParam.Stockcode.Code;
            riskInfo.StockName = calcParam.Stockcode.Name;
            riskInfo.Exchange_no = calcParam.Stockcode.ExchangeNo;
            // Price type defaults to 1 without a price-type info. A non-null PriceType then
            // replaces it with its ParamTag.
            riskInfo.PriceType = (calcParam.PriceTypeInfo == null ? 1 : calcParam.PriceTypeInfo.Price_type);
            riskInfo.StockType = calcParam.Stockcode.StockType;
            riskInfo.CurrencyType = calcParam.Stockcode.CurrencyType;
            riskInfo.AssetAccoNo = account.AccountInfo.AssetAccoNo;
            riskInfo.Trig_Stage_Type = calcParam.IsCommand ? (int)EmRiskType.Command : calcParam.IsArithmeticTrade ? (int)EmRiskType.Algorithm : (int)EmRiskType.Strategy;
            riskInfo.Direction = account.OrderDir;
            riskInfo.ContrcDir = account.ContrcDir;
            riskInfo.HedgeType = SelectInvestmentType.Qty_type;
            riskInfo.OrderQty = totalQty;
            riskInfo.OperatorID = account.CommandOperator;
            riskInfo.StockAccount = account.StockAccount;
            if (calcParam != null && calcParam.PriceType != null)
            {
                riskInfo.PriceType = calcParam.PriceType.ParamTag;

            }
            // Order amount is chosen in order: automatic-price algorithm trading uses the last
            // price; a required price or a nonzero account order price uses AllAMT; otherwise the
            // upper limit is used, or 0 without a quote.
            if (calcParam.StrategyParamModel != null
                && calcParam.IsArithmeticTrade && calcParam.StrategyParamModel.PriceType.Qty_type == (int)QtyType.OrderPriceAuto)
            {
                riskInfo.LimitPrice = 0;
                riskInfo.OrderAmt = riskInfo.OrderQty * (calcParam.RealTimeData == null ? 0 : calcParam.RealTimeData.LastPrice);
            }
            else if (calcParam.NeedPrice)
            {
                riskInfo.LimitPrice = account.OrderPrice;
                riskInfo.OrderAmt = riskInfo.OrderQty * account.AllAMT;
            }
            else if (account.OrderPrice != 0)
            {
                riskInfo.LimitPrice = account.OrderPrice;
                riskInfo.OrderAmt = riskInfo.OrderQty * account.AllAMT;
            }
            else
            {
                riskInfo.LimitPrice = 0;
                riskInfo.OrderAmt = riskInfo.OrderQty * (calcParam.RealTimeData == null ? 0 : calcParam.RealTimeData.UpperLimitPrice);
            }
            // Currency is forced to CNY here, replacing the value taken from the contract earlier.
            riskInfo.CurrencyType = "CNY";
            riskInfo.RiskStatus = "正在试算";

            // Keys each risk row by product, exchange group and asset account joined with dashes.
            riskInfo.Str_Temp = account.AccountInfo.ProductNo + "-" + account.AccountInfo.ExchGroupNo + "-" + account.AccountInfo.AssetAccoNo;
            return riskInfo;
        }

        public override void DoOK()
        {
            // Sending is refused while DoCalcQty is still running, so commands never use
            // quantities in the middle of a recalculation.
            if (IsBusy) { this.Alert("数据正在计算中，请稍后下单！"); return; }
            IsOrderEnable = false;

            #region 获取指令买卖方向
            JudgeAimAccoDir();
            #endregion
            GetCalcParam();//计算参数_calcParam
            _calcParam.LocalConfig = _localConfig;
            // When risk checking before orders is configured and this call did not come from the
            // risk dialog, the dialog is shown instead. Accepting it calls DoOK again with
            // FromRisk set.
            if (FromRisk == false && _localConfig.BeforOrderDoRisk)
            {
                DoRiskCalc();
                IsOrderEnable = true;
                return;
            }
            CheckUnSqrAcco();
            if (ValidateControl())
            {
                IsOrderEnable = true;
            }
            DoOrder();
            IsOrderEnable = true;
        }
        public override void DoOrder()
        {
            // A second pre-order risk gate reads befor_order_dorisk straight from configuration
            // rather than from local config.
            if ((FromRisk == false) && WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "befor_order_dorisk", false))
            {
                DoRiskCalc();
                return;
            }
            if (ValidateControl())
                return;

            // A trader must be chosen when commands require one, except on PB systems.
            if (ConfigDataCenter.IsCommandNeedTrader && OperatorInfo == null && !ConfigDataCenter.IsPBSystem)
            {
                this.Alert("请选择交易员！");
                return;
            }
            //判断下单数量是否为0
            if (AccountGroups.Count(
                o => o.AccountInfos.Count(p => {
                    if (p.IsSelect)
                    {
                        var qty = p.OrderQty;
                        if (qty <= 0)
                            return false;
                        return qty.HasValue;

                    }
                    return false;
                }) > 0) <= 0)
            {
                this.Alert("指令下单数量为0！");
                return;
            }
            long totalOrderQty = 0;
            List<StockCommandInfoRsp> list = new List<StockCommandInfoRsp>();
            int index = 0;
            // One investment batch number is shared by every command of this send. Each group also
            // draws its own batch number below.
            int investBatchNo = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.InvestGroupSendNo);
            bool isOk = false;
            System.Random ran = new System.Random(unchecked((int)DateTime.Now.Ticks));
            List<int> tempList = new List<int>();
            foreach (var accountGro in AccountGroups)
            {
                // Each group number is inserted at a random position, which shuffles the send
                // order. Commands are numbered and listed in this shuffled order, and group
                // numbers are matched back to the groups.
                tempList.Insert(ran.Next(tempList.Count + 1), accountGro.AccountGroupNo);
            }
            foreach (var ino in tempList)
            {
                foreach (var item in AccountGroups)
                {
                    if (item.AccountGroupNo == ino)
                    {
                        int batchNo = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.FutuMultiRiskCalc);
                        foreach (var account in item.AccountInfos.Where(p => p.IsSelect&&Math.Abs(p.OrderQty.Value)>0))
                        {
                            if (account.IsSelect)
                            {
                                StockCommandInfoRsp commanpro;
                                // For contracts flagged IsTipsCloseToday, the position for the
                                // matching hold code, direction and hedge type is checked. Any
                                // remaining release quantity on a non-open command raises a
                                // warning.
                                if (SelectedContractCode.IsTipsCloseToday)
                                {
                                    var acco = DC.AccountDC.Ins.FindAccount(account.AccountInfo.ProductNo, account.AccountInfo.AssetAccoNo, account.AccountInfo.ExchGroupNo);
                                    if (acco != null)
                                    {
                                        var holdcode = acco.AssetAccount.HoldCodeList.FirstOrDefault(o => o.ExchNo == SelectedContractCode.ExchangeNo && o.HedgeType == SelectInvestmentType.Qty_type);
                                        if (holdcode != null)
                                        {
                                            var futupositionColl = DC.PosiDC.Ins.FutuPosi.FastFindFirst(new WELVAVEX.Client.DataCenter.Data.Key.FutuPosiKey(account.AccountInfo.ProductNo, account.AccountInfo.AssetAccoNo, account.AccountInfo.ExchGroupNo,
                                                                 SelectedContractCode.CodeNo, holdcode.No, (((IsSelectSellClose || IsSelectSellCloseToday) ? 1 : 2)), SelectInvestmentType.Qty_type));
                                            if (futupositionColl != null && account.ContrcDir != 1 &&
                                                futupositionColl.StrikeReleasQty - futupositionColl.StrikeCaptQty - futupositionColl.TradeCaptQty - futupositionColl.TodayStrikeCaptQty - futupositionColl.TodayTradeCaptQty > 0)
                                            {
                                                //只确认一次
                                                if (!isOk)
                                                {
                                                    // The confirmation is asked only once per send.
                                                    // Declining returns before any command is built or
                                                    // sent; after one acceptance, later accounts are
                                                    // only logged.
                                                    var result = this.Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下单？", CreateMessageBoxEventArg.DefaultButtonFocus.Accept);
                                                    if (result == false)
                                                    {
                                                        LogHelper.Logger.Debug("该合约与方向存在平今仓可能，平仓将产生较高的费用,不继续下单" + account.AccountInfo.ToString() + "_"
                                                        + SelectedContractCode.Code + "_" + SelectedContractCode.ExchangeNo);

                                                        return;
                                                    }
                                                    isOk = true;
                                                }
                                                else
                                                {
                                                    LogHelper.Logger.Debug("该合约与方向存在平今仓可能，平仓将产生较高的费用,不继续下单" + account.AccountInfo.ToString() + "_"
                                                        + SelectedContractCode.Code + "_" + SelectedContractCode.ExchangeNo);
                                                }
                                            }
                                        }
                                    }
                                }
                                //推送包
                                index++;
                                commanpro = new StockCommandInfoRsp();
                                // SendID counts from 1 across all groups in the shuffled order,
                                // and the same number is stored in Str_Temp.
                                commanpro.SendID = index;
                                commanpro.Product_No = account.AccountInfo.ProductNo;
                                commanpro.Exch_group_No = account.AccountInfo.ExchGroupNo;
                                commanpro.AssetAccoNo = account.AccountInfo.AssetAccoNo;
                                commanpro.Exchange_no = SelectedContractCode.ExchangeNo;
                                commanpro.StockCode = SelectedContractCode.Code;
                                commanpro.Command_dir = account.OrderDir;
                                commanpro.Precision = SelectedContractCode.Precision;
                                commanpro.Batch_no = batchNo;//指令批号
                                commanpro.InvestBatchNo = investBatchNo;
                                commanpro.Command_qty = Math.Abs(account.OrderQty.Value);
                                commanpro.Limit_price = Price.Value;
                                commanpro.LimitActualPrice = account.CommActualLimitPrice;
                                // Command amount = margin ratio × price × quantity × MinUnit,
                                // using the actual limit price when the limit price is 0. For
                                // example, 0.1 × 4040 × 3 × 10 = 12120.
                                commanpro.Command_amt = account.MarginRatio * ((commanpro.Limit_price == 0 ? commanpro.LimitActualPrice : commanpro.Limit_price) * commanpro.Command_qty * (SelectedContractCode.MinUnit));
                                commanpro.ContrcDir = account.ContrcDir;
                                commanpro.HedgeType = SelectInvestmentType.Qty_type;

                                commanpro.Command_oper_way = "92";
                                commanpro.Product_Name = account.AccountInfo.ProductName;
                                commanpro.Exch_group_name = account.AccountInfo.ExchGroupName;
                                commanpro.StockName = SelectedContractCode.Name;
                                // The executor is the chosen trader's number when traders are
                                // required, otherwise 0.
                                commanpro.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? OperatorInfo.OperatorNo : 0;

                                string strCommandDate1 = "0";
                                string strCommandTime1 = "0";
                                // Begin date and time are always 0.
                                commanpro.Command_begin_date = int.Parse(strCommandDate1);
                                commanpro.Command_begin_time = int.Parse(strCommandTime1);
                                string strCommandDate2 = CommandEndDate.ToString("yyyyMMdd");
                                string strCommandTime2 = CommandEndDate.ToString("HHmmss");
                                // PB systems use the operator's init date as the end date;
                                // otherwise CommandEndDate's yyyyMMdd form is used. The end time
                                // is its HHmmss form, for example 150000.
                                commanpro.Command_end_date = ConfigDataCenter.IsPBSystem ?
                                    WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(strCommandDate2);
                                commanpro.Command_end_time = int.Parse(strCommandTime2);
                                commanpro.OrderMsg = "指令正在发送中。。。";

                                //试算用的临时字段
                                commanpro.Str_Temp = index.ToString();

                                // The total sums absolute command quantities and is passed to the
                                // confirmation with the list.
                                totalOrderQty += (long)commanpro.Command_qty;

                                list.Add(commanpro);
                                try
                                {
                                    string logInfo = string.Format("期货指令,账户:{0},净值:{1},持仓数量:{2},市场编号:{3},股东账户:{4},开平方向:{5},精度:{6},套保标志:{7},证券代码:{8},方向:{9},指令批号:{10},数量:{11},指令价格:{12},指令实际限价:{13},指令金额:{14},指令执行人:{15},指令开始日期:{16},指令开始时间:{17},指令结束日期:{18},指令结束时间:{19}。",
                                        account.AccountInfo.ToString(), account.AccountInfo.NAV, account.StockPositionInfo == null ? 0 : account.StockPositionInfo.OrderAvailableQty, commanpro.Exchange_no, commanpro.StockAccount,
                                        commanpro.ContrcDir, commanpro.Precision, commanpro.HedgeType, commanpro.StockCode, commanpro.Command_dir,
                                        commanpro.Batch_no, commanpro.Command_qty, commanpro.Limit_price, commanpro.LimitActualPrice, commanpro.Command_amt,
                                        commanpro.Command_executor, commanpro.Command_begin_date, commanpro.Command_begin_time, commanpro.Command_end_date, commanpro.Command_end_time);
                                    LogHelper.Logger.Debug(logInfo);
                                }
                                catch
                                {
                                }
                            }
                        }

                    }
                }
            }
            if (list.Count == 0)
            {
                // The alert goes through the dispatcher, so it shows on the UI thread.
                base.Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("没有可下单的账户！");
                }), nameof(DoOrder));
                
                return;
            }
            // End date and executor reach the confirmation through _calcParam. The risk rows are
            // rebuilt from the current accounts, and DoAfterOrder follows once the batch has been
            // handed over.
            _calcParam.CommandEndDate = CommandEndDate; 
            _calcParam.Command_executor = OperatorInfo; 
            _riskModel.FutuInvestCommandConfirm(list, AccountGroups, GetMultiRiskInfos(AccountGroups, _calcParam), _calcParam, totalOrderQty, FromRisk, _configType, true);
            DoAfterOrder();
        }

        #endregion

        private void JudgeAimAccoDir()
        {
            // Only selected accounts are stamped. Buy flags give OrderDir 1 and sell flags give 2;
            // ContrcDir is 1 for open, 2 for close and 3 for close-today. The first true flag in
            // the check order wins.
            foreach (var group in AccountGroups)
            {
                foreach (var account in group.AccountInfos.Where(o => o.IsSelect))
                {
                    if (IsSelectBuyOpen)
                    {
                        account.OrderDir = 1;
                        account.ContrcDir = 1;
                    }
                    else if (IsSelectBuyClose)
                    {
                        account.OrderDir = 1;
                        account.ContrcDir = 2;
                    }
                    else if (IsSelectBuyCloseToday)
                    {
                        account.OrderDir = 1;
                        account.ContrcDir = 3;
                    }
                    else if (IsSelectSellOpen)
                    {
                        account.OrderDir = 2;
                        account.ContrcDir = 1;
                    }
                    else if (IsSelectSellClose)
                    {
                        account.OrderDir = 2;
                        account.ContrcDir = 2;
                    }
                    else if (IsSelectSellCloseToday)
                    {
                        account.OrderDir = 2;
                        account.ContrcDir = 3;
                    }
                }
            }
        }

        /// <summary>
        /// 端到端页面需要获取保证金比例
        /// </summary>
        private void GetAssetMarginRatio()
        {
            // Directions are stamped first because the request groups accounts by asset account,
            // OrderDir and ContrcDir. One request is sent per distinct combination within each
            // account group.
            if (SelectedContractCode != null && AccountGroups != null)
            {
                JudgeAimAccoDir();
                foreach (var group in AccountGroups)
                {
                    foreach (var coll in group.AccountInfos.GroupBy(p => new { p.AccountInfo.AssetAccoNo, p.OrderDir, p.ContrcDir }))
                    {
                        var operatorInfo = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
                        RequestpubL_18_303 req = new RequestpubL_18_303(operatorInfo.CommonDTO);
                        req.asset_acco_no = coll.FirstOrDefault().AccountInfo.AssetAccoNo;
                        req.contrc_code_no = SelectedContractCode.CodeNo;
                        req.exch_no = SelectedContractCode.ExchangeNo;
                        req.contrc_type = SelectedContractCode.StockType;
                        req.contrc_dir = 1;
                        req.order_dir = coll.FirstOrDefault().OrderDir;
                        req.hedge_type = SelectInvestmentType.Qty_type;

                        // The request is asynchronous with a 10-second timeout argument. On
                        // success, the first returned margin ratio is applied to every account
                        // with that asset account in all groups; positive amounts and group totals
                        // are recomputed. On failure, the error is logged.
                        ExecuteResult result = CommServiceHelper.Ins[0].AsyncExecute(req, (result1) =>
                        {
                            if (result1.IsSuccess)
                            {
                                List<FuncpubL_18_303Model> list = (result1 as ResponsepubL_18_303).DataList;
                                if (list.Count > 0)
                                {
                                    //步骤二、修改金额，从保证金下拉框中取比例，算数量，赋值
                                    var marginInfo = list.FirstOrDefault();
                                    foreach (var accGroup in AccountGroups)
                                    {
                                        foreach (var account in accGroup.AccountInfos.Where(o => o.AccountInfo.AssetAccoNo == req.asset_acco_no))
                                        {
                                            account.MarginRatio = marginInfo.margin_ratio;
                                            // Only accounts that already have a quantity get a new
                                            // amount; others keep theirs until the next DoCalcQty.
                                            if (account.OrderQty > 0.000001)
                                            {
                                                //保证金值 = 合约乘数 * 委托价格 * 委托数量 * 保证金比例
                                                account.OrderAmt = account.OrderPrice * account.OrderQty.Value * (SelectedContractCode == null ? 0 : SelectedContractCode.MinUnit) * account.MarginRatio;
                                            }
                                        }
                                        //重新计算组合
                                        accGroup.OrderAmt = accGroup.AccountInfos.Sum(p => p.OrderAmt);
                                    }

                                }
                            }
                            else
                            {
                                MessageLogCenter.Instance.AddErrorMessage("获取保证金比例失败" + result1.ErrorInfo);
                            }
                        }, 10 * 1000);
                        // A failure to dispatch the request is logged separately from a failed
                        // response.
                        if (!result.IsSuccess)
                        {
                            MessageLogCenter.Instance.AddErrorMessage(result.ErrorInfo);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
