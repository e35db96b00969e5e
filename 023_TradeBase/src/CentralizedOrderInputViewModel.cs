/*
 * Drives a multi-account order entry screen: it takes the chosen security, direction, quantity
 * type, allocation type and price, spreads an order quantity across the selected accounts of an
 * account group, and sends normal, split, split-level or algorithmic orders. Init builds a
 * MultiAccountViewModel, a StrategyParamModel and two split parameter models, and their events
 * feed back into DoCalcQty and the per-account handlers. Pub/sub events from other screens, such
 * as a position double-click, a copy from a summary order or strategy, or a parameter change,
 * refill the form and trigger a recalculation. The shared working state is _calcParam, which
 * GetCalcParam rebuilds before each calculation, risk trial, order or pre-order; TradeBaseModel
 * turns it into per-account quantities. Init must run before most members, because the account and
 * strategy models are null until then, and UnInit or ForceToSave detach the model handlers and
 * save the configuration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using ViewModelBase = WELVAVEX.ClientPlugin.ViewModelBase;

namespace TradeBase
{
    /// <summary>
    /// 集中委托ViewModel
    /// </summary>
    public class CentralizedOrderInputViewModel : TradeBaseViewModel
    {
        #region 属性
        /// <summary>
        /// Quantity engine shared by the calculation, order and risk paths; Init replaces this
        /// instance, and GetCalcParam hands it to _calcParam only when _calcParam has no Model yet.
        /// </summary>
        TradeBaseModel Model = new TradeBaseModel();
        /// <summary>
        /// Risk trial and order confirmation model; DoRiskCalc fills and shows it, DoOrder passes
        /// the generated orders to it, and GetCalcParam attaches it to _calcParam when that slot is
        /// empty.
        /// </summary>
        private RiskModel RiskModel = new RiskModel(default(ConfigType));

        /// <summary>
        /// Tokens returned by DataChangedHelper.Subscribe; UnSubscribe needs these exact tokens to
        /// remove the combination and margin-debt subscriptions.
        /// </summary>
        private SubscriptionToken CombSubscriToken;

        private SubscriptionToken _debtToken;

        /// <summary>
        /// Header text of the configurable account column; DealCustomDisplayItem sets it together
        /// with CustomDisplayFlag (prefix) and CustomDisplayUnit (suffix), and clears both affixes
        /// for quantity items.
        /// </summary>
        private string _CustomDisplay;
        public string CustomDisplay
        {
            get { return _CustomDisplay; }
            set { SetProperty(ref _CustomDisplay, value); }
        }

        private string _CustomDisplayFlag;
        public string CustomDisplayFlag
        {
            get { return _CustomDisplayFlag; }
            set { SetProperty(ref _CustomDisplayFlag, value); }
        }

        private string _CustomDisplayUnit;
        public string CustomDisplayUnit
        {
            get { return _CustomDisplayUnit; }
            set { SetProperty(ref _CustomDisplayUnit, value); }
        }

        /// <summary>
        /// Null until Init; most handlers dereference it without a check, so they assume Init has
        /// run.
        /// </summary>
        private StrategyParamModel _StrategyParamModel;
        public StrategyParamModel StrategyParamModel
        {
            get { return _StrategyParamModel; }
            set { SetProperty(ref _StrategyParamModel, value); }
        }

        private SplitOrderParamModel _SplitOrderParamModel;
        public SplitOrderParamModel SplitOrderParamModel
        {
            get { return _SplitOrderParamModel; }
            set { SetProperty(ref _SplitOrderParamModel, value); }
        }

        private SplitLevelsOrderParamViewModel _SplitLevelsOrderParamModel;
        public SplitLevelsOrderParamViewModel SplitLevelsOrderParamModel
        {
            get { return _SplitLevelsOrderParamModel; }
            set { SetProperty(ref _SplitLevelsOrderParamModel, value); }
        }

        /// <summary>
        /// Account grid model created in Init; the calculation, copy and order paths all read its
        /// Accounts list and AccountGroupInfo.
        /// </summary>
        private MultiAccountViewModel _AccountViewModel;
        /// <summary>
        /// 账户
        /// </summary>
        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set { SetProperty(ref _AccountViewModel, value); }
        }

        /// <summary>
        /// Created with the view model rather than in Init, so the pre-order command can reach it
        /// before Init; DoPreOrderOK hands it the calculated parameters and accounts.
        /// </summary>
        private PreOrderViewModel preOrderViewModel = new PreOrderViewModel();
        public PreOrderViewModel PreOrderViewModel
        {
            get { return preOrderViewModel; }
            set { SetProperty(ref preOrderViewModel, value); }
        }

        private ObservableCollection<OrderQtyTypeInfo> _buyDirList = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// 买方向
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> BuyDirList
        {
            get { return _buyDirList; }
            set { SetProperty(ref _buyDirList, value); }
        }

        private OrderQtyTypeInfo _buyDir;
        /// <summary>
        /// 买方向
        /// </summary>
        public OrderQtyTypeInfo BuyDir
        {
            get { return _buyDir; }
            // Recalculates first, then stores the chosen code in the config slot of the current
            // mode: CBuyDir while buying, CTargetBuyDir in target mode where neither buy nor sell
            // is selected; while selling nothing is stored. A null value is kept but not
            // persisted.
            set
            {
                SetProperty(ref _buyDir, value);
                DoCalcQty();
                if (BuyDir != null)
                {
                    if (IsSelectBuy) { _localConfig.CBuyDir = BuyDir.Qty_type; }
                    else if (!IsSelectSell) { _localConfig.CTargetBuyDir = BuyDir.Qty_type; }
                }
            }
        }

        private ObservableCollection<OrderQtyTypeInfo> _sellDirList = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// 卖方向
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> SellDirList
        {
            get { return _sellDirList; }
            set { SetProperty(ref _sellDirList, value); }
        }

        private OrderQtyTypeInfo _sellDir;
        /// <summary>
        /// 卖方向
        /// </summary>
        public OrderQtyTypeInfo SellDir
        {
            get { return _sellDir; }
            set
            {
                // Unlike the buy setter this one does not recalculate; it only persists the code
                // into CSellDir while selling or CTargetSellDir in target mode, and nothing while
                // buying.
                SetProperty(ref _sellDir, value);
                if (SellDir != null)
                {
                    if (IsSelectSell) { _localConfig.CSellDir = SellDir.Qty_type; }
                    else if (!IsSelectBuy) { _localConfig.CTargetSellDir = SellDir.Qty_type; }
                }
            }
        }
        #region 目标方向
        /// <summary>
        /// Both visibilities are decided in DirInfosInit: both shown in target mode, otherwise only
        /// the one matching the selected side.
        /// </summary>
        private System.Windows.Visibility _buyDirVisi;
        /// <summary>
        /// 买方向显示
        /// </summary>
        public System.Windows.Visibility BuyDirVisi
        {
            get { return _buyDirVisi; }
            set { SetProperty(ref _buyDirVisi, value); }
        }

        private System.Windows.Visibility _sellDirVisi;
        /// <summary>
        /// 卖方向显示
        /// </summary>
        public System.Windows.Visibility SellDirVisi
        {
            get { return _sellDirVisi; }
            set { SetProperty(ref _sellDirVisi, value); }
        }

        private bool _isLockBuyDir;
        /// <summary>
        /// 锁定买方向
        /// </summary>
        public bool IsLockBuyDir
        {
            get { return _isLockBuyDir; }
            set
            {
                // Stored as 1 or 0 in the config, split by mode the same way as BuyDir;
                // DirInfosInit reads the flag back by comparing with 1.
                SetProperty(ref _isLockBuyDir, value);
                if (IsSelectBuy) { _localConfig.CLockBuyDir = IsLockBuyDir ? 1 : 0; }
                else if (!IsSelectSell) { _localConfig.CLockTargetBuyDir = IsLockBuyDir ? 1 : 0; }
            }
        }

        private bool _isLockSellDir;
        /// <summary>
        /// 锁定卖方向
        /// </summary>
        public bool IsLockSellDir
        {
            get { return _isLockSellDir; }
            set
            {
                // Persisted as 1 or 0 in the slot for the current mode, mirroring IsLockBuyDir
                // with the sell and buy checks swapped.
                SetProperty(ref _isLockSellDir, value);
                if (IsSelectSell) { _localConfig.CLockSellDir = IsLockSellDir ? 1 : 0; }
                else if (!IsSelectBuy) { _localConfig.CLockTargetSellDir = IsLockSellDir ? 1 : 0; }
            }
        }
        #endregion

        #endregion

        #region 快截键
        /// <summary>
        /// Key passed to Init; SetGridNameGridView stores it and uses it to choose between the F2
        /// and F1 grid layouts.
        /// </summary>
        private Key hotKeyID;
        #endregion

        #region 预下单命令
        private ICommand okPreOrderCommand;
        /// <summary>
        /// 下单命令
        /// </summary>
        public ICommand OKPreOrderCommand
        {
            get
            {
                // Created lazily on first access and then reused, so bindings keep getting the
                // same command instance.
                if (okPreOrderCommand == null)
                {
                    okPreOrderCommand = new DelegateCommand(DoPreOrderOK);
                }
                return okPreOrderCommand;
            }
        }
        #endregion

        #region 命令

        public void DoSyncCapit()
        {
            // Nothing is sent unless at least one account row is ticked; the alert asks the user
            // to tick accounts first.
            if (AccountViewModel.Accounts.Count(p => p.IsSelect) == 0)
            {
                Alert("请勾选需同步的账户！");
                return;
            }
            List<CapitSyncInfo> accoInfos = new List<CapitSyncInfo>();
            // Rows that share an asset account collapse into one entry: ticked rows with asset
            // accounts A, A and B give two CapitSyncInfo items, built from the first row seen for
            // each.
            foreach (AccountItem account in AccountViewModel.Accounts.Where(p => p.IsSelect).ToList())
            {
                if (accoInfos.FirstOrDefault(o => o.AssetAccoNo == account.AssetAccoNo) == null)
                {
                    CapitSyncInfo input = new CapitSyncInfo(account.AccountInfo);
                    accoInfos.Add(input);
                }
            }

            // The confirm dialog gets the de-duplicated list; the sync request itself is left to
            // that dialog's view model.
            CapitSyncConfirmDlgViewModel viewModel = new CapitSyncConfirmDlgViewModel();
            viewModel.ShowConfirm(accoInfos);
            ShowDialog<CapitSyncConfirmDlgView>(viewModel);
        }

        public void DoSyncPosi()
        {
            // Same guard and flow as DoSyncCapit, but for positions, using the position sync
            // dialog.
            if (AccountViewModel.Accounts.Count(p => p.IsSelect) == 0)
            {
                Alert("请勾选需同步的账户！");
                return;
            }
            List<PosiSyncInfo> accoInfos = new List<PosiSyncInfo>();
            // Asset accounts are de-duplicated exactly as in DoSyncCapit, so several exchange
            // groups under one asset account yield a single PosiSyncInfo.
            foreach (AccountItem account in AccountViewModel.Accounts.Where(p => p.IsSelect).ToList())
            {
                if (accoInfos.FirstOrDefault(o => o.AssetAccoNo == account.AssetAccoNo) == null)
                {
                    PosiSyncInfo input = new PosiSyncInfo(account.AccountInfo);
                    accoInfos.Add(input);
                }
            }

            PosiSyncConfirmDlgViewModel viewModel = new PosiSyncConfirmDlgViewModel();
            viewModel.ShowConfirm(accoInfos);
            ShowDialog<PosiSyncConfirmDlgView>(viewModel);
        }
        #endregion

        #region 内部接口

        /// <summary>
        /// When false, DoUpdateBySelectedPosition ignores double-clicked positions, so the form is
        /// not refilled from the position grid.
        /// </summary>
        public bool SubPositionEvent = true;

        public CentralizedOrderInputViewModel()
        {
            // Only the client and config type are fixed here; subscriptions, child models and the
            // account grid are set up in Init.
            _clientType = WELVAVEX.Client.Commom.Enums.ClientType.CentralizedOrderClient;
            _configType = ConfigType.CentralizedOrderConfig;
        }

        /// <summary>
        /// Passed to the base Init as the title config type; SetGridNameGridView assigns the same
        /// value on both of its branches.
        /// </summary>
        private ConfigType configtypeForTitle = ConfigType.CentralizedOrderConfig;

        public void Init(RadGridView gridview, Key hotKeyID, int modelCount)
        {
            // The order matters: subscriptions come first, the grid name must be known before the
            // base Init and the account view model use it, and ChangeKJQ plus the AccountViewParam
            // below read _localConfig, so they follow the base Init call.
            this.modelCount = modelCount;
            Subscribe();
            SetGridNameGridView(hotKeyID, gridview);
            Init(_configType, false, false, configtypeForTitle);
            LoadHighNavConfig(_configType);
            ChangeKJQ();
            // Direction starts as 1 when the buy side is selected and 2 otherwise; the account and
            // group type lists are passed through as given, and a missing config gives an empty
            // default group name.
            AccountViewModel = new MultiAccountViewModel(new AccountViewParam
                                                             {
                                                                 Config = _localConfig,
                                                                 ClientType = _clientType,
                                                                 Direction = IsSelectBuy ? 1 : 2,
                                                                 AccountTypeList = new List<int> { 1, 5 },
                                                                 AccountGroupTypeList = new List<int> { 1, 3 },
                                                                 GridName = GridName,
                                                                 GridView = gridview,
                                                                 SubCapital = true,
                                                                 SubExchGroup = true,
                                                                 SubAccount = true,
                                                                 SubPosi = true,
                                                                 SubPd = true,
                                                                 DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : ""
                                                             });
            // Keeps the group id in step with the group the account model opened with;
            // OnAccountGroupInfoChanged updates it on later switches.
            GroupID = AccountViewModel.AccountGroupInfo.GroupID;

            Model = new TradeBaseModel();

            // The number passed here is the menu number that OnStrategyParamLockChanged checks
            // before it accepts a locked template as the new local config.
            StrategyParamModel = new StrategyParamModel(_localConfig, false, 11033000, _clientType);
            // Order type, strategy price type and explicit calculation requests all end in
            // DoCalcQty; ForceToSave and UnInit remove these handlers again.
            StrategyParamModel.OnOrderTypeChanged += new Action<bool>(OnOrderTypeChanged);
            StrategyParamModel.OnPriceTypeChanged += new Action<bool>(OnStrategyPriceTypeChanged);
            StrategyParamModel.OnNeedCalcQty += new Action(DoCalcQty);
            StrategyParamModel.OnLockParamChanged += new Action<SetupTemplateModel, int>(OnStrategyParamLockChanged);
            StrategyParamModel.OnStrategyExecBrokerChanged +=
                new Action<StrategyBrokerInfoModel>(OnStrategyExecBrokerChanged);
            StrategyParamModel.OnAdvancedSettingsChange += OnAdvancedSettingsChange;

            SplitOrderParamModel = new SplitOrderParamModel(_localConfig, ButtonStyle);
            SplitLevelsOrderParamModel = new SplitLevelsOrderParamViewModel();

            // Account group, per-account quantity, per-account parameter, selection and capital or
            // position changes each get their own handler, because each needs a different amount
            // of recalculation.
            AccountViewModel.OnAccountGroupsInfoChanged +=
                new Action<bool, LDAccountGroupInfoModel>(OnAccountGroupInfoChanged);
            AccountViewModel.OnAccountOrderQtyChanged += new Action<AccountItem, long>(OnAccountOrderQtyChanged);
            AccountViewModel.OnAccountParamChanged += new Action<AccountItem>(OnAccountParamChanged);
            AccountViewModel.OnAccountsSelectedChanged += new Action<List<AccountItem>>(OnAccountsSelectedChanged);
            AccountViewModel.OnPosiOrCapitalChanged += new Action(OnPosiOrCapitalChanged);
            AccountViewModel.ControlFocusEvent += new MultiAccountViewModel.ControlFocusHandler(NotifyControlFocusHandler);

            AccountViewModel.SetGridName(GridName, gridview);

            // Split, split-level and price-type controls only appear for normal trading, using the
            // global display settings; in algorithmic mode all three are hidden.
            if (StrategyParamModel.IsNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = ConfigCenter.Instance.IsShowSplitOrder;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = ConfigCenter.Instance.IsShowSplitLevelsOrder;
                IsPriceTypeVisiable = ConfigCenter.Instance.IsShowPriceType;
            }
            else
            {
                SplitOrderParamModel.IsShowSplitParam = false;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = false;
                IsPriceTypeVisiable = false;
            }

            // These last steps read the direction, price type and account list set up above, so
            // they must stay at the end of Init.
            SetDefaultDir(_localConfig.Dir);
            PriceModeChange();
            InitPriceType();
            InitCustomFieldDisplay();
        }

        private void InitCustomFieldDisplay()
        {
            // The current quantity type code, as a string, picks the custom column when it is one
            // of the listed codes; otherwise the configured display item is used. With no
            // calculation parameter yet, type is null and the configured item is used.
            var type = _calcParam?.QtyTypeInfo?.Qty_type.ToString();
            // These are exactly the codes DealCustomDisplayItem handles explicitly; for example
            // quantity type 4 shows the position quantity column, while quantity type 1 falls back
            // to the configured item.
            List<string> flag = new List<string>
            {
                "8","9","10","4","7","11","15","16","17","19","23","27"
            };

            if (!flag.Contains(type))
            {
                //这里取的是CentralizedOrderConfig的配置
                type = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigStr(_configType, ConfigField.CentralizedOrderConfigField.CustomDisplayItem);
            }
            DealCustomDisplayItem(type);
        }
        /// <summary>
        /// The event payload is ignored; the column is rebuilt from the current quantity type and
        /// configuration.
        /// </summary>
        private void OnCustomDisplayItemChanged(CustomDisplayItemChangedEventArgs args)
        {
            InitCustomFieldDisplay();
        }

        #region 集中委托自定义字段取值
        private void DealCustomDisplayItem(string cus)
        {
            // Each call starts from the currency prefix and unit; only the quantity items (4, 7,
            // and 23 when not buying) clear them, and values use N2 for amounts or N0 for
            // quantities, so 1234567.891 shows as 1,234,567.89 under a culture with comma
            // grouping.
            CustomDisplayFlag = "￥";
            CustomDisplayUnit = "元";
            switch (cus)
            {
                case "8":
                    CustomDisplay = "交易组昨日净值";
                    // Each case writes a formatted value into every account's CustomDisplayValue,
                    // not only the ticked rows, so the column stays filled when the selection
                    // changes.
                    AccountViewModel.Accounts.ToList().ForEach(o => o.AccountInfo.CustomDisplayValue = o.AccountInfo.BeginNAV.ToString("N2"));
                    break;
                case "9":
                    CustomDisplay = "交易组昨日估值净值";
                    AccountViewModel.Accounts.ToList().ForEach(o => o.AccountInfo.CustomDisplayValue = o.AccountInfo.BeginEvaluNAVAsset.ToString("N2"));
                    break;
                case "10":
                    CustomDisplay = "产品昨日估值净值";
                    AccountViewModel.Accounts.ToList().ForEach(o => o.AccountInfo.CustomDisplayValue = o.AccountInfo.ProductBeginEvaluNAVAsset.ToString("N2"));
                    break;
                case "4":
                    CustomDisplay = "持仓数量";
                    CustomDisplayFlag = string.Empty;
                    CustomDisplayUnit = string.Empty;
                    // Quantities come from each account's position for the current security, so
                    // this column changes when the selected code changes.
                    AccountViewModel.Accounts.ToList().ForEach(o => o.AccountInfo.CustomDisplayValue = o.StockPositionInfo.CurrentQty.ToString("N0"));
                    break;
                case "7":
                    CustomDisplay = "期初数量";
                    CustomDisplayFlag = string.Empty;
                    CustomDisplayUnit = string.Empty;
                    AccountViewModel.Accounts.ToList().ForEach(o => o.AccountInfo.CustomDisplayValue = o.StockPositionInfo.BeginQty.ToString("N0"));
                    break;
                case "11":
                    CustomDisplay = "产品净值";
                    AccountViewModel.Accounts.ToList().ForEach(o => o.AccountInfo.CustomDisplayValue = o.AccountInfo.ProductNAV.ToString("N2"));
                    break;
                case "15":
                    CustomDisplay = "期初资产";
                    AccountViewModel.Accounts.ToList().ForEach(o => o.AccountInfo.CustomDisplayValue = o.AccountInfo.FirstAsset.ToString("N2"));
                    break;
                case "16":
                    CustomDisplay = "产品期初资产";
                    AccountViewModel.Accounts.ToList().ForEach(o => o.AccountInfo.CustomDisplayValue = o.AccountInfo.ProductFirstAsset.ToString("N2"));
                    break;
                case "17":
                    CustomDisplay = "交易组总资产";
                    AccountViewModel.Accounts.ToList().ForEach(o => o.AccountInfo.CustomDisplayValue = o.AccountInfo.AllAsset.ToString("N2"));
                    break;
                case "19":
                    CustomDisplay = "产品总资产";
                    AccountViewModel.Accounts.ToList().ForEach(o => o.AccountInfo.CustomDisplayValue = o.AccountInfo.PdAllAsset.ToString("N2"));
                    break;
                case "23":
                    CustomDisplay = "期初可用";
                    // GetCalcParam runs first so that _calcParam.Dir and the other inputs of
                    // GetBeginAvailable match the current form; for a buy the value is an amount
                    // with two decimals, otherwise a quantity with none.
                    GetCalcParam();
                    string param = "N2";
                    if (Direction.BUY != _calcParam.Dir)
                    {
                        CustomDisplayFlag = string.Empty;
                        CustomDisplayUnit = string.Empty;
                        param = "N0";
                    }
                    foreach (var o in AccountViewModel.Accounts)
                    {
                        o.AccountInfo.CustomDisplayValue = Model.GetBeginAvailable(o, _calcParam).ToString(param);
                    }
                    break;
                case "27":
                    CustomDisplay = "产品调整资产";
                    foreach (var ac in AccountViewModel.Accounts)
                    {
                        // The value comes from the product asset change data by product number, so
                        // accounts of one product show the same figure.
                        ac.AccountInfo.CustomDisplayValue = ProductAssetChangeDC.Ins.GetChangeValueByProductNo(ac.PdNo).ToString("N2");
                    }
                    break;
                default:
                    // Also reached when the configured item is empty or not one of the known
                    // codes.
                    CustomDisplay = "昨日估值净值";
                    foreach (var x in AccountViewModel.Accounts)
                    {
                        x.AccountInfo.CustomDisplayValue = x.AccountInfo.BeginEvaluNAVAsset.ToString("N2");
                    }
                    break;
            }
        }
        #endregion


        #region 表格事件
        /// <summary>
        /// 订阅事件
        /// </summary>
        protected override void Subscribe()
        {
            // Every subscription here has a matching removal in UnSubscribe; the two data
            // subscriptions keep their tokens, and the pub/sub events are removed by handler.
            CombSubscriToken = DataChangedHelper.Subscribe<CombInfoData>(FilterData.All, CombPosiChanged);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>()
                .Subscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>()
                .Subscribe(OnSysParamChanged);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>()
                .Subscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<CopySumOrderDoOrderEventArgs>>()
                .Subscribe(CopyFromSumOrder);
            EventAggregator.GetEvent<PubSubEvent<CopySumStrategyDoOrderEventArgs>>()
                .Subscribe(CopyFromSumStrategy);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>()
               .Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>()
                .Subscribe(OnAccountSetChanged);
            EventAggregator.GetEvent<PubSubEvent<CustomDisplayItemChangedEventArgs>>()
                .Subscribe(OnCustomDisplayItemChanged);
            _debtToken = DataChangedHelper.Subscribe<RzrqPosiData>(FilterData.All, RzrqPosiDataChanged);
            AvailableMarginHelper.AvailableMarginUpdate += new Action<List<RzrqAvailableMarginChange>>(AvailableMarginHelper_AvailableMarginUpdate);
        }

        /// <summary>
        /// Handlers are removed with new delegate instances; this works because delegates compare
        /// equal when target and method match. Keep this list in step with Subscribe.
        /// </summary>
        protected override void UnSubscribe()
        {
            DataChangedHelper.Unsubscribe<CombInfoData>(CombSubscriToken);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>()
                .Unsubscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>()
                .Unsubscribe(OnSysParamChanged);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>()
                .Unsubscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<CopySumOrderDoOrderEventArgs>>()
                .Unsubscribe(CopyFromSumOrder);
            EventAggregator.GetEvent<PubSubEvent<CopySumStrategyDoOrderEventArgs>>()
                .Unsubscribe(CopyFromSumStrategy);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>()
                .Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>()
                .Unsubscribe(OnAccountSetChanged);
            EventAggregator.GetEvent<PubSubEvent<CustomDisplayItemChangedEventArgs>>()
                .Unsubscribe(OnCustomDisplayItemChanged);
            DataChangedHelper.Unsubscribe<RzrqPosiData>(_debtToken);
            AvailableMarginHelper.AvailableMarginUpdate -= new Action<List<RzrqAvailableMarginChange>>(AvailableMarginHelper_AvailableMarginUpdate);
        }

        #region 发送指令给股票组合页面

        public void CombPosiChanged(DataChangedEventArgs<CombInfoData> combDatas)
        {
            // A blank string stands for no selection, the same code the synthetic entry below
            // uses, so the previous choice can be found again after the list changes.
            var combocode = SelectComboInfo == null ? " " : SelectComboInfo.ComboCode;
            var allmodel = new StockGroupUnitModel()
            {
                CombName = "无",
                ComboCode = " ",
                IsAll = true
            };
            // The combination list and selection are changed on the UI dispatcher; the entry with
            // IsAll is inserted at the top only when none is present, so repeated events do not
            // add duplicates.
            Dispatcher.Invoke((System.Action)(() =>
            {
                if (!ComboInfos.Any(o => o.IsAll))
                    ComboInfos.Insert(0, allmodel);

                // Restores the earlier selection by code; if that combination is gone, the first
                // entry, normally the synthetic one, is selected instead.
                SelectComboInfo = ComboInfos.FirstOrDefault(o => o.ComboCode == combocode);
                if (SelectComboInfo == null)
                {
                    SelectComboInfo = ComboInfos.FirstOrDefault();
                }

            }), "CombPosiChanged");
        }
        #endregion

        private void RzrqPosiDataChanged(DataChangedEventArgs<RzrqPosiData> datas)
        {
            // For debt type 1 the amount debt of every account is refreshed; for other types only
            // changes for the selected security matter, refreshing that security's stock debt.
            // Margin levels are recomputed in both cases.
            foreach (var item in datas.Datas)
            {
                if (item.DebtType == 1)//合约变化
                {
                    foreach (AccountItem detail in AccountViewModel.Accounts)
                    {
                        detail.SetAmtDebt();
                        GetMarginLevel(detail);
                    }
                }
                else
                {
                    if (SelectedContractCode != null && item.codeNo == SelectedContractCode.CodeNo)//证券合约变化
                    {
                        foreach (AccountItem detail in AccountViewModel.Accounts)
                        {
                            detail.SetStockDebt(SelectedContractCode.CodeNo);
                            GetMarginLevel(detail);
                        }
                    }
                }
            }
        }

        private void AvailableMarginHelper_AvailableMarginUpdate(List<RzrqAvailableMarginChange> obj)
        {
            // Each margin change is matched to a displayed account by product, asset account and
            // exchange group; changes for accounts not in the grid are ignored.
            if (AccountViewModel != null && AccountViewModel.Accounts != null)
            {
                foreach (var item in obj)
                {
                    AccountItem detail = AccountViewModel.Accounts.FirstOrDefault(o => o.AccountInfo.ProductNo == item.Product_No && o.AccountInfo.AssetAccoNo == item.AssetAccoNo && o.AccountInfo.ExchGroupNo == item.Exch_group_No);
                    if (detail != null)
                    {
                        detail.FreeMargin = item.OrderAvailable;
                        detail.AssetAccoFreeMargin = item.AssetAccoOrderAvailable;
                        detail.MaintainingGuaranteeRatio = item.KeepGuaranteeRatio;
                    }
                }
            }
        }

        private void OnSysParamChanged(SysParamSetArg sysparam)
        {
            // Split and price-type visibility follow system parameters only in normal trading.
            // Price-type visibility is re-read only when no code is selected or its stock type is
            // outside 21 to 49 or equals 27, so a stock type of 30 keeps its current visibility.
            if (StrategyParamModel.IsNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = sysparam.IsShowSplitOrderParam;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = sysparam.IsShowSplitLevelsOrderParam;
                if (SelectedContractCode == null || SelectedContractCode.StockType < 21
                    || SelectedContractCode.StockType > 49
                    || SelectedContractCode.StockType == 27)
                {
                    IsPriceTypeVisiable = ConfigCenter.Instance.GetConfigBool(ConfigType.SysParamConfig, "IsCheckOrderPriceType", false);
                }
            }
            // Strategy options are refreshed whatever the order mode.
            StrategyParamModel.SetOptionStrategy();
            StrategyParamModel.SetFairTradeType();
        }

        private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            // Only events for this client type are handled, and only while SubPositionEvent is set
            // and an account group is loaded.
            if (args == null || args.ClientType != this._clientType || !SubPositionEvent)
            {
                return;
            }
            if (AccountViewModel.AccountGroupInfo == null)
            {
                return;
            }
            if (args.IsCheckByCode)
            {
                // _notCalc makes the next DoCalcQty call return at once, so only the first
                // recalculation caused by the setters below is skipped; the flag is cleared
                // afterwards in either case.
                _notCalc = true;
                if (!IsLockDir && !IsLockQtyType)
                {
                    IsSelectSell = true;
                    QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == 5);
                    Volume = 100;
                }
                _notCalc = false;
            }
            // The security is looked up by code number; if it is not found, the previously
            // selected security stays and the accounts are matched against it.
            var data = CodeDC.Ins.FastFindFirst(args.StockCodeNo);
            if (data != null)
            {
                SelectedContractCode = data.CodeInfo;
            }
            if (SelectedContractCode != null)
            {
                foreach (var item in AccountViewModel.Accounts)
                {
                    if (args.IsCombo)
                    {
                        // For a combination position an account is ticked only if it holds the
                        // security inside the currently selected combination; otherwise every
                        // other account is unticked.
                        if (PosiDC.Ins.CombPosi.AllData().FirstOrDefault(p =>
                            p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo &&
                            p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo &&
                            p.codeNo == this.SelectedContractCode.CodeNo &&
                            p.Account.Product.No == item.AccountInfo.ProductNo &&
                            p.CombCode == SelectComboInfo.ComboCode) != null)
                        {
                            item.SetIsSelect(true);
                        }
                        else
                            item.SetIsSelect(false);
                    }
                    else
                    {
                        // For an ordinary position the account must hold the security with invest
                        // type 1; accounts without a matching position are unticked, so the
                        // selection ends up as the holders of the clicked security.
                        if (PosiDC.Ins.StockPosi.AllData().FirstOrDefault(p =>
                            p.Account != null
                            && (p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo
                            && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo
                            && p.codeNo == this.SelectedContractCode.CodeNo
                            && p.Account.Product.No == item.AccountInfo.ProductNo
                            && p.InvestType == 1)) != null)
                        {
                            item.SetIsSelect(true);
                        }
                        else
                            item.SetIsSelect(false);
                    }
                }
                // With the direction not locked the form moves to sell; if it is already on sell
                // the quantities are recalculated directly.
                if (!IsLockDir)
                {
                    if (IsSelectSell)
                    {
                        DoCalcQty();
                    }
                    else
                    {
                        this.IsSelectSell = true;
                    }
                }
            }
        }

        private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
        {
            // Only reacts when the position view of this client type finishes initialising and the
            // account model exists.
            if (args == null || args.ClientType != this._clientType || AccountViewModel == null) { return; }
            AccountViewModel.HoldLinkDisplay();
        }

        private void CopyFromSumOrder(CopySumOrderDoOrderEventArgs args)
        {
            // The summary order is copied into the form; normal trading is switched on even if the
            // security is then not found.
            if (args == null || args.ClientType != this._clientType) { return; }
            CodeData codeData = CodeDC.Ins.FastFindFirst(args.ExchangeNo, args.StockCode);
            StrategyParamModel.IsNomalTrade = true;
            if (codeData == null)
            {
                return;
            }
            // _copyNotCalc stays set until all fields are filled, so the many setters below do not
            // each queue a recalculation; one DoCalcQty runs at the end.
            _copyNotCalc = true;
            this.SelectedContractCode = codeData.CodeInfo;
            _autoPrice = false;
            // Order direction 1 selects buy, 2 sell, 3 target with the buy flag, 4 target with the
            // sell flag and 5 plain target; the other flags are cleared first, and any other value
            // leaves the flags unchanged.
            switch (args.OrderDir)
            {
                case 1:
                    {
                        IsSelectSell = IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                        IsSelectBuy = true;
                        break;
                    }
                case 2:
                    {
                        IsSelectBuy = IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                        IsSelectSell = true;
                        break;
                    }
                case 3:
                    {
                        IsSelectSell = IsSelectBuy = IsAimRatioSell = false;
                        IsAimRatio = true;
                        IsAimRatioBuy = true;
                        break;
                    }
                case 4:
                    {
                        IsSelectSell = IsSelectBuy = IsAimRatioBuy = false;
                        IsAimRatio = true;
                        IsAimRatioSell = true;
                        break;
                    }
                case 5:
                    {
                        IsSelectBuy = IsSelectSell = IsAimRatioBuy = IsAimRatioSell = false;
                        IsAimRatio = true;
                        break;
                    }
            }

            // Price rules: is_clear_order_price gives 0; otherwise the copied price is used,
            // unless is_five_price_type asks for a quote level, which is read from the last
            // quotation and falls back to the copied price when no quotation is available.
            if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_clear_order_price", false))
            {
                if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_five_price_type", false))
                {
                    Price = args.OrderPrice;
                }
                else
                {
                    var quot = QuotationDC.Instance.GetLastQuotationData(SelectedContractCode.CodeNo, 5000);
                    if (quot != null)
                        Price = ContractCodeCenter.GetQutationPriceByPriceType(ConfigCenter.Instance.GetConfigInt(_configType, "five_price_type", 0), quot.stockData, args.ExchangeNo);
                    else
                        Price = args.OrderPrice;
                }
            }
            else
            {
                Price = 0;
            }

            // The account group is found by id; below, an account is ticked only if an order of
            // the copied batch exists for its product, exchange group and asset account.
            AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);

            if (AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count() != 0)
            {
                IList<OrderData> temp = OrderDC.Secu.FindAll(p => p.BatchNo == args.OrderBatchNo);
                foreach (AccountItem accountItem in AccountViewModel.Accounts)
                {
                    if (temp.FirstOrDefault(p => p.ProductNo == accountItem.PdNo && p.ExchGroupNo == accountItem.ExchGroupNo && p.AssetAccoNo == accountItem.AssetAccoNo) != null)
                        accountItem.SetIsSelect(true);
                    else
                        accountItem.SetIsSelect(false);
                }
            }
            // When the group no longer exists the user is warned, group 0 is chosen and all its
            // accounts are ticked.
            if (AccountViewModel.AccountGroupInfo == null)
            {
                Alert("未找到相应的账户组，请确认与订单相关的账户组是否存在！");
                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == 0);
                foreach (var gp in AccountViewModel.Accounts)
                {
                    gp.IsSelect = true;
                }
            }

            // Types are matched by display name; a name that no longer exists leaves the property
            // null.
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);
            PriceTypeInfo = PriceTypeInfos.FirstOrDefault(o => o.Name_type == args.OrderPriceTypeInfo);
            AccountViewModel.GetTotalAccountCount();
            // is_clear_num_parameter decides whether the copied volume is kept or reset to 0.
            if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_clear_num_parameter", false))
            {
                Volume = args.Volume;
            }
            else
            {
                Volume = 0;
            }
            _copyNotCalc = false;
            DoCalcQty();

        }

        private void CopyFromSumStrategy(CopySumStrategyDoOrderEventArgs args)
        {
            // Strategy copy follows the same steps as CopyFromSumOrder but switches to algorithmic
            // trading and also fills the strategy parameters; here the suppression flag is cleared
            // before Volume is set and there is no final explicit DoCalcQty.
            if (args == null || args.ClientType != this._clientType) { return; }
            CodeData codeData = CodeDC.Ins.FastFindFirst(args.ExchangeNo, args.StockCode);
            if (codeData == null)
            {
                return;
            }
            _copyNotCalc = true;
            this.SelectedContractCode = codeData.CodeInfo;
            StrategyParamModel.IsArithmeticTrade = true;
            _autoPrice = false;
            switch (args.OrderDir)
            {
                case 1:
                    {
                        IsSelectSell = IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                        IsSelectBuy = true;
                        break;
                    }
                case 2:
                    {
                        IsSelectBuy = IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                        IsSelectSell = true;
                        break;
                    }
                case 3:
                    {
                        IsSelectSell = IsSelectBuy = IsAimRatioSell = false;
                        IsAimRatio = true;
                        IsAimRatioBuy = true;
                        break;
                    }
                case 4:
                    {
                        IsSelectSell = IsSelectBuy = IsAimRatioBuy = false;
                        IsAimRatio = true;
                        IsAimRatioSell = true;
                        break;
                    }
                case 5:
                    {
                        IsSelectBuy = IsSelectSell = IsAimRatioBuy = IsAimRatioSell = false;
                        IsAimRatio = true;
                        break;
                    }
            }


            // The strategy price type is set before the price block because that block reads its
            // Qty_type; it is set again with the same name further down.
            StrategyParamModel.PriceType = StrategyParamModel.PriceTypes.FirstOrDefault(o => o.Name_type == args.OrdTypeInfo);

            #region 增加复制定时下达订单的委托价格

            //获取最新实时行情
            WELVAVEX.Client.Commom.Extensions.QuotationData lastquotation = WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.CodeNo,
                SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode);

            //复制定时下达订单的委托价格
            if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_clear_order_price", false))
            {
                if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_five_price_type", false))
                {
                    // With strategy price type code 1 and a quotation, the price is taken from the
                    // quotation with level 0 instead of the copied price.
                    if (StrategyParamModel.PriceType.Qty_type == 1 && lastquotation != null)
                        Price =
                            ContractCodeCenter.GetQutationPriceByPriceType(0, lastquotation.stockData, args.ExchangeNo);
                    else
                        Price = args.OrderPrice;
                }
                else if (lastquotation != null)
                {
                    // five_price_type must hold an integer string here, because it is parsed with
                    // int.Parse.
                    Price =
                        ContractCodeCenter.GetQutationPriceByPriceType(
                            int.Parse(ConfigCenter.Instance.GetConfigStr(_configType, "five_price_type")), lastquotation.stockData,
                            args.ExchangeNo);
                }
                else
                {
                    Price = args.OrderPrice;
                }
            }
            else
            {
                Price = 0;
            }

            #endregion



            AccountViewModel.AccountGroupInfo =
                AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);

            if (AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count() != 0)
            {
                // Accounts are ticked by matching the strategy batch instead of an order batch;
                // otherwise the selection works as in the order copy.
                IList<StrategyData> temp = StrategyDC.Ins.FindAll(p => p.BatchNo == args.StrategyBatchNo);
                foreach (AccountItem accountItem in AccountViewModel.Accounts)
                {
                    if (
                        temp.FirstOrDefault(
                            p =>
                                p.ProductNo == accountItem.PdNo && p.ExchGroupNo == accountItem.ExchGroupNo &&
                                p.AssetAccoNo == accountItem.AssetAccoNo) != null)
                        accountItem.SetIsSelect(true);
                    else
                        accountItem.SetIsSelect(false);
                }
            }
            if (AccountViewModel.AccountGroupInfo == null)
            {
                Alert("未找到相应的账户组，请确认与订单相关的账户组是否存在！");
                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == 0);
                foreach (var gpu in AccountViewModel.Accounts)
                {
                    gpu.IsSelect = true;
                }
            }

            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);
            _copyNotCalc = false;
            AccountViewModel.GetTotalAccountCount();
            if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_clear_num_parameter", false))
            {
                Volume = args.Volume;
            }
            else
            {
                Volume = 0;
            }
            // Start and end times arrive as six-digit strings read as hours, minutes and seconds,
            // so "093000" becomes 9:30:00 and "145700" becomes 14:57:00.
            StrategyParamModel.TimeTypeInfo =
                StrategyParamModel.TimeTypeInfos.FirstOrDefault(o => o.Name_type == args.TimeTypeInfo);
            StrategyParamModel.MinuteText = args.MinuteText;
            StrategyParamModel.StartTimeSpan = new TimeSpan(int.Parse(args.StartTimeSpan.Substring(0, 2)),
                int.Parse(args.StartTimeSpan.Substring(2, 2)), int.Parse(args.StartTimeSpan.Substring(4, 2)));
            StrategyParamModel.EndTimeSpan = new TimeSpan(int.Parse(args.EndTimeSpan.Substring(0, 2)),
                int.Parse(args.EndTimeSpan.Substring(2, 2)), int.Parse(args.EndTimeSpan.Substring(4, 2)));
            // The strategy name sets the matching flag on the strategy model; "vwap+" and
            // "VWAPPLUS" both select VWAPPlus, and an unknown name sets none.
            switch (args.StrategyTypeInfo)
            {
                case "TWAP":
                    StrategyParamModel.TWAP = true;
                    break;
                case "VWAP":
                    StrategyParamModel.VWAP = true;
                    break;
                case "PxInline":
                    StrategyParamModel.PxInline = true;
                    break;
                case "Sniper":
                    StrategyParamModel.Sniper = true;
                    break;
                case "Percent":
                    StrategyParamModel.Percent = true;
                    break;
                case "DMA":
                    StrategyParamModel.DMA = true;
                    break;
                case "vwap+":
                    StrategyParamModel.VWAPPlus = true;
                    break;
                case "STRICTTWAP":
                    StrategyParamModel.STRICTTWAP = true;
                    break;
                case "POV":
                    StrategyParamModel.Pov = true;
                    break;
                case "PEGGING":
                    StrategyParamModel.PEGGING = true;
                    break;
                case "VWAPPLUS":
                    StrategyParamModel.VWAPPlus = true;
                    break;
                case "Iceberg":
                    StrategyParamModel.Iceberg = true;
                    break;

            }
            // The remaining strategy settings are matched by display name and stay null when no
            // name matches.
            StrategyParamModel.TradingStyleInfo =
                    StrategyParamModel.TradingStyleInfos.FirstOrDefault(p => p.Name_type == args.TradingStyleInfo);

            StrategyParamModel.ParticipationRate = args.ParticipationRate;

            //复制新下达算法参数
            StrategyParamModel.PriceType =
                StrategyParamModel.PriceTypes.FirstOrDefault(o => o.Name_type == args.OrdTypeInfo);
            StrategyParamModel.RelativeLimitPriceInfo =
                StrategyParamModel.RelativeLimitPriceInfos.FirstOrDefault(
                    o => o.Name_type == args.RelativeLimitPriceInfo);

            StrategyParamModel.ChangeTypestringInfo =
                    StrategyParamModel.ChangeTypestringInfos.FirstOrDefault(
                        p => p.Name_type == args.ChangeTypestringInfo);
            // The volume is copied only when a change type matches the copied name.
            if (StrategyParamModel.ChangeTypestringInfo != null)
                StrategyParamModel.ChangeTypestringInfo.Volume = args.ChangeTypestringInfoVolume;

            StrategyParamModel.RaisingLimitInfo =
                            StrategyParamModel.RaisingLimitInfos.FirstOrDefault(
                                p => p.Name_type == args.RaisingLimitInfoNameType);
            StrategyParamModel.TargetDisplayQty = args.TargetDisplayQty;

        }
        #endregion

        #region 界面逻辑

        private void OnStrategyParamLockChanged(SetupTemplateModel strategyConfig, int menuNo)
        {
            // Only a template for this screen's menu number, the one passed to the strategy model
            // in Init, replaces the local config.
            if (menuNo == 11033000)
            {
                _localConfig = strategyConfig;
            }
        }

        private void OnAccountsSelectedChanged(List<AccountItem> accounts)
        {
            // A selection change recalculates quantities and then rechecks the product asset
            // configuration, which only matters for quantity type 27.
            DoCalcQty();
            VerifyChangeConfig();
        }

        private void OnPosiOrCapitalChanged()
        {
            // Capital or position updates refresh the totals only; per-account quantities are not
            // recalculated here.
            GetCalcParam();
            UpdateTotalAvailable();
        }

        private void OnAccountParamChanged(AccountItem account)
        {
            // Only the changed account is recalculated, and its displayed quantity is refreshed
            // afterwards.
            GetCalcParam();
            Model.ParamCalculateQty(account, _calcParam);
            account.SetViewQty();
        }

        private void OnAccountOrderQtyChanged(AccountItem account, long qty)
        {
            // The typed quantity is already on the account, so only the parameters derived from it
            // are recalculated.
            GetCalcParam();
            Model.TradeCalculateParam(account, _calcParam);
        }

        private void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            // On a group switch each account takes its cached margin availability, refreshes debts
            // and, when a security is selected, its position under the current quantity type, then
            // its margin level.
            GroupID = accountGroup.GroupID;
            var availableMarginList = AvailableMarginHelper.GetUpdateList();
            foreach (AccountItem model in AccountViewModel.Accounts)
            {
                RzrqAvailableMarginChange availableMargin = availableMarginList.FirstOrDefault(o =>
                o.Product_No == model.AccountInfo.ProductNo &&
                o.AssetAccoNo == model.AccountInfo.AssetAccoNo &&
                o.Exch_group_No == model.AccountInfo.ExchGroupNo);
                if (availableMargin != null)
                {
                    model.FreeMargin = availableMargin.OrderAvailable;
                    model.AssetAccoFreeMargin = availableMargin.AssetAccoOrderAvailable;
                }
                if (SelectedContractCode != null)
                {
                    model.SetStockDebt(SelectedContractCode.CodeNo);
                    model.SetPosition(SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);
                }
                model.SetAmtDebt();
                GetMarginLevel(model);
            }

            // The current allocation code is read before AllotTypeInfosInit rebuilds the list, so
            // SetAllotType can reselect the same code in the new list; AllotTypeInfo must not be
            // null here.
            int t = AllotTypeInfo.Qty_type;
            AllotTypeInfosInit();
            SetAllotType(t);
            DoCalcQty();
        }

        private void GetMarginLevel(AccountItem item)
        {
            // Both ratios reset to 0 first, so an account without a matching pass or margin row
            // shows zero.
            item.FinaMarginLevel = 0;
            item.LoanMarginLevel = 0;
            if (SelectedContractCode != null)
            {
                // Margin rows are only searched when the account's asset account has a pass entry.
                FuncprodL_1_74Model passMode = AvailableMarginHelper.PassNoList.FirstOrDefault(o => o.asset_acco_no == item.AccountInfo.AssetAccoNo);
                if (passMode != null)
                {
                    var oper = OperatorManager.Instance.GetOperatorInfo();
                    // Lookups run from most to least specific, and the first hit wins: company,
                    // pass, exchange and security; then pass, exchange and security; then the same
                    // two with security 0 for exchange-wide rows; then company and exchange with
                    // security 0; then exchange and security; finally exchange with security 0.
                    FuncpubL_29_23Model model = AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                    o.co_no == oper.CommonDTO.opor_co_no &&
                    o.pass_no == passMode.pass_no &&
                    o.exch_no == SelectedContractCode.ExchangeNo &&
                    o.stock_code_no == SelectedContractCode.CodeNo);
                    if (model == null)
                    {
                        model = AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                        o.pass_no == passMode.pass_no &&
                        o.exch_no == SelectedContractCode.ExchangeNo &&
                        o.stock_code_no == SelectedContractCode.CodeNo);
                        if (model == null)
                        {
                            model = AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                            o.co_no == oper.CommonDTO.opor_co_no &&
                            o.pass_no == passMode.pass_no &&
                            o.exch_no == SelectedContractCode.ExchangeNo &&
                            o.stock_code_no == 0);
                            if (model == null)
                            {
                                model = AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                                o.pass_no == passMode.pass_no &&
                                o.exch_no == SelectedContractCode.ExchangeNo &&
                                o.stock_code_no == 0);
                                if (model == null)
                                {
                                    model = AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                                    o.co_no == oper.CommonDTO.opor_co_no &&
                                    o.exch_no == SelectedContractCode.ExchangeNo &&
                                    o.stock_code_no == 0);
                                    if (model == null )
                                    {
                                        model = AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                                        o.exch_no == SelectedContractCode.ExchangeNo &&
                                        o.stock_code_no == SelectedContractCode.CodeNo);
                                        if (model == null)
                                        {
                                            model = AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                                            o.exch_no == SelectedContractCode.ExchangeNo &&
                                            o.stock_code_no == 0);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Financing and securities-lending ratios come from the first matching row.
                    if (model != null)
                    {
                        item.FinaMarginLevel = model.fina_marg_ratio;
                        item.LoanMarginLevel = model.secu_loan_marg_ratio;
                    }
                }
            }
        }

        /// <summary>
        /// 订单类型改变
        /// </summary>
        /// <param name="isNomalTrade"></param>
        private void OnOrderTypeChanged(bool isNomalTrade)
        {
            // The strategy flag is stored first because the quantity type list set up next depends
            // on the order mode; the current allocation code is then reapplied.
            _isStrategy = !isNomalTrade;
            SetQtyTypeInfo();
            SetAllotType(AllotTypeInfo.Qty_type);
            if (isNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = ConfigCenter.Instance.IsShowSplitOrder;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = ConfigCenter.Instance.IsShowSplitLevelsOrder;
                // Price type stays hidden for stock types 21 to 49 other than 27, matching the
                // range used in OnSysParamChanged.
                if (SelectedContractCode != null && SelectedContractCode.StockType >= 21
                    && SelectedContractCode.StockType <= 49
                    && SelectedContractCode.StockType != 27)
                {
                    IsPriceTypeVisiable = false;
                }
                else
                {
                    IsPriceTypeVisiable = ConfigCenter.Instance.IsPriceTypeVisiable;
                }
                OrderPriceMode = 0;
            }
            else
            {
                // In algorithmic mode split orders are hidden and the price type returns to the
                // first entry.
                SplitOrderParamModel.IsShowSplitParam = false;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = false;
                IsPriceTypeVisiable = false;
                PriceTypeInfo = PriceTypeInfos.FirstOrDefault();
            }
            DoCalcQty();
        }

        /// <summary>
        /// 交易价格切换
        /// </summary>
        /// <param name="IsChanged"></param>
        private void OnStrategyPriceTypeChanged(bool IsChanged)
        {
            // The flag is ignored; any change of the strategy price type recalculates.
            DoCalcQty();
        }

        private void SetGridNameGridView(Key hotKeyID, RadGridView gridview)
        {
            // F2 selects the F2 grid layout; every other key uses the F1 layout. The grid view is
            // kept for the aggregate refresh at the end of DoCalcQty.
            this.hotKeyID = hotKeyID;
            if (hotKeyID == Key.F2)
            {
                SetGridName("CentralizedOrderInputViewAccF2");
                configtypeForTitle = ConfigType.CentralizedOrderConfig;
            }
            else
            {
                SetGridName("CentralizedOrderInputViewAccF1");
                configtypeForTitle = ConfigType.CentralizedOrderConfig;
            }
            this.gridView = gridview;
        }

        #region  下单相关即Tradebase里面的快截键点击设定数量后相应的数量设置
        private void DoPreOrderOK(object obj)
        {
            // The calculated price is kept and replaced by the entry field's Price for the
            // pre-order, then put back after the pre-order has been handed over.
            GetCalcParam();

            double price = _calcParam.Price;
            _calcParam.Price = (double)Price;
            if (!ConfigDataCenter.IsPreOrder)
            {
                Alert("当前没有下达条件单的权限，请联系管理员开启！");
                return;
            }
            // A price below 1e-06 counts as missing when the price type needs one; a volume of 0
            // is only allowed for target orders.
            if (Price < 1e-06 && NeedPrice())
            {
                Alert("请输入" + _calcParam.PriceText + "！");
                return;
            }
            if (_calcParam.Volume == 0 && _calcParam.Dir != Direction.TARGET)
            {
                Alert("请输入数量参数！");
                return;
            }
            CheckUnSqrAcco();
            // ValidateControl returns true on failure; focus then goes back to the text box passed
            // as the command parameter.
            if (ValidateControl())
            {
                if (obj != null)
                {
                    (obj as RadWatermarkTextBox).Focus();
                }
                return;
            }
            // Accounts with a non-zero or unset order quantity go to the pre-order; rows with
            // exactly 0 are left out.
            PreOrderViewModel.DoPreOrderOK(obj, _calcParam, AccountViewModel.Accounts.Where(p => p.OrderQty != 0 || p.OrderQty == null).ToList());

            DoAfterOrder();

            _calcParam.Price = price;
        }
        /// <summary>
        /// 高级设置参数变化
        /// </summary>
        private void OnAdvancedSettingsChange(ConfigType configType)
        {
            List<AccountItem> accountMod = AccountViewModel.Accounts.Where(o => o.IsSelect && o.CalcOrderQty.GetValueOrDefault() > 0).ToList();
            // Only applies when DelegationQty is enabled; a configured limit of 0 keeps each
            // account's own value, so max 5000 with min 0 sets every ticked account's maximum to
            // 5000 and leaves its minimum unchanged.
            if (ConfigCenter.Instance.GetConfigBool(configType, "DelegationQty", false))
            {
                DelegationQtyEnum delegationQtySelect = ConfigCenter.Instance.GetConfigEnum<DelegationQtyEnum>(configType, "DelegationQtySelect");
                if (delegationQtySelect == DelegationQtyEnum.UniformShares)
                {
                    int SubOrderQryMax = ConfigCenter.Instance.GetConfigInt(configType, "SubOrderQryMax", 0);
                    int SubOrderQryMin = ConfigCenter.Instance.GetConfigInt(configType, "SubOrderQryMin", 0);
                    foreach (AccountItem ac in AccountViewModel.Accounts.Where(o => o.IsSelect))
                    {
                        ac.SubOrderQryMax = SubOrderQryMax == 0 ? ac.SubOrderQryMax : SubOrderQryMax;
                        ac.SubOrderQryMin = SubOrderQryMin == 0 ? ac.SubOrderQryMin : SubOrderQryMin;
                    }
                }
                else if (delegationQtySelect == DelegationQtyEnum.UniformAmount)
                {
                    decimal SubOrderAmountMax = ConfigCenter.Instance.GetConfigDecimal(configType, "SubOrderAmountMax", decimal.Zero);
                    decimal SubOrderAmountMin = ConfigCenter.Instance.GetConfigDecimal(configType, "SubOrderAmountMin", decimal.Zero);
                    foreach (AccountItem ac in AccountViewModel.Accounts.Where(o => o.IsSelect))
                    {
                        ac.SubOrderAmountMax = SubOrderAmountMax == decimal.Zero ? ac.SubOrderAmountMax : SubOrderAmountMax;
                        ac.SubOrderAmountMin = SubOrderAmountMin == decimal.Zero ? ac.SubOrderAmountMin : SubOrderAmountMin;
                    }
                }
            }
        }

        protected override List<OrderQtyTypeInfo> AccountsInitAllotTypes()
        {
            // For the listed quantity types an extra allocation option with code 10 is offered;
            // DoCalcQty routes code 10 to DoCalcQtyInSqr.
            List<OrderQtyTypeInfo> result = base.AccountsInitAllotTypes();
            if (QtyTypeInfo != null)
            {
                switch (QtyTypeInfo.Qty_type)
                {
                    case 1:
                    case 2:
                    case 10:
                    case 11:
                    case 16:
                    case 19:
                    case 21:
                    case 22:
                    case 27:
                        {
                            result.Add(new OrderQtyTypeInfo("指定顺序", 10));
                        }
                        break;
                }
            }
            return result;
        }

        private void OnAccountSetChanged(SysParamAccountSetArg e)
        {
            // Only changes to this particular account setting trigger a recalculation.
            if (e.OrderType == "账户分配-指定顺序")
            {
                DoCalcQty();
            }

        }

        private void DirInfosInit()
        {
            // Target mode shows both selectors and offers buy codes 1 to 4 without code 5,
            // restoring from the target config slots; otherwise visibility follows the selected
            // side and code 5 is added. Sell codes 6 and 8 are offered in both modes.
            List<OrderQtyTypeInfo> orderQtyTypeInfosBuy = new List<OrderQtyTypeInfo>();
            if (IsAimRatio)
            {
                BuyDirVisi = System.Windows.Visibility.Visible;
                SellDirVisi = System.Windows.Visibility.Visible;
                orderQtyTypeInfosBuy.Add(new OrderQtyTypeInfo("担保品买入", 1));
                orderQtyTypeInfosBuy.Add(new OrderQtyTypeInfo("融资买入", 2));
                orderQtyTypeInfosBuy.Add(new OrderQtyTypeInfo("两融优先", 3));
                orderQtyTypeInfosBuy.Add(new OrderQtyTypeInfo("担保优先", 4));
                BuyDirList = new ObservableCollection<OrderQtyTypeInfo>(orderQtyTypeInfosBuy);
                // A saved code missing from the list falls back to the first entry; because the
                // setters persist the value, a saved 7 becomes 1 in the config.
                BuyDir = BuyDirList.FirstOrDefault(o => o.Qty_type == _localConfig.CTargetBuyDir);
                if (BuyDir == null)
                {
                    BuyDir = BuyDirList.FirstOrDefault();
                }

                List<OrderQtyTypeInfo> orderQtyTypeInfosSell = new List<OrderQtyTypeInfo>();
                orderQtyTypeInfosSell.Add(new OrderQtyTypeInfo("担保品卖出", 6));
                orderQtyTypeInfosSell.Add(new OrderQtyTypeInfo("卖券还款", 8));
                SellDirList = new ObservableCollection<OrderQtyTypeInfo>(orderQtyTypeInfosSell);
                SellDir = SellDirList.FirstOrDefault(o => o.Qty_type == _localConfig.CTargetSellDir);
                if (SellDir == null)
                {
                    SellDir = SellDirList.FirstOrDefault();
                }

                // Lock flags are restored from the config slots of the same mode as the lists.
                IsLockBuyDir = (_localConfig.CLockTargetBuyDir == 1);
                IsLockSellDir = (_localConfig.CLockTargetSellDir == 1);
            }
            else
            {
                BuyDirVisi = IsSelectBuy ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                SellDirVisi = IsSelectSell ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                orderQtyTypeInfosBuy.Add(new OrderQtyTypeInfo("担保品买入", 1));
                orderQtyTypeInfosBuy.Add(new OrderQtyTypeInfo("融资买入", 2));
                orderQtyTypeInfosBuy.Add(new OrderQtyTypeInfo("两融优先", 3));
                orderQtyTypeInfosBuy.Add(new OrderQtyTypeInfo("担保优先", 4));
                orderQtyTypeInfosBuy.Add(new OrderQtyTypeInfo("买券还券", 5));
                BuyDirList = new ObservableCollection<OrderQtyTypeInfo>(orderQtyTypeInfosBuy);
                BuyDir = BuyDirList.FirstOrDefault(o => o.Qty_type == _localConfig.CBuyDir);
                if (BuyDir == null)
                {
                    BuyDir = BuyDirList.FirstOrDefault();
                }

                List<OrderQtyTypeInfo> orderQtyTypeInfosSell = new List<OrderQtyTypeInfo>();
                orderQtyTypeInfosSell.Add(new OrderQtyTypeInfo("担保品卖出", 6));
                orderQtyTypeInfosSell.Add(new OrderQtyTypeInfo("卖券还款", 8));
                SellDirList = new ObservableCollection<OrderQtyTypeInfo>(orderQtyTypeInfosSell);
                SellDir = SellDirList.FirstOrDefault(o => o.Qty_type == _localConfig.CSellDir);
                if (SellDir == null)
                {
                    SellDir = SellDirList.FirstOrDefault();
                }

                IsLockBuyDir = (_localConfig.CLockBuyDir == 1);
                IsLockSellDir = (_localConfig.CLockSellDir == 1);
            }
        }

        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            // On a real code change every account refreshes stock debt, position under the current
            // quantity type and margin level, using code 0 when the security is cleared.
            if (isChanged)
            {
                AccountViewModel.SetCodeInfo(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);
                foreach (var item in AccountViewModel.Accounts)
                {
                    item.SetStockDebt(code == null ? 0 : code.CodeNo);
                    item.SetPosition(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);

                    GetMarginLevel(item);
                }

                StrategyParamModel.SetStrategyDefaultTime(code);
                // Bonds hide the price type; other codes restore the global setting, but only in
                // normal trading.
                if (code != null && code.IsBond)
                {
                    IsPriceTypeVisiable = false;
                }
                else if (StrategyParamModel.IsNomalTrade)
                {
                    IsPriceTypeVisiable = ConfigCenter.Instance.IsPriceTypeVisiable;
                }
            }
            // Registration price limits are cleared on every call, changed or not, so limits from
            // the previous security cannot leak into the next calculation.
            Model.RegistCallLimitMaxPrice = 0;
            Model.RegistCallLimitMinPrice = 0;
            Model.IfRegistMaxPriceLimit = false;
            Model.IfRegistMinPriceLimit = false;
            Model.RegistLimitMaxPrice = 0;
            Model.RegistLimitMinPrice = 0;

            // For this execution broker the strategy limit price is cleared, and in passive price
            // mode the float ratio is reset to 0.
            if (this.StrategyParamModel?.StrategyExecBroker?.strategy_exec_broker == "ldpassive01")
            {
                this.StrategyParamModel.LimitPrice = null;
                if (LDPassivePriceMode) { FloatRatio = 0; }
            }
            base.OnStockCodeChanged(isChanged, code);
            // Split models take the new code only after the base handler has run.
            if (SplitOrderParamModel != null && code != null && isChanged)
            {
                SplitOrderParamModel.SetSplitLimitMaxQty(_calcParam);
            }
            if (SplitLevelsOrderParamModel != null && code != null && isChanged)
            {
                SplitLevelsOrderParamModel.SetStockCode(code);
            }

        }

        protected override void OnDirChanged(int dir)
        {
            // The split model gets the direction before the base handler; DirInfosInit then
            // rebuilds the direction lists from the updated buy, sell and target flags.
            if (SplitOrderParamModel != null)
            {
                SplitOrderParamModel.SetDir(dir);
            }
            base.OnDirChanged(dir);

            DirInfosInit();

            if (AccountViewModel != null)
            {
                AccountViewModel.Dir = dir;
            }
            if (SplitOrderParamModel != null)
            {
                // Button style and the published order direction are refreshed after the base
                // handler.
                SplitOrderParamModel.SetButtonStyle(ButtonStyle);
            }
            SetShowOrderInfos();
        }

        public override void OnPriceTypeChanged(bool isChanged, OrderPriceTypeInfo value)
        {
            // The price mode depends on PriceTypeInfo, so it is recomputed after the base handler.
            base.OnPriceTypeChanged(isChanged, value);
            PriceModeChange();
        }

        public override void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice)
        {
            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
            // A quotation is forwarded to the calculation parameter, the split model, the account
            // strike quantities and the strategy price decimals; a null quotation only reaches the
            // base handler.
            if (marketData != null)
            {
                if (_calcParam != null)
                {
                    _calcParam.RealTimeData = marketData;
                }
                SplitOrderParamModel.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
                AccountViewModel.SetStrikeQty(marketData.Volumes);
                StrategyParamModel.QuotSetPriceDecimal(marketData);
            }
        }

        public override void GetCalcParam()
        {
            // Object references are only filled in when empty, so references already on _calcParam
            // are kept, while the scalar fields below are rewritten on every call.
            base.GetCalcParam();
            _calcParam.ClientType = this._clientType;
            if (_calcParam.RiskModel == null) _calcParam.RiskModel = this.RiskModel;
            if (_calcParam.Model == null) _calcParam.Model = this.Model;
            if (_calcParam.StrategyParamModel == null) _calcParam.StrategyParamModel = this.StrategyParamModel;
            if (_calcParam.SplitOrderParamModel == null) _calcParam.SplitOrderParamModel = this.SplitOrderParamModel;
            if (_calcParam.SplitLevelsOrderParamModel == null) _calcParam.SplitLevelsOrderParamModel = this.SplitLevelsOrderParamModel;
            if (_calcParam.LocalConfig == null) _calcParam.LocalConfig = this._localConfig;
            _calcParam.EqualDistribution = _localConfig.EqualDistribution;
            // In algorithmic mode with strategy price type code 1 the price is the last price, or
            // the previous close when the last price is at most 0.001; for example last 0 and
            // previous close 10.5 give 10.5.
            if (_calcParam.StrategyParamModel != null && !_calcParam.StrategyParamModel.IsNomalTrade && _calcParam.StrategyParamModel.PriceType != null
                && _calcParam.StrategyParamModel.PriceType.Qty_type == 1 && this.RealTimeData != null)
            {
                _calcParam.Price = RealTimeData.LastPrice > 0.001 ? RealTimeData.LastPrice : RealTimeData.PrevClose;
            }
            _calcParam.IsCommand = false;
            _calcParam.IsHK = false;
            _calcParam.IsArithmeticTrade = StrategyParamModel != null && StrategyParamModel.IsArithmeticTrade;
            _calcParam.IsSplitOrder = SplitOrderParamModel != null && SplitOrderParamModel.IsDoSplitOrder;
            _calcParam.IsSplitLevelsOrder = SplitLevelsOrderParamModel != null && SplitLevelsOrderParamModel.IsDoSplitLevelsOrder;
            _calcParam.NeedPrice = NeedPrice();

            // Slice quantity is 0 without a strategy model; only ticked accounts go into the
            // per-account parameters.
            _calcParam.SliceQuantity = StrategyParamModel == null ? 0 : StrategyParamModel.GetSliceQuantity();
            var models = AccountViewModel == null ? new List<AccountItem>() : AccountViewModel.Accounts.Where(p => p.IsSelect);
            if (models != null)
            {
                GetAccountCalcParam(models.ToList());
            }

            if (AccountViewModel != null)
            {
                // Warnings about the maximum-use minimum amount are hidden and cleared here; the
                // calculation sets them again when needed.
                AccountViewModel.MaxUseMinAmtVisible = System.Windows.Visibility.Collapsed;
                AccountViewModel.MaxUseMinAmtClashStr = "";
            }
            _calcParam.MaxUseMinAmtClashStr = "";
            _calcParam.MaxUseMinAmtVisible = System.Windows.Visibility.Collapsed;
            _calcParam.MaxUseMinAmtWarn = _localConfig.MaxUseMinAmtWarn;
            _calcParam.OrderOperWay = "121";
            _calcParam.StrategyOperWay = "1121";

            _calcParam.PreOrderOperWay = "2121";
            _calcParam.PreStrategyOperWay = "3121";

            _calcParam.PriceText = PriceText;
            _calcParam.GroupID = GroupID;

            // Totals are computed last because they read the fields set above.
            GetAggregateData();
        }

        public void GetAggregateData()
        {
            // Creates an empty parameter when none exists, so callers can read totals even before
            // GetCalcParam has filled it.
            if (_calcParam == null)
            {
                _calcParam = new CalcParam();
            }

            if (AccountViewModel == null)
            {
                return;
            }

            // Lot size defaults to 100 when no security is selected or its MinUnit is 0.
            int min = SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit;
            min = min == 0 ? 100 : min;

            _calcParam.TotalAccountCount = AccountViewModel.GetTotalAccountCount();
            _calcParam.TotalWeightRatio = AccountViewModel.TotalWeightRatio;

            _calcParam.TotalNAV = AccountViewModel.TotalNAV;
            _calcParam.TotalProductNAV = AccountViewModel.TotalProductNAV;

            // Available amount depends on the buy direction code: 2 uses total free margin, 4 adds
            // Available of ticked type-1 asset accounts to FreeMargin of ticked type-5 ones, 3
            // adds free margin to available amount, anything else uses available amount.
            if (BuyDir != null && BuyDir.Qty_type == 2)
            {
                _calcParam.TotalAvailableAmt = AvailableAmtTotal = AccountViewModel.TotalFreeMargin;
            }
            else if (BuyDir != null && BuyDir.Qty_type == 4)
            {
                _calcParam.TotalAvailableAmt = AvailableAmtTotal =
                    AccountViewModel.Accounts.Where(p => p.IsSelect && p.AssetAccoType == 1).Sum(
                        p => p.AccountInfo.Available) +
                    AccountViewModel.Accounts.Where(p => p.IsSelect && p.AssetAccoType == 5).Sum(
                        p => p.FreeMargin);
            }
            else if (BuyDir != null && BuyDir.Qty_type == 3)
            {
                _calcParam.TotalAvailableAmt = AvailableAmtTotal =
                    AccountViewModel.TotalFreeMargin + AccountViewModel.TotalAvailableAmt;
            }
            else
            {
                _calcParam.TotalAvailableAmt = AvailableAmtTotal =
                    AccountViewModel.TotalAvailableAmt;
            }

            _calcParam.TotalBeginPosiQty = AccountViewModel.TotalBeginPosiQty;
            _calcParam.TotalPosiQty = AccountViewModel.TotalPosiQty;
            _calcParam.TotalBeginAmt = AccountViewModel.TotalBeginAmt;
            #region  可买数量、可卖数量
            // Buy or target mode derives a quantity from the amount; sell mode uses the total
            // sellable quantity; in any other state the previous value is kept.
            if (IsSelectBuy || IsAimRatio)
            {
                if (NeedPrice())
                {
                    // A zero or negative price gives 0; otherwise amount divided by AllAMT is
                    // rounded down to whole lots, so 1,000,000 at 12.34 gives 81,037, then 81,000
                    // with 100-share lots.
                    if (Price <= 0 && Price != null)
                    {
                        _calcParam.TotalAvailableQty = 0;
                        return;
                    }

                    _calcParam.TotalAvailableQty = (long)(_calcParam.TotalAvailableAmt / _calcParam.AllAMT) / min * min;
                    return;
                }
                else
                {
                    // Without a needed price the upper limit price bounds the quantity; an upper
                    // limit of 0 gives 0, and with no quotation the previous value stays.
                    if (RealTimeData != null)
                    {
                        _calcParam.TotalAvailableQty = RealTimeData.UpperLimitPrice > 0 ? (long)(_calcParam.TotalAvailableAmt / RealTimeData.UpperLimitPrice) / min * min : 0;
                        return;
                    }

                }
            }
            else if (IsSelectSell)
            {
                _calcParam.TotalAvailableQty = AccountViewModel.TotalAvailableSellQty;
            }
            #endregion
        }

        private void UpdateTotalAvailable()
        {
            // Copies the last computed total to the bound property; GetCalcParam must have run
            // first.
            AvailableQtyTotal = _calcParam.TotalAvailableQty;
        }

        public void SetQuickQtyType(int qtyType)
        {
            // Codes not in the current list are ignored and the quantity type stays as it is.
            if (QtyTypeInfos != null)
            {
                OrderQtyTypeInfo item = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == qtyType);
                if (item != null)
                {
                    QtyTypeInfo = item;
                }
            }
        }

        public override void DoSetParam()
        {
            CentralizedOrderParamDlgViewModel vm = new CentralizedOrderParamDlgViewModel();
            var result = ShowDialog<CentralizedOrderParamDlgView>(vm);
            // The view is reloaded only when the dialog returns true.
            if (result == true)
            {
                ReLoadViewByConfigChange();
            }
        }

        private void ReLoadViewByConfigChange()
        {
            // The configuration is reloaded, then shortcut keys, quick quantities and price mode
            // are rebuilt; the published event lets other views of this client type refresh too.
            LoadHighNavConfig(_configType);
            TargetTypeInit();
            ShortCutKeyInit();
            ChangeKJQ();
            PriceModeChange();
            EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs { ClientType = _clientType });
            NotifyControlFocusHandler("ParamUpdate");
        }

        public override bool ValidateControl()
        {
            // Returns true when the form is invalid, so callers stop on true; a missing account
            // group or account list is logged and blocks the order.
            if (AccountViewModel.AccountGroupInfo == null)
            {
                LogHelper.Logger.Debug("账户组信息为空！");
                return true;
            }
            if (AccountViewModel.Accounts == null)
            {
                LogHelper.Logger.Debug("账户显示为空！");
                return true;
            }
            return base.ValidateControl();
        }

        public override void DoCalcQty()
        {
            // _notCalc skips exactly one call and clears itself; _copyNotCalc skips every call
            // while set and is cleared by the copy handlers.
            if (_notCalc)
            {
                _notCalc = false;
                return;
            }
            if (_copyNotCalc) { return; }
            // The work is queued on the work dispatcher under this plugin's id, so callers return
            // before the quantities change.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, new System.Action(() =>
            {
                if (AccountViewModel == null || AccountViewModel.Accounts == null)
                {
                    return;
                }
                AccountViewModel.ReSetAllCheckBox();

                // Parameters are rebuilt and the totals and custom column refreshed before any
                // per-account calculation, which reads them.
                GetCalcParam();

                UpdateTotalAvailable();
                InitCustomFieldDisplay();
                // Allocation code 10 uses the ordered calculation; all others reset the
                // registration limits and calculate each account with the buy and sell direction
                // codes, 0 when unset.
                if ((_calcParam.AllotTypeInfo?.Qty_type ?? 0) == 10)
                {
                    DoCalcQtyInSqr();
                }
                else
                {
                    Model.IfRegistMaxPriceLimit = false;
                    Model.IfRegistMinPriceLimit = false;
                    Model.RegistLimitMaxPrice = 0;
                    Model.RegistLimitMinPrice = 0;
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        Model.CentralizedTradeCalculateQty(item, _calcParam, (int)(BuyDir?.Qty_type ?? 0), (int)(SellDir?.Qty_type ?? 0));
                    }
                    // Only ticked accounts with a positive calculated quantity feed the strategy
                    // limits.
                    List<AccountItem> calcAccounts = AccountViewModel.Accounts.Where(o => o.IsSelect && o.CalcOrderQty.GetValueOrDefault() > 0).ToList();
                    if (calcAccounts.Any())
                    {
                        // Each account's sub-order quantity is rounded down to hundreds before
                        // summing: 250 and 1,130 give 200 + 1,100 = 1,300, which is also saved in
                        // the system config.
                        StrategyParamModel.SingleMaxQty = calcAccounts.Sum(o => (int)(o.SubOrderQty / 100d) * 100);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.SysParamConfig, "SingleMaxQty", StrategyParamModel.SingleMaxQty);
                        ConfigCenter.Instance.SaveConfig(ConfigType.SysParamConfig);
                        StrategyParamModel.SubOrderQryMin = calcAccounts.Min(o => o.SubOrderQryMin);
                        StrategyParamModel.SubOrderQryMax = calcAccounts.Max(o => o.SubOrderQryMax);
                        StrategyParamModel.SubOrderAmountMin = calcAccounts.Min(o => o.SubOrderAmountMin);
                        StrategyParamModel.SubOrderAmountMax = calcAccounts.Max(o => o.SubOrderAmountMax);
                    }
                }

                // Registration tips are shown once per request and the flag is cleared first.
                if (IsShowRegistTips)
                {
                    IsShowRegistTips = false;
                    IfCanOrder();
                }
                AccountViewModel.MaxUseMinAmtVisible = _calcParam.MaxUseMinAmtVisible;
                AccountViewModel.MaxUseMinAmtClashStr = _calcParam.MaxUseMinAmtClashStr;
                var sumOrderQty = AccountViewModel.SumOrderQty();
                //是否开启自动调整
                if (_localConfig.RemainAutoDel && _calcParam.Price != 0)
                {
                    // With automatic adjustment on and a non-zero price, the summed quantity is
                    // recomputed when CalcEnable reports a change.
                    if (Model.CalcEnable(sumOrderQty, AccountViewModel.Accounts.Where(p => p.IsSelect), _calcParam))
                    {
                        AccountViewModel.SumOrderQty();
                    }
                }
                // Displayed quantities and per-account parameters are refreshed last, then the
                // grid aggregates.
                AccountViewModel.SetViewQty();
                Model.MultiTradeCalculateParam(AccountViewModel.Accounts, _calcParam);
                ViewModelBase.UpdateAggregates(gridView, this.PluginID, AccountViewModel);
            }));
        }

        private void DoCalcQtyInSqr()
        {
            if (_calcParam == null)
            {
                return;
            }
            if (AccountViewModel == null)
            {
                return;
            }
            try
            {
                // Names of accounts without an assigned order are returned and reported as one
                // error message on the account model's dispatcher; the calculation still
                // continues.
                var tiplist = _calcParam.SetSqrAccountsInfo(AccountViewModel.Accounts, this.Dir);
                if (tiplist != null && tiplist.Length > 0)
                {
                    this.AccountViewModel.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        MessageLogCenter.Instance.AddErrorMessage(string.Join(",", tiplist) + "账户未完成分配顺序,请分配后再进行操作");

                    }), "DoCalcQtyInSqr");
                }

                if (AccountViewModel.Accounts == null || AccountViewModel.Accounts.Count <= 0)
                {
                    return;
                }

                // Every account is reset first: quantity 0, direction 3 mapped to 1, QtyParameter
                // zeroed with m_IsNeedChangeQtyParameter false, after which the flag is left true.
                foreach (var account in AccountViewModel.Accounts)
                {
                    account.CalcOrderQty = 0;
                    account.CalcRemarkInfo = string.Empty;
                    account.Direction = _calcParam.Dir == 3 ? 1 : _calcParam.Dir;
                    account.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;

                    account.OtherExchQty = 0;
                    account.m_IsNeedChangeQtyParameter = false;
                    account.QtyParameter = 0;
                    account.m_IsNeedChangeQtyParameter = true;

                    account.OrderPrice = _calcParam.Price;

                    double limitPrice = _calcParam.Price;
                    // In command mode without a price the limit is the last price for target,
                    // raised by the account ratio for buy and lowered for sell; last 10 with ratio
                    // 0.02 gives 10.2 for a buy.
                    if (_calcParam.IsCommand && _calcParam.Price <= 0)
                    {
                        limitPrice = _calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.TARGET ? _calcParam.LastPrice
                            : (_calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.BUY ? (1 + account.CommNoLimitPriceRatio) * _calcParam.LastPrice
                            : (1 - account.CommNoLimitPriceRatio) * _calcParam.LastPrice);
                        // Outside stock types 21 to 49, or for type 27, the buy limit is capped by
                        // the upper limit and the sell limit raised to the lower limit, so 10.2
                        // becomes 10.1 when the upper limit is 10.1.
                        if (_calcParam.Stockcode == null || _calcParam.Stockcode.StockType < 21
                            || _calcParam.Stockcode.StockType > 49
                            || _calcParam.Stockcode.StockType == 27)
                        {
                            if (_calcParam.Dir == Direction.BUY && _calcParam.RealTimeData != null && _calcParam.RealTimeData.UpperLimitPrice != 0)
                            {
                                limitPrice = Math.Min(limitPrice, _calcParam.RealTimeData.UpperLimitPrice);
                            }
                            else if (_calcParam.Dir == Direction.SELL && _calcParam.RealTimeData != null && _calcParam.RealTimeData.LowerLimitPrice != 0)
                            {
                                limitPrice = Math.Max(limitPrice, _calcParam.RealTimeData.LowerLimitPrice);
                            }
                        }
                    }
                    account.CommActualLimitPrice = limitPrice;

                    account.AllAMT = _calcParam.AllAMT;
                    account.OrderAmt = 0;
                    account.OtherExchOrderAmt = 0;

                    account.ExchangeNo = _calcParam.Stockcode == null ? 1 : _calcParam.Stockcode.ExchangeNo;
                    account.OrderOtyMinUnit = _calcParam.MinUnit;
                    account.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    account.CalcRemarkInfo = "";
                    // Ticked accounts start with a remark saying the calculated quantity is 0, so
                    // accounts the ordered pass does not reach keep that remark.
                    if (account.IsSelect)
                    {
                        account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "计算订单数量为0";
                    }
                }
                if (_calcParam.SqrAcco != null && _calcParam.SqrAcco.Count > 0)
                {
                    Model.IfRegistMaxPriceLimit = false;
                    Model.IfRegistMinPriceLimit = false;
                    Model.RegistLimitMaxPrice = 0;
                    Model.RegistLimitMinPrice = 0;
                    // Each group is calculated in array order; every account gets OtherExchMax,
                    // the signed sum of the others' current quantities, so with A, B and C, B sees
                    // A's new quantity and C sees A plus B.
                    foreach (var item in _calcParam.SqrAcco)
                    {
                        AccountItem[] values = item.Value;
                        if (values != null && values.Count() > 0)
                        {
                            foreach (AccountItem account_item in values)
                            {
                                var acco = values.Where(p => p.AssetAccoNo != account_item.AssetAccoNo
                                    || p.ExchGroupNo != account_item.ExchGroupNo);
                                long OtherExchMax = 0;
                                if (acco != null && acco.Count() != 0)
                                {
                                    // The sign follows the first other account: direction 1 adds,
                                    // any other direction subtracts.
                                    int dir = acco.FirstOrDefault().dir == 1 ? 1 : -1;
                                    OtherExchMax = acco.Sum(o => o.CalcOrderQty) * dir ?? 0;
                                }

                                Model.CentralizedTradeCalculateQty(account_item, _calcParam, (int)(BuyDir?.Qty_type ?? 0), (int)(SellDir?.Qty_type ?? 0), OtherExchMax, values);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        public override void OnPriceChanged(bool isChanged, double value)
        {
            base.OnPriceChanged(isChanged, value);
        }

        public override void DoRiskCalc()
        {
            // At least one ticked account with a positive calculated quantity is needed before a
            // risk trial.
            if (AccountViewModel.Accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0).Count() <= 0)
            {
                Alert("试算数量为0！");
                return;
            }

            GetCalcParam();
            int batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.WTPH);
            // One batch number is shared by the risk trial rows; the algorithmic flag chooses the
            // mode value passed to the risk model.
            var list = Model.GetMultiRiskInfos(AccountViewModel.Accounts.ToArray(), batchNo, _calcParam, (int)(BuyDir?.Qty_type ?? 0), (int)(SellDir?.Qty_type ?? 0));
            RiskModel.ShowCommandInfoRsps(list, batchNo, this.StrategyParamModel.IsArithmeticTrade ? 4 : 2, true
                , true, _localConfig.ExchangeRiskReOrder);
            bool? result = ShowDialog<MultiRiskCalcView>(this.RiskModel);
            if (result == true)
            {
                // With re-order on a risk hit enabled, rows with action "4" and flag 1 cap the
                // total at the smallest returned quantity, and the matched accounts are scaled
                // down to that cap.
                if (_localConfig.ExchangeRiskReOrder && RiskModel.ResultDataList != null)
                {
                    var riskList = RiskModel.ResultDataList.Where(o => o.risk_rule_action == "4" && o.trade_risk_flag == 1);
                    if (riskList != null && riskList.Count() > 0)
                    {
                        double riskQty = riskList.Select(o => o.risk_return_qty).Min();
                        List<AccountItem> accounts = new List<AccountItem>();
                        int direction = 0;
                        foreach (var item in AccountViewModel.Accounts)
                        {
                            direction = item.Direction;
                            if (riskList.FirstOrDefault(o => o.exch_group_no == item.ExchGroupNo && o.asset_acco_no == item.AssetAccoNo && o.pd_no == item.PdNo) != null)
                            {
                                accounts.Add(item);
                            }
                        }
                        // Each matched quantity is scaled by cap over total and rounded down to
                        // lots: cap 1,300 over 700 and 900 gives 500 and 700, leaving 100 to hand
                        // out.
                        double allOrderQty = accounts.Sum(o => o.OrderQty) ?? 0;
                        double ratio = riskQty / allOrderQty;
                        int MinUnit = _calcParam.MinUnit == 0 ? 100 : _calcParam.MinUnit;
                        foreach (var item in accounts)
                        {
                            item.OrderQty = (long)((item.OrderQty ?? 0) * ratio) / MinUnit * MinUnit;
                        }
                        allOrderQty = accounts.Sum(o => o.OrderQty) ?? 0;
                        long left_qty = (long)(riskQty - allOrderQty) / MinUnit * MinUnit;
                        // The leftover goes whole lots at a time to the account with the most
                        // room: for buys the most remaining reference funds, for sells the most
                        // sellable quantity. The loop stops when less than one lot is left or no
                        // account has room.
                        while (left_qty >= MinUnit)
                        {
                            if (direction == 1)
                            {
                                var item = AccountViewModel.Accounts.OrderByDescending(o => o.AccountInfo.ReferAvailable - o.OrderAmt).FirstOrDefault();
                                if (item == null)
                                    break;
                                long increace = (long)((item.AccountInfo.ReferAvailable - item.OrderAmt) / _calcParam.Price) / MinUnit * MinUnit;
                                if (increace > left_qty)
                                    increace = left_qty;
                                if (increace <= 0)
                                    break;
                                item.OrderQty = item.OrderQty + increace;
                                left_qty -= increace;
                            }
                            else
                            {
                                var item = AccountViewModel.Accounts.OrderByDescending(o => o.StockPositionInfo.OrderAvailableQty - o.OrderQty.Value).FirstOrDefault();
                                if (item == null)
                                    break;
                                long increace = (long)(item.StockPositionInfo.OrderAvailableQty - item.OrderQty.Value);
                                if (increace > left_qty)
                                    increace = left_qty;
                                if (increace <= 0)
                                    break;
                                item.OrderQty = item.OrderQty + increace;
                                left_qty -= increace;
                            }
                        }
                        //风控试单重新计算后重新风控
                        DoRiskCalc();
                        return;
                    }
                }
                // FromRisk is set only for this call so DoOK skips its own pre-order risk trial.
                FromRisk = true;
                DoOK();
                FromRisk = false;
            }
        }

        public override void DoOK()
        {
            // The order button is disabled for the duration; when a risk trial is required first,
            // DoRiskCalc runs instead, and it calls DoOK again with FromRisk set once confirmed.
            IsOrderEnable = false;
            LogHelper.Logger.Debug("多账户交易下单开始");
            if (!FromRisk && _localConfig.BeforOrderDoRisk)
            {
                DoRiskCalc();
                IsOrderEnable = true;
                return;
            }
            CheckUnSqrAcco();
            // A failed validation re-enables the button and stops the order.
            if (ValidateControl())
            {
                IsOrderEnable = true;
                return;
            }

            // Registration price checks only write messages; they do not stop the order.
            IfCanOrder();

            DoOrder();
            IsOrderEnable = true;
        }

        public void IfCanOrder()
        {
            string tipMsg = null;
            // Either bound being non-zero and crossed by a non-zero calculated price counts; for
            // example a price of 11.5 against a maximum of 11 reports the range.
            if (Model.RegistCallLimitMaxPrice != 0 && Model.CalcPrice != 0 && Model.CalcPrice > Model.RegistCallLimitMaxPrice ||
                (Model.RegistCallLimitMinPrice != 0 && Model.CalcPrice != 0 && Model.CalcPrice < Model.RegistCallLimitMinPrice))
            {
                // Messages are written only when the config flag for the current kind of trade,
                // normal or algorithmic, is on.
                if ((!StrategyParamModel.IsArithmeticTrade && _localConfig.RegistTradePriceMsg) ||
                    (StrategyParamModel.IsArithmeticTrade && _localConfig.RegistArithmeticPriceMsg))
                {
                    tipMsg = string.Format("输入价格{0:N2}超过注册制规则限制范围价格[{1:N2},{2:N2}]!", Model.CalcPrice, Model.RegistCallLimitMinPrice, Model.RegistCallLimitMaxPrice);
                    MessageLogCenter.Instance.AddErrorMessage(tipMsg);
                }
            }

            if (Model.IfRegistMaxPriceLimit)
            {

                if ((!StrategyParamModel.IsArithmeticTrade && _localConfig.RegistTradePriceMsg) ||
                    (StrategyParamModel.IsArithmeticTrade && _localConfig.RegistArithmeticPriceMsg))
                {
                    tipMsg = string.Format("输入价格{0:N2}高于注册制规则限制最高价格{1:N2}!", Model.CalcPrice, Model.RegistLimitMaxPrice);
                    MessageLogCenter.Instance.AddErrorMessage(tipMsg);
                }
            }
            if (Model.IfRegistMinPriceLimit)
            {
                if ((!StrategyParamModel.IsArithmeticTrade && _localConfig.RegistTradePriceMsg) ||
                    (StrategyParamModel.IsArithmeticTrade && _localConfig.RegistArithmeticPriceMsg))
                {
                    tipMsg = string.Format("输入价格{0:N2}低于注册制规则限制最低价格{1:N2}!", Model.CalcPrice, Model.RegistLimitMinPrice);
                    MessageLogCenter.Instance.AddErrorMessage(tipMsg);
                }
            }

        }

        public override void DoOrder()
        {
            // The copy information is attached before either path, so each order batch carries the
            // form settings.
            base.DoOrder();
            SendList = new List<OrderInfo>();
            long allSumOrderQty = 0;
            int batchNo = 0;
            _calcParam.AccoConcatInfo = GetAccoConcatInfo();
            if (this.StrategyParamModel.IsArithmeticTrade)
            {
                LogHelper.Logger.Debug("算法单下达");
                string errorMsg = string.Empty;
                // The alert shows only when the strategy fails with a message; a failure without a
                // message still reaches DoAfterOrder.
                if (!StrategyParamModel.DoStrategy(FromRisk, AccountViewModel.Accounts.ToArray(), _calcParam,
                        ref errorMsg, null, (int)(BuyDir?.Qty_type ?? 0), (int)(SellDir?.Qty_type ?? 0)) &&
                    !string.IsNullOrWhiteSpace(errorMsg))
                {
                    Dispatcher.Invoke(new System.Action(() =>
                    {
                        Alert(errorMsg);
                    }), "DoOrder");
                    return;
                }
            }
            else
            {
                LogHelper.Logger.Debug("普通交易下达");
                // Split order wins over split-level order, and plain order generation is used when
                // neither is active; each path draws a new batch number.
                if (SplitOrderParamModel.IsDoSplitOrder)
                {
                    List<OrderInfo> splitlist = SplitOrderParamModel.GenerationMulitSplitOrder(ref allSumOrderQty,
                        ref batchNo, CommomDC.Ins.GetBizBatchNo(BizNoType.WTPH), AccountViewModel.Accounts.ToList(),
                        _calcParam);

                    SendList.AddRange(splitlist);
                }
                else if (SplitLevelsOrderParamModel.IsDoSplitLevelsOrder)//复杂拆单
                {
                    List<OrderInfo> splitlist = SplitLevelsOrderParamModel.GenerationMulitSplitOrder(ref allSumOrderQty,
                        ref batchNo, CommomDC.Ins.GetBizBatchNo(BizNoType.WTPH), AccountViewModel.Accounts.ToList(),
                        _calcParam);

                    SendList.AddRange(splitlist);
                }
                else
                {
                    List<OrderInfo> list = Model.GenerationMutilOrder(ref allSumOrderQty, ref batchNo, CommomDC.Ins.GetBizBatchNo(BizNoType.WTPH), AccountViewModel.Accounts.ToList(),
                        _calcParam, (int)(BuyDir?.Qty_type ?? 0), (int)(SellDir?.Qty_type ?? 0));
                    SendList.AddRange(list);
                }
                // Orders go through the order confirmation of the risk model together with the
                // summed quantity.
                RiskModel.OrderConfirm(SendList, AccountViewModel.Accounts.ToArray(), _calcParam, allSumOrderQty, FromRisk, ConfigType.OrderConfirmConfig, false);
            }
            DoAfterOrder();
        }

        private string GetAccoConcatInfo()
        {
            string accoConcat = "";
            // Needs a selected security, quantity type and account group; in algorithmic mode the
            // strategy selections used here must also be set, except the trading style, which may
            // be null.
            if (this.StrategyParamModel.IsArithmeticTrade)
            {
                accoConcat = JSONHelper.MultiStrategyParamToJSONStringForCopyCommInfo(AccountViewModel.AccountGroupInfo.GroupID.ToString(),
                    SelectedContractCode.StockCode, "",
                    IsAimRatio ? (IsAimRatioBuy ? "目标买入" : (IsAimRatioSell ? "目标卖出" : "目标")) : (IsSelectBuy ? "买入" : "卖出"),
                    QtyTypeInfo.Name_type, (double)Volume, AllotTypeInfo == null ? "" : AllotTypeInfo.Name_type, (double)Price, StrategyParamModel.TimeTypeInfo.Name_type,
                    StrategyParamModel.MinuteText == null ? "0" : StrategyParamModel.MinuteText, StrategyParamModel.StartTimeSpan.ToString(),
                    StrategyParamModel.EndTimeSpan.ToString(), StrategyParamModel.AlgorithmPolicy, StrategyParamModel.PriceType.Name_type, StrategyParamModel.TradingStyleInfo?.Name_type,
                    StrategyParamModel.ParticipationRate, StrategyParamModel.RelativeLimitPriceInfo.Name_type, StrategyParamModel.ChangeTypestringInfo.Name_type,
                    (StrategyParamModel.ChangeTypestringInfo.Volume == null ? 0 : (double)StrategyParamModel.ChangeTypestringInfo.Volume),
                    false, StrategyParamModel.RaisingLimitInfo.Name_type, StrategyParamModel.TargetDisplayQty, "");
            }       //target_display_qty是可见部分
            else
            {
                accoConcat = JSONHelper.MultiOrderParamToJSONStringForCopyCommInfo(AccountViewModel.AccountGroupInfo.GroupID.ToString(),
                    SelectedContractCode.StockCode,
                    IsAimRatio ? (IsAimRatioBuy ? "目标买入" : (IsAimRatioSell ? "目标卖出" : "目标")) : (IsSelectBuy ? "买入" : "卖出"),
                    QtyTypeInfo.Name_type, (double)Volume, AllotTypeInfo == null ? "" : AllotTypeInfo.Name_type, (double)Price, PriceTypeInfo.Name_type, SplitOrderParamModel.IsDoSplitOrder);
            }
            return accoConcat;
        }

        /// <summary>
        /// 价格模式切换
        /// </summary>
        public void PriceModeChange()
        {
            // Order price mode becomes 1016 only for algorithmic trading with an execution broker
            // whose company number is 1016; every other case gives 0.
            if (StrategyParamModel != null && StrategyParamModel.IsArithmeticTrade && StrategyParamModel.StrategyExecBroker != null)
            {
                int b = this.StrategyParamModel.StrategyExecBroker.strategy_co_no;
                if (b == 1016)
                {
                    OrderPriceMode = 1016;
                }
                else
                {
                    OrderPriceMode = 0;
                }
            }
            else
            {
                OrderPriceMode = 0;
            }

            // Price type code 1 takes the price model from the config, defaulting to true; every
            // other price type forces true. PriceTypeInfo must not be null.
            if (PriceTypeInfo.Price_type == 1)
            {
                PriceMode = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true);
            }
            else
            {
                PriceMode = true;
            }

        }

        public void OnStrategyExecBrokerChanged(StrategyBrokerInfoModel Strategy)
        {
            PriceModeChange();
        }

        public string ToSelectedAccountsString()
        {
            // Ticked accounts become product-exchange group-asset account, each followed by "+",
            // so two accounts give "101-2-3+104-5-6+" with a trailing plus.
            string strAccounts = string.Empty;
            foreach (AccountItem account in AccountViewModel.Accounts)
            {
                if (account.IsSelect)
                {
                    strAccounts += account.AccountInfo.ProductNo + "-" + account.AccountInfo.ExchGroupNo + "-" + account.AccountInfo.AssetAccoNo + "+";
                }

            }
            return strAccounts;
        }
        #endregion

        /// <summary>
        /// 强制用户关闭页面时，执行保存以及必要动作
        /// </summary>
        /// <param name="obj"></param>
        private void ForceToSave(StopWorkEventArg obj)
        {
            // Saves configuration and detaches the model handlers on a forced stop; the pub/sub
            // subscriptions from Subscribe are removed only by UnInit.
            AccountViewModel.UnInit();
            SaveConfig(_configType);
            SaveViewConfig(_viewConfigType);
            StrategyParamModel.OnOrderTypeChanged -= new Action<bool>(OnOrderTypeChanged);
            StrategyParamModel.OnPriceTypeChanged -= new Action<bool>(OnStrategyPriceTypeChanged);
            StrategyParamModel.OnNeedCalcQty -= new Action(DoCalcQty);
            StrategyParamModel.OnLockParamChanged -= new Action<SetupTemplateModel, int>(OnStrategyParamLockChanged);
            AccountViewModel.OnAccountGroupsInfoChanged -= new Action<bool, LDAccountGroupInfoModel>(OnAccountGroupInfoChanged);
            AccountViewModel.OnAccountOrderQtyChanged -= new Action<AccountItem, long>(OnAccountOrderQtyChanged);
            AccountViewModel.OnAccountParamChanged -= new Action<AccountItem>(OnAccountParamChanged);
            AccountViewModel.OnAccountsSelectedChanged -= new Action<List<AccountItem>>(OnAccountsSelectedChanged);
            AccountViewModel.OnPosiOrCapitalChanged -= new Action(OnPosiOrCapitalChanged);

        }

        public override void F5Refresh()
        {
            // Capital and positions are queried again before the base refresh.
            Model.QueryCapital();
            Model.QueryPosition();
            base.F5Refresh();
        }

        public override void UnInit()
        {
            // Unsubscribing comes first so no event arrives while the account model is being torn
            // down; view settings are saved before the config.
            UnSubscribe();
            AccountViewModel.UnInit();
            //保存界面参数
            SaveViewConfig(_viewConfigType);
            //保存配置
            SaveConfig(_configType);
            StrategyParamModel.OnOrderTypeChanged -= new Action<bool>(OnOrderTypeChanged);
            StrategyParamModel.OnPriceTypeChanged -= new Action<bool>(OnStrategyPriceTypeChanged);
            StrategyParamModel.OnNeedCalcQty -= new Action(DoCalcQty);
            StrategyParamModel.OnLockParamChanged -= new Action<SetupTemplateModel, int>(OnStrategyParamLockChanged);
            AccountViewModel.OnAccountGroupsInfoChanged -= new Action<bool, LDAccountGroupInfoModel>(OnAccountGroupInfoChanged);
            AccountViewModel.OnAccountOrderQtyChanged -= new Action<AccountItem, long>(OnAccountOrderQtyChanged);
            AccountViewModel.OnAccountParamChanged -= new Action<AccountItem>(OnAccountParamChanged);
            AccountViewModel.OnAccountsSelectedChanged -= new Action<List<AccountItem>>(OnAccountsSelectedChanged);
            AccountViewModel.OnPosiOrCapitalChanged -= new Action(OnPosiOrCapitalChanged);

        }

        /// <summary>
        /// Labels for shortcut buttons 6 to 10, set by ChangeKJQ from the value and its type flag.
        /// </summary>
        private string _kJQty6_Content;
        public string KJQty6_Content
        {
            get { return _kJQty6_Content; }
            set { SetProperty(ref _kJQty6_Content, value); }
        }
        private string _kJQty7_Content;
        public string KJQty7_Content
        {
            get { return _kJQty7_Content; }
            set { SetProperty(ref _kJQty7_Content, value); }
        }
        private string _kJQty8_Content;
        public string KJQty8_Content
        {
            get { return _kJQty8_Content; }
            set { SetProperty(ref _kJQty8_Content, value); }
        }
        private string _kJQty9_Content;
        public string KJQty9_Content
        {
            get { return _kJQty9_Content; }
            set { SetProperty(ref _kJQty9_Content, value); }
        }
        private string _kJQty10_Content;
        public string KJQty10_Content
        {
            get { return _kJQty10_Content; }
            set { SetProperty(ref _kJQty10_Content, value); }
        }

        /// <summary>
        /// Values of shortcut buttons 6 to 10, extending the five base values; SetVolumByCheck
        /// indexes all ten as one array.
        /// </summary>
        public double KJQty6, KJQty7, KJQty8, KJQty9, KJQty10;

        private bool _isSelectKJQ6;
        public bool IsSelectKJQ6
        {
            get { return _isSelectKJQ6; }
            set { SetProperty(ref _isSelectKJQ6, value); }
        }

        private bool _isSelectKJQ7;
        public bool IsSelectKJQ7
        {
            get { return _isSelectKJQ7; }
            set { SetProperty(ref _isSelectKJQ7, value); }
        }

        private bool _isSelectKJQ8;
        public bool IsSelectKJQ8
        {
            get { return _isSelectKJQ8; }
            set { SetProperty(ref _isSelectKJQ8, value); }
        }

        private bool _isSelectKJQ9;
        public bool IsSelectKJQ9
        {
            get { return _isSelectKJQ9; }
            set { SetProperty(ref _isSelectKJQ9, value); }
        }

        private bool _isSelectKJQ10;
        public bool IsSelectKJQ10
        {
            get { return _isSelectKJQ10; }
            set { SetProperty(ref _isSelectKJQ10, value); }
        }

        protected override void ChangeKJQ()
        {
            // With per-direction shortcuts on, buy reads slots 1 to 5 and 21 to 25, sell 6 to 10
            // and 26 to 30, and target 11 to 15 and 31 to 35; with it off the buy slots are used.
            iskjq = _localConfig.IsKJQ;
            isdiffdir = _localConfig.IsDiffDir;
            if (isdiffdir)
            {
                base.ChangeKJQ();
                if (IsSelectBuy)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue1, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue2, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue3, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue4, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue5, _quickQtyDec);
                    KJQty6 = Math.Round(_localConfig.ShortCutValue21, _quickQtyDec);
                    KJQty7 = Math.Round(_localConfig.ShortCutValue22, _quickQtyDec);
                    KJQty8 = Math.Round(_localConfig.ShortCutValue23, _quickQtyDec);
                    KJQty9 = Math.Round(_localConfig.ShortCutValue24, _quickQtyDec);
                    KJQty10 = Math.Round(_localConfig.ShortCutValue25, _quickQtyDec);
                }
                else if (IsSelectSell)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue6, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue7, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue8, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue9, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue10, _quickQtyDec);
                    KJQty6 = Math.Round(_localConfig.ShortCutValue26, _quickQtyDec);
                    KJQty7 = Math.Round(_localConfig.ShortCutValue27, _quickQtyDec);
                    KJQty8 = Math.Round(_localConfig.ShortCutValue28, _quickQtyDec);
                    KJQty9 = Math.Round(_localConfig.ShortCutValue29, _quickQtyDec);
                    KJQty10 = Math.Round(_localConfig.ShortCutValue30, _quickQtyDec);
                }
                else if (IsAimRatio)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue11, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue12, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue13, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue14, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue15, _quickQtyDec);
                    KJQty6 = Math.Round(_localConfig.ShortCutValue31, _quickQtyDec);
                    KJQty7 = Math.Round(_localConfig.ShortCutValue32, _quickQtyDec);
                    KJQty8 = Math.Round(_localConfig.ShortCutValue33, _quickQtyDec);
                    KJQty9 = Math.Round(_localConfig.ShortCutValue34, _quickQtyDec);
                    KJQty10 = Math.Round(_localConfig.ShortCutValue35, _quickQtyDec);
                }

            }
            else
            {
                KJQty1 = Math.Round(_localConfig.ShortCutValue1, _quickQtyDec);
                KJQty2 = Math.Round(_localConfig.ShortCutValue2, _quickQtyDec);
                KJQty3 = Math.Round(_localConfig.ShortCutValue3, _quickQtyDec);
                KJQty4 = Math.Round(_localConfig.ShortCutValue4, _quickQtyDec);
                KJQty5 = Math.Round(_localConfig.ShortCutValue5, _quickQtyDec);
                KJQty6 = Math.Round(_localConfig.ShortCutValue21, _quickQtyDec);
                KJQty7 = Math.Round(_localConfig.ShortCutValue22, _quickQtyDec);
                KJQty8 = Math.Round(_localConfig.ShortCutValue23, _quickQtyDec);
                KJQty9 = Math.Round(_localConfig.ShortCutValue24, _quickQtyDec);
                KJQty10 = Math.Round(_localConfig.ShortCutValue25, _quickQtyDec);
            }

            // All highlights are cleared. Each label is the rounded value followed by "%" unless
            // its type flag is true, so 33.333 with one decimal shows "33.3%"; the type flags are
            // always read from slots 1 to 5 and 21 to 25.
            IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = IsSelectKJQ6 = IsSelectKJQ7 = IsSelectKJQ8 = IsSelectKJQ9 = IsSelectKJQ10 = false;
            KJQty1_Content = Math.Round(KJQty1, _quickQtyDec) + (_localConfig.ShortCutType1 ? "" : "%");
            KJQty2_Content = Math.Round(KJQty2, _quickQtyDec) + (_localConfig.ShortCutType2 ? "" : "%");
            KJQty3_Content = Math.Round(KJQty3, _quickQtyDec) + (_localConfig.ShortCutType3 ? "" : "%");
            KJQty4_Content = Math.Round(KJQty4, _quickQtyDec) + (_localConfig.ShortCutType4 ? "" : "%");
            KJQty5_Content = Math.Round(KJQty5, _quickQtyDec) + (_localConfig.ShortCutType5 ? "" : "%");
            KJQty6_Content = Math.Round(KJQty6, _quickQtyDec) + (_localConfig.ShortCutType21 ? "" : "%");
            KJQty7_Content = Math.Round(KJQty7, _quickQtyDec) + (_localConfig.ShortCutType22 ? "" : "%");
            KJQty8_Content = Math.Round(KJQty8, _quickQtyDec) + (_localConfig.ShortCutType23 ? "" : "%");
            KJQty9_Content = Math.Round(KJQty9, _quickQtyDec) + (_localConfig.ShortCutType24 ? "" : "%");
            KJQty10_Content = Math.Round(KJQty10, _quickQtyDec) + (_localConfig.ShortCutType25 ? "" : "%");
        }

        public override void UnSelectedShortCuts()
        {
            // isShortCutSetVolume is true only while SetVolumByCheck assigns Volume, so a call
            // made during that assignment keeps the chosen shortcut highlighted.
            if (!isShortCutSetVolume)
            {
                IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = IsSelectKJQ6 = IsSelectKJQ7 = IsSelectKJQ8 = IsSelectKJQ9 = IsSelectKJQ10 = false;
            }

        }

        /// <summary>
        /// 下单窗口点击快截键设置数量
        /// </summary>
        /// <param name="index"></param>
        public override void SetVolumByCheck(int index)
        {
            // Index 0 to 9 selects the shortcut; its value is a percentage, so 25 becomes a factor
            // of 0.25.
            if (ValidateControl())
            {
                return;
            }
            GetCalcParam();

            _oldIndex = index;
            double[] arry = new double[] { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5, KJQty6, KJQty7, KJQty8, KJQty9, KJQty10 };
            _currentDenominator = arry[index] / 100.0;
            isShortCutSetVolume = true;
            // For the listed and unknown quantity types the volume is the percentage itself:
            // shortcut 25 gives 25. Type 6 leaves the volume unchanged.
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
                case 15:
                case 16:
                case 17:
                case 22:
                case 23:
                case 27:
                    {
                        Volume = 100 * _currentDenominator;
                        break;
                    }
                case 1:
                    {
                        if (IsSelectBuy)
                        {
                            //货币转换买入的时候计算，因为价格是外币的价格,资金是人民币的
                            double rate = WELVAVEX.Client.DataCenter.DC.HKRateDC.Ins.GetRate(HKRateType.HKBourseAuction, Convert.ToInt32(System.DateTime.Now.ToString("yyyyMMdd")), null, _calcParam.Stockcode.ExchangeNo, 0, _calcParam.Stockcode.CurrencyType);

                            // Type 1 buy converts amount into shares: 1,000,000 × 0.5 ÷ (20 × 0.9)
                            // gives about 27,778; the last price is used when AllAMT is not
                            // positive.
                            if (_calcParam.AllAMT > 0)
                                Volume = AvailableAmtTotal * _currentDenominator / (_calcParam.AllAMT * rate);
                            else
                                Volume = AvailableAmtTotal * _currentDenominator / (_calcParam.LastPrice * rate);
                        }
                        else
                        {
                            Volume = AvailableQtyTotal * _currentDenominator;
                        }
                        break;
                    }
                case 2:
                    {

                        if (IsSelectBuy)
                        {
                            // Type 2 buy divides the available amount by 10,000 before applying
                            // the factor: 1,000,000 with 0.5 gives 50.
                            Volume = AvailableAmtTotal / 10000 * _currentDenominator;
                        }
                        else
                        {
                            //货币转换卖出的时候计算，因为价格是外币的价格,资金是人民币的
                            double rate = WELVAVEX.Client.DataCenter.DC.HKRateDC.Ins.GetRate(HKRateType.HKPriceRate, Convert.ToInt32(System.DateTime.Now.ToString("yyyyMMdd")), null, _calcParam.Stockcode.ExchangeNo, 0, _calcParam.Stockcode.CurrencyType);

                            // Type 2 sell turns sellable quantity into amount with the converted
                            // price, divided by 10,000 like the buy branch; the last price is used
                            // when AllAMT is not above 1e-06.
                            if (_calcParam.AllAMT > 1e-06)
                                Volume = AvailableQtyTotal * (_calcParam.AllAMT * rate) * _currentDenominator / 10000;
                            else
                                Volume = AvailableQtyTotal * (_calcParam.LastPrice * rate) * _currentDenominator / 10000;
                        }
                        break;
                    }
                case 6:
                    break;
                default:
                    {
                        Volume = 100 * _currentDenominator;
                        break;
                    }
            }
            isShortCutSetVolume = false;
        }

        protected override double GetPriceByGearSelected()
        {
            if (RealTimeData != null && SelectedContractCode != null)
            {
                // A price level is computed only in the non-price-mode with a price type, a
                // quotation and a selected security; otherwise the current Price is returned
                // unchanged.
                if (!PriceMode && PriceType != null)
                {
                    double floatRatio = FloatRatio == null ? 0 : (double)FloatRatio;

                    // A non-positive level price falls back to the last price; the last price is
                    // also pushed to every account's position info.
                    double gearPrice = RealTimeData.GetPrice(false, true, PriceType.ParamTag, PriceType.ParamTag);
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.StockPositionInfo.SetLastPrice(RealTimeData.LastPrice);
                    }
                    if (gearPrice <= 0)
                    {
                        gearPrice = RealTimeData.LastPrice;
                    }
                    // The float ratio in percent raises the price for buys and lowers it
                    // otherwise: level 10.00 with ratio 1 gives 10.10 for a buy, clamped to 10.05
                    // if that is the upper limit; bonds are not clamped.
                    double autoPrice = Math.Round(gearPrice * (1 + (IsSelectBuy ? 1 : -1) * floatRatio / 100), SelectedContractCode.Precision);
                    if (_calcParam.Stockcode.IsBond)
                    {
                        Price = autoPrice;//债券不与挂盘有关联
                    }
                    else
                    {
                        Price = Math.Min(Math.Max(autoPrice, RealTimeData.LowerLimitPrice), RealTimeData.UpperLimitPrice);
                    }
                }
            }
            return (double)Price;
        }

        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            // Any allocation change recalculates, including the ordered allocation with code 10.
            base.OnAllotTypeChanged(isChanged, value);
            DoCalcQty();
        }

        public override void OnSelectComboInfoChanged(bool isChanged, StockGroupUnitModel value)
        {
            // A null selection is published as a blank code, the same value CombPosiChanged uses
            // for the synthetic all entry.
            base.EventAggregator.GetEvent<PubSubEvent<SelectMultiStockComboInfoEventArgs>>().Publish(new SelectMultiStockComboInfoEventArgs()
            {
                IsCommand = false,
                ComboCode = value == null ? " " : value.ComboCode
            });
        }
        public override void VerifyChangeConfig()
        {
            // Only quantity type 27 needs the check; the product numbers of the ticked accounts
            // are checked later on the dispatcher.
            if ((QtyTypeInfo == null || QtyTypeInfo.Qty_type != 27) || AccountViewModel.Accounts == null)
            {
                return;
            }
            Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
            {
                var pdnos = AccountViewModel.Accounts.Where(o => o.IsSelect).Select(o => o.PdNo).ToList();
                ProductAssetChangeDC.Ins.VerifyChangeConfig(pdnos);
            }), "VerifyChangeConfig");
        }

        public void SetAllCheck(bool? isChecked)
        {
            // Ticking or unticking all rows is followed by the same recalculation and check as a
            // single selection change.
            AccountViewModel.SetAllCheck(isChecked);
            DoCalcQty();
            VerifyChangeConfig();
        }

        public void SetFilterAccount(Telerik.Windows.Data.DataItemCollection items)
        {
            // Rows come from the grid's filtered items; an entry that is not an AccountItem is
            // added as null.
            ObservableCollection<AccountItem> _oppsetAccounts = new ObservableCollection<AccountItem>();
            foreach (var value in items)
            {
                AccountItem item = value as AccountItem;
                _oppsetAccounts.Add(item);
            }
            AccountViewModel.SetOppsetAccount(_oppsetAccounts);
            DoCalcQty();
        }

        public void SetShowOrderInfos()
        {
            // Direction is published as 1 for buy, 2 for sell and 0 for target.
            this.EventAggregator.GetEvent<PubSubEvent<OrderDirChangedEventArgs>>().Publish(new OrderDirChangedEventArgs
            {
                OrderDir = IsSelectBuy ? 1 : (IsSelectSell ? 2 : 0),
                ClientType = _clientType
            });
        }

        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            base.OnQtyTypeChanged(isChanged, qtytype);

            // The account model is told the selected code, 0 when none, with the new quantity
            // type.
            AccountViewModel.SetCodeInfo(SelectedContractCode == null ? 0 : SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);

            //切换为产品调整资产后无法整体选择，需要修改账户的选中状态
            AccountViewModel.IsAssetChange = qtytype?.Qty_type == 27;
        }
        #endregion
        #endregion
    }
}
