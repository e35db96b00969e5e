/*
 * Multi-account margin-trading order screen: set-up, shortcut quantities and event handling. The
 * constructor subscribes to events, loads the saved template and builds the strategy parameters.
 * Init must run after it, because Init reads that template to build the account list, wire account
 * events and restore direction, locks and visibility. SetVolumByCheck and GetAggregateData both
 * total the selected accounts' funds, margin and positions at one effective price, then turn the
 * totals into Volume or AvailableQtyTotal by quantity type and traderdir. The remaining handlers
 * refresh margin levels, price-type and split-order visibility, and the gear-based price.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TradeBase;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using Telerik.Windows.Controls;
using System.Windows;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom.Enums;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.TradingInfo;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqOrderViewModel : TradeBaseViewModel, IQuotaCallBack
    {
        private List<MultiRzrqOrderModel> sendOrderInfos = new List<MultiRzrqOrderModel>();
        private ObservableCollection<OrderQtyTypeInfo> _baseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();

        /// <summary>
        /// Selecting a product looks up the first account whose PdNo equals the entry's Qty_type
        /// and stores it as _calcParam.BaseAcco. BaseAcco becomes null when nothing is selected or
        /// no account matches, and is left alone while _calcParam is null. DoCalcQty runs after
        /// every assignment.
        /// </summary>
        public OrderQtyTypeInfo BaseProdInfo
        {
            get
            {
                return _baseProdInfo;
            }
            set
            {
                SetProperty(ref _baseProdInfo, value);
                if (_calcParam != null)
                {
                    if (BaseProdInfo == null)
                    {
                        _calcParam.BaseAcco = null;
                    }
                    else
                    {
                        var item = AccountViewModel.Accounts.FirstOrDefault(o => o.PdNo == BaseProdInfo.Qty_type);
                        if (item != null)
                        {
                            _calcParam.BaseAcco = item;
                        }
                        else
                        {
                            _calcParam.BaseAcco = null;
                        }
                    }
                }
                DoCalcQty();
            }
        }
        private object sock = new object();
        /// <summary>
        /// Key under which this view's settings are loaded in the constructor and read again in
        /// Init and PriceModeChange callers.
        /// </summary>
        private ConfigType configtype = ConfigType.RzrqOrderView;
        string ErrorMsg = "";
        private PreOrderViewModel PreOrderViewModel = new PreOrderViewModel();

        /// <summary>
        /// Sets Volume from one of five shortcut percentages. index selects KJQty1 to KJQty5, so it
        /// must be 0 to 4. The work is done only when ValidateControl returns false; otherwise
        /// every shortcut selection is cleared instead.
        /// </summary>
        public void SetVolumByCheck(int index, bool resetcalc = false)
        {
            if (!ValidateControl())
            {
                // Example: index 2 with KJQty3 = 50 gives ratio 0.5.
                double ratio = new double[5] { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 }[index] / 100.0;

                // Totals are rebuilt from zero on every call, so they reflect only the accounts
                // selected right now.
                TotalQtyForShortCut = 0;
                TotalAmtForShortCut = 0;
                TotalQtyForRZRQ = 0;
                TotalAmtForRZRQ = 0;
                TotalMQHQQtyForShortCut = 0;
                foreach (var item in AccountViewModel.Accounts)
                {
                    if (item.IsSelect)
                    {
                        double currentprice = 0;
                        if (IsSelectBuy || IsCollateralSelectBuy)
                        {
                            // With no price entered (null or 0), a buy uses the last price rounded
                            // to the contract precision, capped at the upper limit. Example: last
                            // price 10.004 at precision 2 with upper limit 11 gives 10.00.
                            currentprice = ((Price ?? 0) == 0) ? Math.Min(Math.Round(RealTimeData.LastPrice, SelectedContractCode.Precision), RealTimeData.UpperLimitPrice) : Price.Value;
                        }
                        else if (IsSelectSell || IsCollateralSelectSell)
                        {
                            // A sell with no price entered uses the rounded last price, raised to
                            // at least the lower limit. If no buy or sell flag is set,
                            // currentprice stays 0.
                            currentprice = ((Price ?? 0) == 0) ? Math.Max(Math.Round(RealTimeData.LastPrice, SelectedContractCode.Precision), RealTimeData.LowerLimitPrice) : Price.Value;
                        }
                        // Without a usable price, the quantity totals skip this account, but its
                        // FreeMargin is still added below. Qty type 14 therefore still gets an
                        // amount.
                        if (currentprice >= 1e-6)
                        {
                            // Example at price 10: FreeMargin 20000 with MarginLevelValue 2 adds
                            // 1000, and Available 50000 adds 5000 to TotalQtyForShortCut.
                            TotalQtyForRZRQ += item.FreeMargin / MarginLevelValue(item) / currentprice;
                            TotalQtyForShortCut += item.AccountInfo.Available / currentprice;
                            TotalAmtForShortCut += item.StockPositionInfo.OrderAvailableQty * currentprice;

                            TotalMQHQQtyForShortCut += item.AccountInfo.LoanReturnAvailable / currentprice;
                        }
                        TotalAmtForRZRQ += item.FreeMargin;
                    }
                }

                LogHelper.Logger.Debug($"融资融券交易快捷数量计算,数量{TotalQtyForShortCut }金额{TotalAmtForShortCut}可融数量{TotalQtyForRZRQ}可用保证金{TotalAmtForRZRQ}可买券还券数量{TotalMQHQQtyForShortCut}方向{(traderdir)}");
                // Both flags are set only while Volume is assigned in the switch and are cleared
                // right after. Code reached from the Volume assignment can tell a shortcut fill
                // from a typed value.
                this.resetcalc = resetcalc;
                isShortCutSetVolume = true;
                switch (QtyTypeInfo.Qty_type)
                {
                    case 3:
                    case 4:
                    case 5:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 17:
                    case 19:
                    case 23:
                    case 27:
                    case 28:
                        // For these quantity types the shortcut sets the percentage itself, scaled
                        // to 100. For example, ratio 0.5 gives Volume 50.
                        Volume = 100 * ratio;
                        break;
                    case 1:
                    case 31:
                        if (traderdir == 5 || traderdir == 6)
                        {
                            // For traderdir 5 or 6 the volume comes from the margin-based
                            // quantity. With 1000 available and ratio 0.5, that gives 500.
                            Volume = TotalQtyForRZRQ * ratio;
                        }
                        else if (IsSelectBuy || traderdir == 1)
                        {
                            Volume = TotalQtyForShortCut * ratio;
                            // traderdir 7 overrides the buy total with the
                            // LoanReturnAvailable-based quantity.
                            if (traderdir == 7)//卖券还款特殊处理
                            {
                                Volume = TotalMQHQQtyForShortCut * ratio;
                            }
                        }
                        else
                        {
                            // Otherwise the volume is the summed OrderAvailableQty of the selected
                            // accounts. This total is stored in TotalAvailableQty as well.
                            TotalAvailableQty = AccountViewModel.Accounts.Where(p => p.IsSelect).Sum(o => o.StockPositionInfo.OrderAvailableQty);
                            Volume = TotalAvailableQty * ratio;
                            LogHelper.Logger.Debug($"融资融券交易快捷数量计算,可用数量{TotalAvailableQty}");
                        }
                        break;
                    // For these types Volume is an amount scaled down by 10000. Example: available
                    // 50000 at ratio 0.5 gives 2.5.
                    case 2:
                    case 32:
                        if (traderdir == 5 || traderdir == 6)
                        {
                            double tradermoney = 0;
                            if (IsSelectBuy || traderdir == 1)
                            {
                                tradermoney = ((Price ?? 0) == 0) ? Math.Min(Math.Round(RealTimeData.LastPrice, SelectedContractCode.Precision), RealTimeData.UpperLimitPrice) : Price.Value;
                            }
                            else if (IsSelectSell || traderdir == 2)
                            {
                                tradermoney = ((Price ?? 0) == 0) ? Math.Max(Math.Round(RealTimeData.LastPrice, SelectedContractCode.Precision), RealTimeData.LowerLimitPrice) : Price.Value;
                            }
                            LogHelper.Logger.Debug($"融资融券交易快捷数量计算,计算价格{tradermoney}");
                            // Converts the margin-based quantity back to money at the chosen
                            // price. Example: 1000 × 0.5 × 10.00 / 10000 = 0.5. If neither side
                            // applies, tradermoney stays 0 and so does Volume.
                            Volume = TotalQtyForRZRQ * ratio * tradermoney / 10000;
                        }
                        else if (IsSelectBuy || traderdir == 1)
                        {
                            TotalAvailableAmt = AccountViewModel.Accounts.Where(p => p.IsSelect)
                                            .Sum(o => o.AccountInfo.Available);
                            Volume = TotalAvailableAmt * ratio / 10000;
                            LogHelper.Logger.Debug($"融资融券交易快捷数量计算,可用总资金{TotalAvailableAmt}");
                        }
                        else
                        {
                            // Sell side uses position value, where OrderAvailableQty is multiplied
                            // by the effective price.
                            Volume = TotalAmtForShortCut * ratio / 10000;
                        }
                        break;
                    case 14:
                        // Qty type 14 spends free margin directly. Example: 40000 × 0.5 / 10000 =
                        // 2.
                        Volume = TotalAmtForRZRQ * ratio / 10000;
                        break;
                }
                this.resetcalc = false;
                isShortCutSetVolume = false;
            }
            else
            {
                IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
            }
        }
        public int TotalAccountCount
        {
            get { return totalAccountCount; }
            set
            {
                if (totalAccountCount != value)
                {
                    SetProperty(ref totalAccountCount, value);
                }

            }
        }

        /// <summary>
        /// Computes the displayed available quantity, AvailableQtyTotal, for the selected accounts,
        /// rounded down to whole lots. It follows the same per-account totals as SetVolumByCheck
        /// but uses only Price. With no price entered it reports 0 and stops.
        /// </summary>
        public void GetAggregateData()
        {
            // Lot size falls back to 100 when no contract is selected or the contract's MinUnit is
            // 0.
            int minQty = SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit;
            minQty = minQty == 0 ? 100 : minQty;
            if ((Price ?? 0) == 0)
            {
                AvailableQtyTotal = 0;
                return;
            }
            // TotalAmtForShortCut is not reset here; only the totals this method reads are
            // rebuilt.
            TotalQtyForShortCut = 0;
            TotalQtyForRZRQ = 0;
            TotalAmtForRZRQ = 0;
            TotalMQHQQtyForShortCut = 0;
            foreach (var item in AccountViewModel.Accounts)
            {
                if (item.IsSelect)
                {
                    double actPrice = 0;
                    if (IsSelectBuy || IsCollateralSelectBuy)
                    {

                        // When RealTimeData is missing, the entered price is used as is.
                        actPrice = RealTimeData != null ? ((Price ?? 0) == 0 ? Math.Min(Math.Round(RealTimeData.LastPrice, SelectedContractCode.Precision), RealTimeData.UpperLimitPrice) : Price.Value) : Price.Value;
                    }
                    else if (IsSelectSell || IsCollateralSelectSell)
                    {
                        actPrice = RealTimeData != null ? ((Price ?? 0) == 0 ? Math.Max(Math.Round(RealTimeData.LastPrice, SelectedContractCode.Precision), RealTimeData.LowerLimitPrice) : Price.Value) : Price.Value;
                    }
                    if (actPrice >= 1e-6)
                    {
                        TotalQtyForRZRQ += item.FreeMargin / MarginLevelValue(item) / actPrice;
                        TotalQtyForShortCut += item.AccountInfo.Available / actPrice;
                        TotalMQHQQtyForShortCut += item.AccountInfo.LoanReturnAvailable / actPrice;
                    }
                    TotalAmtForRZRQ += item.FreeMargin;
                }
            }
            double totalQty = 0;
            //买入
            if (AvailableTitle.Contains("可买") || AvailableTitle.Contains("可还") || traderdir == 5 || traderdir == 7)
            {
                if (traderdir == 5)
                {
                    if (QtyTypeInfo.Qty_type == 14)
                    {
                        double lastprice = (Price ?? 0) == 0 ? Math.Min(Math.Round(RealTimeData.LastPrice, SelectedContractCode.Precision), RealTimeData.UpperLimitPrice) : Price.Value;
                        // Qty type 14 turns total free margin into a quantity at the effective
                        // price. Example: 40000 / 10.00 = 4000.
                        totalQty = TotalAmtForRZRQ / lastprice;
                    }
                    else
                    {
                        totalQty = TotalQtyForRZRQ;
                    }
                }
                else if (IsSelectBuy || traderdir == 1)
                {
                    totalQty = TotalQtyForShortCut;
                    if (traderdir == 7)//卖券还款特殊处理
                    {
                        totalQty = TotalMQHQQtyForShortCut;
                    }
                }
                else
                {
                    TotalAvailableQty = AccountViewModel.Accounts.Where(p => p.IsSelect)
                                    .Sum(o => o.StockPositionInfo.OrderAvailableQty);
                    totalQty = TotalAvailableQty;
                }
            }
            else if (traderdir == 6)
            {

                if (QtyTypeInfo.Qty_type == 14)
                {
                    double lastprice = (Price ?? 0) == 0 ? Math.Min(Math.Round(RealTimeData.LastPrice, SelectedContractCode.Precision), RealTimeData.UpperLimitPrice) : Price.Value;
                    totalQty = TotalAmtForRZRQ / lastprice;
                }
                else
                {
                    totalQty = TotalQtyForRZRQ;
                }
            }
            else
            {
                totalQty = AccountViewModel.Accounts.Where(p => p.IsSelect)
                                  .Sum(o => o.StockPositionInfo.OrderAvailableQty);
            }
            // Rounds down to whole lots. Example: 2567.8 with minQty 100 gives (long)25.678 × 100
            // = 2500.
            AvailableQtyTotal = Convert.ToDouble((long)(totalQty / minQty) * minQty);
            //换手卖券还款市价单输入栏,可卖券还款数量需要显示科创板50以下数量
            if (traderdir == 2 || traderdir == 7)
            {
                // For traderdir 2 or 7 the total is only truncated to whole units, for example
                // 2567.8 becomes 2567, so odd lots stay visible.
                AvailableQtyTotal = Convert.ToDouble((long)totalQty);
            }

        }

        /// <summary>
        /// Defaults to checked until something changes it.
        /// </summary>
        private bool _IsRZRQChecked = true;

        public StrategyParamModel StrategyParamModel
        {
            get { return _StrategyParamModel; }
            set
            {
                SetProperty(ref _StrategyParamModel, value);
            }
        }
        /// <summary>
        /// Only a lock change for the GGRZ menu replaces the local template; other menu numbers are
        /// ignored.
        /// </summary>
        private void OnStrategyParamLockChanged(SetupTemplateModel strategyConfig, int menuNo)
        {
            if (menuNo == (int)MenuIdEnum.GGRZ)
            {
                _localConfig = strategyConfig;
            }
        }

        /// <summary>
        /// Runs when the strategy switches between normal and other order types. In normal mode,
        /// split-order visibility follows the global setting, and the price-type selector is hidden
        /// for stock types between 国债_普通 and 地方债_普通 (except 国债逆回购) and for a sell with
        /// IsRZRQChecked. In other modes the split parameters are hidden while price-type
        /// visibility is left as it was. The quantity is recalculated in every case.
        /// </summary>
        private void OnOrderTypeChanged(bool isNomalTrade)
        {
            if (isNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = ConfigCenter.Instance.IsShowSplitOrder;
                if (SelectedContractCode != null && SelectedContractCode.StockType >= (int)StockTypes.国债_普通 && SelectedContractCode.StockType <= (int)StockTypes.地方债_普通 && SelectedContractCode.StockType != (int)StockTypes.国债逆回购)
                {
                    IsPriceTypeVisiable = false;
                }
                else
                {
                    if (IsSelectSell && IsRZRQChecked)
                    {
                        IsPriceTypeVisiable = false;
                    }
                    else
                    {
                        IsPriceTypeVisiable = ConfigCenter.Instance.IsPriceTypeVisiable;
                    }
                }
            }
            else
            {
                SplitOrderParamModel.IsShowSplitParam = false;
            }
            DoCalcQty();
        }

        public bool? IsAllSelected
        {
            get
            {
                return isAllSelected;
            }
            set
            {
                if (isAllSelected != value)
                    SetProperty(ref isAllSelected, value);
            }
        }

        public bool ListIsChecked
        {
            get { return _ListIsChecked; }
            set
            {
                SetProperty(ref _ListIsChecked, value);
            }
        }

        /// <summary>
        /// Default display choice; Init overwrites it from the saved DFKShowType.
        /// </summary>
        private bool _BlockIsChecked = true;

        public bool BlockIsChecked
        {
            get { return _BlockIsChecked; }
            set
            {
                SetProperty(ref _BlockIsChecked, value);
            }
        }

        /// <summary>
        /// The grid name is set before the grid is stored and the viewing info is subscribed, so
        /// SubViewingInfos sees both.
        /// </summary>
        private void SetGridNameGridView(RadGridView gridview)
        {
            base.SetGridName("MultiRzrqOrderView");
            gridView = gridview;
            SubViewingInfos();
        }

        /// <summary>
        /// Subscribe runs first, so position-data and system-parameter events are wired from
        /// construction onward. The template is loaded from the server, then InputPriceType is
        /// overridden by the local setting, which defaults to 0. StrategyParamModel is built from
        /// this template, but its events are attached only in Init.
        /// </summary>
        public MultiRzrqOrderViewModel() : base()
        {
            Subscribe();
            RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate += AvailableMarginHelper_AvailableMarginUpdate;
            IsPreOrder = ConfigDataCenter.IsPreOrder ? Visibility.Visible : Visibility.Collapsed;
            _localConfig = SetupTemplateHelper.LoadFromServer(configtype);
            _localConfig.InputPriceType = ConfigCenter.Instance.GetConfigInt(configtype, "InputPriceType",0);
            _clientType = ClientType.Lzgj;
            LoadConfig(configtype);
            StrategyParamModel = new StrategyParamModel(_localConfig, false, 10110011, _clientType);
            ShortCutKeyInit();
        }

        /// <summary>
        /// A change with DebtType 1 refreshes amount debt and margin level on every account,
        /// whatever the code. Other debt types refresh stock debt only when the change is for the
        /// selected contract. Each item in the batch is handled separately, so three DebtType 1
        /// items refresh all accounts three times.
        /// </summary>
        private void RzrqPosiDataChanged(DataChangedEventArgs<RzrqPosiData> datas)
        {
            foreach (var rzrqPosiData in datas.Datas)
            {
                if (rzrqPosiData.DebtType == 1)
                {
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.SetAmtDebt();
                        GetMarginLevel(item);
                    }
                }
                else
                {
                    if (SelectedContractCode != null && rzrqPosiData.codeNo == SelectedContractCode.CodeNo)
                    {
                        foreach (var item in AccountViewModel.Accounts)
                        {
                            item.SetStockDebt(SelectedContractCode.CodeNo);
                            GetMarginLevel(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the account view model and restores the saved state. GridName and gridView must
        /// be set first because they are passed into AccountViewParam. _loaded stays false for the
        /// whole set-up and becomes true only at the end.
        /// </summary>
        public void Init(RadGridView gridview)
        {
            SetGridNameGridView(gridview);
            AccountViewModel = new MultiAccountViewModel(new AccountViewParam()
            {
                Config = _localConfig,
                ClientType = _clientType,
                Direction = OrderDirection,
                AccountTypeList = new List<int> { (int)MenuBackColor.Rzrq },
                AccountGroupTypeList = new List<int> { (int)AccountGroupCalcType.GGRZ },
                GridName = GridName,
                GridView = gridView,
                SubCapital = true,
                SubExchGroup = true,
                SubAccount = true,
                SubPosi = true,
                SubPd = true,
                DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : "",
            }
            );
            // Called once by hand before the handler is attached, so the initial group is applied
            // too.
            OnAccountGroupInfoChanged(true, AccountViewModel.AccountGroupInfo);
            AccountViewModel.OnAccountOrderQtyChanged += OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountGroupsInfoChanged += OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountParamChanged += OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged += OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged += OnPosiOrCapitalChanged;
            AccountViewModel.ControlFocusEvent += NotifyControlFocusHandler;
            AccountViewModel.SetGridName(GridName, gridview);
            Init(configtype);

            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            // One product entry per distinct PdNo, named after the first account in that group.
            // Assigning BaseProdInfo then runs its setter and DoCalcQty.
            foreach (var item in AccountViewModel.Accounts.GroupBy(o => o.PdNo))
            {
                BaseProdInfos.Add(new OrderQtyTypeInfo(item.First().ProductName, item.First().PdNo));
            }
            BaseProdInfo = BaseProdInfos.FirstOrDefault();
            _loaded = false;
            Model = new TradeBaseModel();
            riskModel = new RiskModel(ConfigType.GridHostView);
            if (string.IsNullOrEmpty(_localConfig.AccountGroupName))
            {
                // Applies the default group name only to the saved template; AccountViewParam
                // above has already been built.
                _localConfig.AccountGroupName = "全部账号";
            }
            IsLockAllot = _localConfig.IsLockAllot;
            IsLockQtyType = _localConfig.IsLockQtyType;
            _localConfig.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
            // Restores the trade direction from the template: 5 and 8 select buy, 6 and 7 select
            // sell, 2 and 1 set the collateral sell and buy flags, and any other value selects
            // buy. Cases 1 and 2 leave IsSelectBuy and IsSelectSell as they were.
            switch (_localConfig.Dir)
            {
                case 5:
                case 8:
                    {
                        IsSelectBuy = true;
                        IsSelectSell = false;
                    }
                    break;
                case 6:
                case 7:
                    {
                        IsSelectBuy = false;
                        IsSelectSell = true;
                    }
                    break;
                case 2:
                    {
                        IsCollateralSelectSell = true;
                    }
                    break;
                case 1:
                    {
                        IsCollateralSelectBuy = true;
                    }
                    break;
                default:
                    {
                        IsSelectBuy = true;
                        IsSelectSell = false;
                    }
                    break;
            }

            IsLockAccount = _localConfig.IsLockAccount;
            IsLockDir = _localConfig.IsLockDir;
            IsSpecial = _localConfig.IsSpecial;
            // Exactly one of the block and list displays is checked, driven by DFKShowType equal
            // to 1.
            BlockIsChecked = _localConfig.DFKShowType == 1 ? true : false;
            ListIsChecked = !BlockIsChecked;
            StrategyParamModel.OnLockParamChanged += OnStrategyParamLockChanged;
            StrategyParamModel.OnOrderTypeChanged += OnOrderTypeChanged;
            SplitOrderParamModel = new SplitOrderParamModel(_localConfig, ButtonStyle);
            // Normal mode shows the price-type selector per IsShowPriceType, except that saved
            // direction 6 always hides it. Other modes hide both the selector and the split
            // parameters.
            if (StrategyParamModel.IsNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = ConfigCenter.Instance.IsShowSplitOrder;
                if (_localConfig.Dir != 6)
                {
                    IsPriceTypeVisiable = ConfigCenter.Instance.IsShowPriceType;
                }
                else
                {
                    IsPriceTypeVisiable = false;
                }
            }
            else
            {
                SplitOrderParamModel.IsShowSplitParam = false;
                IsPriceTypeVisiable = false;
            }
            // PriceMode must be set before InitPriceType runs and before the view is marked
            // loaded.
            PriceModeChange();
            InitPriceType();
            _loaded = true;
        }
        #region 事件处理

        /// <summary>
        /// Each subscription here has a matching removal in UnSubscribe. The data-change token is
        /// kept in a field so the position feed can be released there.
        /// </summary>
        protected override void Subscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(SetSysParam);
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StockPosiInfoViewModelInitedEventArgs>>().Subscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            token = DataChangedHelper.Subscribe<RzrqPosiData>(filterData, RzrqPosiDataChanged);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Subscribe(DoUpdateBySelectedPosition);
        }


        protected override void UnSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Unsubscribe(SetSysParam);
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StockPosiInfoViewModelInitedEventArgs>>().Unsubscribe(DoHoldLinkDisplay);
            DataChangedHelper.Unsubscribe<RzrqPosiData>(token);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Unsubscribe(DoUpdateBySelectedPosition);
        }


        /// <summary>
        /// Applies system parameters only in normal trade mode, using the split-order flag from the
        /// event. Inside the bond range (other than 国债逆回购) price-type visibility is left unchanged.
        /// Elsewhere it is hidden for a sell with IsRZRQChecked, or else taken from
        /// IsCheckOrderPriceType. SetFairTradeType runs whatever the mode.
        /// </summary>
        private void SetSysParam(SysParamSetArg sysparam)
        {
            if (StrategyParamModel.IsNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = sysparam.IsShowSplitOrderParam;
                if (SelectedContractCode == null || SelectedContractCode.StockType < (int)StockTypes.国债_普通 || SelectedContractCode.StockType > (int)StockTypes.地方债_普通 || SelectedContractCode.StockType == (int)StockTypes.国债逆回购)
                {
                    if (IsSelectSell && IsRZRQChecked)
                    {
                        IsPriceTypeVisiable = false;
                    }
                    else
                    {
                        IsPriceTypeVisiable = ConfigCenter.Instance.GetConfigBool(ConfigType.SetupParamView, "IsCheckOrderPriceType", false);
                    }
                }
            }
            StrategyParamModel.SetFairTradeType();
        }

        /// <summary>
        /// Recomputes Price from the selected price gear only when a quote, a contract and a price
        /// type exist and PriceMode is false. Otherwise the current Price is returned unchanged.
        /// </summary>
        protected override double GetPriceByGearSelected()
        {

            if (RealTimeData != null && SelectedContractCode != null && !PriceMode && PriceType != null)
            {
                double ratio = FloatRatio == null ? 0 : (double)FloatRatio;
                double newsetPrice = RealTimeData.GetPrice(false, true, PriceType.ParamTag, PriceType.ParamTag);

                foreach (var item in AccountViewModel.Accounts)
                {
                    // Every account's position also receives the latest last price as a side
                    // effect.
                    item.StockPositionInfo.SetLastPrice(RealTimeData.LastPrice);
                }
                if (newsetPrice <= 0)
                {
                    // A non-positive gear price falls back to the last price.
                    newsetPrice = RealTimeData.LastPrice;
                }
                // The float ratio is a percentage, raising a buy and lowering a sell. Example:
                // gear price 10.00 with ratio 1 gives 10.10 for a buy and 9.90 for a sell, rounded
                // to the contract precision.
                double price = Math.Round(newsetPrice * (1 + (IsSelectBuy ? 1 : -1) * ratio / 100), SelectedContractCode.Precision);
                // Bond prices are not clamped. Other prices are held inside the daily lower and
                // upper limits, so 11.50 with an upper limit of 11.00 becomes 11.00.
                if (_calcParam.Stockcode.IsBond)
                {
                    Price = price;
                }
                else
                {
                    Price = Math.Min(Math.Max(price, RealTimeData.LowerLimitPrice), RealTimeData.UpperLimitPrice);
                }
            }
            return Price.Value;
        }
        #endregion

        /// <summary>
        /// The base handling runs first, then PriceMode is re-derived from the new price type.
        /// </summary>
        public override void OnPriceTypeChanged(bool isChanged, OrderPriceTypeInfo value)
        {
            base.OnPriceTypeChanged(isChanged, value);
            PriceModeChange();
        }
        /// <summary>
        /// For the 价格选择 price type, PriceMode comes from the price_model setting (default true).
        /// Every other type forces it true, which stops GetPriceByGearSelected from recomputing the
        /// price.
        /// </summary>
        public void PriceModeChange()
        {
            if (PriceTypeInfo.Price_type == (int)ePrice_type.价格选择)
            {
                PriceMode = ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true);
            }
            else
            {
                PriceMode = true;
            }
        }
    }
}
