using WELVAVEX.ClientPlugin;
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
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Manager;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace TradeBase
{
    /// <summary>
    /// Extends TradeBaseViewModel, and uses its inherited state throughout: _localConfig,
    /// _calcParam, _clientType, _configType, Price, Volume, QtyTypeInfo, the direction flags and
    /// the overridable hooks. Most members assume Init has run, because AccountViewModel and
    /// StrategyParamModel are dereferenced without null checks in many handlers.
    /// </summary>
    public class CentralizedCommandInputViewModel : TradeBaseViewModel
    {
        /// <summary>
        /// Token returned by the CombInfoData subscription in Subscribe; UnSubscribe passes it back
        /// to DataChangedHelper to stop CombPosiChanged from being called.
        /// </summary>
        private SubscriptionToken CombSubscriToken;
        /// <summary>
        /// Token for the RzrqPosiData subscription that routes debt updates to RzrqPosiDataChanged;
        /// released in UnSubscribe.
        /// </summary>
        private SubscriptionToken _debtToken;
        #region 属性
        /// <summary>
        /// Header text of the configurable extra account column, set by DealCustomDisplayItem
        /// together with the per-account CustomDisplayValue strings.
        /// </summary>
        private string _CustomDisplay;
        public string CustomDisplay
        {
            get
            {
                return _CustomDisplay;
            }
            set
            {
                SetProperty(ref _CustomDisplay, value);
            }
        }
        /// <summary>
        /// Currency symbol shown beside the custom column; DealCustomDisplayItem resets it to "￥"
        /// on each call and clears it for the quantity-based items.
        /// </summary>
        private string _CustomDisplayFlag;
        public string CustomDisplayFlag
        {
            get
            {
                return _CustomDisplayFlag;
            }
            set
            {
                SetProperty(ref _CustomDisplayFlag, value);
            }
        }
        /// <summary>
        /// Unit text for the custom column; like CustomDisplayFlag it is reset on every
        /// DealCustomDisplayItem call and emptied when the column shows share counts.
        /// </summary>
        private string _CustomDisplayUnit;
        public string CustomDisplayUnit
        {
            get
            {
                return _CustomDisplayUnit;
            }
            set
            {
                SetProperty(ref _CustomDisplayUnit, value);
            }
        }
        /// <summary>
        /// Algorithmic-strategy parameters, created in Init from _localConfig. Its
        /// OnOrderTypeChanged, OnPriceTypeChanged, OnNeedCalcQty and other events feed back into
        /// this view model's recalculation.
        /// </summary>
        private StrategyParamModel _StrategyParamModel;
        public StrategyParamModel StrategyParamModel
        {
            get
            {
                return _StrategyParamModel;
            }
            set
            {
                SetProperty(ref _StrategyParamModel, value);
            }
        }

        /// <summary>
        /// Order-splitting parameters. They are visible only in normal (non-strategy) trading,
        /// receive the direction and quotes, and are attached to _calcParam so the calculation
        /// engine can read them.
        /// </summary>
        private SplitOrderParamModel _SplitOrderParamModel;
        public SplitOrderParamModel SplitOrderParamModel
        {
            get
            {
                return _SplitOrderParamModel;
            }
            set
            {
                SetProperty(ref _SplitOrderParamModel, value);
            }
        }

        /// <summary>
        /// Level-based split parameters. Like SplitOrderParamModel they are shown only for normal
        /// trading and get the stock code when it changes.
        /// </summary>
        private SplitLevelsOrderParamViewModel _SplitLevelsOrderParamModel;
        public SplitLevelsOrderParamViewModel SplitLevelsOrderParamModel
        {
            get
            {
                return _SplitLevelsOrderParamModel;
            }
            set
            {
                SetProperty(ref _SplitLevelsOrderParamModel, value);
            }
        }

        /// <summary>
        /// Account grid model holding the trading group, its accounts and their totals. Built in
        /// Init; nearly every calculation, copy and order path iterates its Accounts.
        /// </summary>
        private MultiAccountViewModel _AccountViewModel;
        public MultiAccountViewModel AccountViewModel
        {
            get
            {
                return _AccountViewModel;
            }
            set
            {
                SetProperty(ref _AccountViewModel, value);
            }
        }

        /// <summary>
        /// Calculation engine shared by all quantity, risk and command-generation calls. Init
        /// replaces this instance with a fresh one before the strategy model is built.
        /// </summary>
        private TradeBaseModel Model = new TradeBaseModel();

        /// <summary>
        /// Risk model used for trial risk calculation and order confirmation. GetCalcParam also
        /// attaches it to _calcParam when that slot is empty.
        /// </summary>
        private RiskModel RiskModel = new RiskModel(default(ConfigType));

        /// <summary>
        /// Config type passed to the base Init for the title. Both branches of SetGridNameGridView
        /// set it to Centralized, so it does not vary with the hot key.
        /// </summary>
        private ConfigType configtypeForTitle = ConfigType.Centralized;

        /// <summary>
        /// When false, DoUpdateBySelectedPosition ignores position double-clicks, so an external
        /// owner can switch off linking to the position view.
        /// </summary>
        public bool SubPositionEvent = true;

        /// <summary>
        /// Conditional (pre-)order model. DoPreOrderOK hands it the current _calcParam and the
        /// accounts with a non-zero order quantity.
        /// </summary>
        private PreOrderViewModel preOrderViewModel = new PreOrderViewModel();
        public PreOrderViewModel PreOrderViewModel
        {
            get
            {
                return preOrderViewModel;
            }
            set
            {
                SetProperty(ref this.preOrderViewModel, value);
            }
        }

        /// <summary>
        /// Choices for the buy-side credit direction. DirInfosInit rebuilds the list on every
        /// direction change, with four entries in aim-ratio mode and five otherwise.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _buyDirList = new ObservableCollection<OrderQtyTypeInfo>();
        public ObservableCollection<OrderQtyTypeInfo> BuyDirList
        {
            get
            {
                return _buyDirList;
            }
            set
            {
                SetProperty(ref _buyDirList, value);
            }
        }

        /// <summary>
        /// Selected buy-side credit direction. GetAggregateData uses its Qty_type to decide which
        /// available amount is totalled, and the per-account quantity calculation also receives it.
        /// </summary>
        private OrderQtyTypeInfo _buyDir;
        public OrderQtyTypeInfo BuyDir
        {
            get
            {
                return _buyDir;
            }
            set
            {
                SetProperty(ref _buyDir, value);
                // Recalculates on every change, because the total available amount and so the
                // quantities depend on this choice. The SellDir setter does not recalculate.
                DoCalcQty();
                // Saves the choice to the buy key when buying. When neither buy nor sell is
                // selected (aim-ratio mode) it goes to the target key instead. In sell mode
                // nothing is saved, so each mode restores its own last choice in DirInfosInit.
                if (BuyDir != null)
                {
                    if (IsSelectBuy)
                    {
                        _localConfig.CBuyDir = BuyDir.Qty_type;
                    }
                    else if (!IsSelectSell)
                    {
                        _localConfig.CTargetBuyDir = BuyDir.Qty_type;
                    }
                }
            }
        }

        /// <summary>
        /// Choices for the sell-side credit direction; DirInfosInit always fills it with the same
        /// two entries (codes 6 and 8).
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _sellDirList = new ObservableCollection<OrderQtyTypeInfo>();
        public ObservableCollection<OrderQtyTypeInfo> SellDirList
        {
            get
            {
                return _sellDirList;
            }
            set
            {
                SetProperty(ref _sellDirList, value);
            }
        }

        /// <summary>
        /// Selected sell-side credit direction, passed with BuyDir to the per-account quantity,
        /// risk and command-generation calls, with 0 used when nothing is selected.
        /// </summary>
        private OrderQtyTypeInfo _sellDir;
        public OrderQtyTypeInfo SellDir
        {
            get
            {
                return _sellDir;
            }
            set
            {
                SetProperty(ref _sellDir, value);
                // Saves to the sell key when selling and to the target key when neither side is
                // selected; in buy mode the value is not saved.
                if (SellDir != null)
                {
                    if (IsSelectSell)
                    {
                        _localConfig.CSellDir = SellDir.Qty_type;
                    }
                    else if (!IsSelectBuy)
                    {
                        _localConfig.CTargetSellDir = SellDir.Qty_type;
                    }
                }
            }
        }

        /// <summary>
        /// Visibility of the buy-direction selector: always visible in aim-ratio mode, otherwise
        /// only while buy is selected.
        /// </summary>
        private Visibility _buyDirVisi;
        public Visibility BuyDirVisi
        {
            get
            {
                return _buyDirVisi;
            }
            set
            {
                SetProperty(ref _buyDirVisi, value);
            }
        }

        /// <summary>
        /// Visibility of the sell-direction selector: always visible in aim-ratio mode, otherwise
        /// only while sell is selected.
        /// </summary>
        private Visibility _sellDirVisi;
        public Visibility SellDirVisi
        {
            get
            {
                return _sellDirVisi;
            }
            set
            {
                SetProperty(ref _sellDirVisi, value);
            }
        }

        /// <summary>
        /// Lock flag for the buy direction, stored in _localConfig as 1 or 0 under the buy or
        /// target key depending on the active mode, in the same way as BuyDir.
        /// </summary>
        private bool _isLockBuyDir;
        public bool IsLockBuyDir
        {
            get
            {
                return _isLockBuyDir;
            }
            set
            {
                SetProperty(ref _isLockBuyDir, value);
                // Writes to the buy key when buying and to the target key when neither side is
                // selected; in sell mode the lock is not saved.
                if (IsSelectBuy)
                {
                    _localConfig.CLockBuyDir = IsLockBuyDir ? 1 : 0;
                }
                else if (!IsSelectSell)
                {
                    _localConfig.CLockTargetBuyDir = IsLockBuyDir ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// Lock flag for the sell direction, saved as 1/0 under the sell key or the target key in
        /// the same way as SellDir.
        /// </summary>
        private bool _isLockSellDir;
        public bool IsLockSellDir
        {
            get
            {
                return _isLockSellDir;
            }
            set
            {
                SetProperty(ref _isLockSellDir, value);
                if (IsSelectSell)
                {
                    _localConfig.CLockSellDir = IsLockSellDir ? 1 : 0;
                }
                else if (!IsSelectBuy)
                {
                    _localConfig.CLockTargetSellDir = IsLockSellDir ? 1 : 0;
                }
            }
        }


        #endregion

        #region 构造函数
        /// <summary>
        /// Sets the client and config types before Init, because Init and the base class use them
        /// to load configuration and to filter pub/sub events by client type.
        /// </summary>
        public CentralizedCommandInputViewModel()
        {
            _clientType = WELVAVEX.Client.Commom.Enums.ClientType.CentralizedTradeBlock;
            _configType = ConfigType.Centralized;
        }
        #endregion

        /// <summary>
        /// Sets up the view model, and the order of steps matters. Subscriptions and the grid come
        /// first, then the base Init and the configuration-dependent setup, then the account model.
        /// The strategy and split models follow, built from _localConfig, and the direction and
        /// price settings come last because they rely on those models. modelCount is only stored
        /// here.
        /// </summary>
        public void Init(Telerik.Windows.Controls.RadGridView gridview, Key hotKeyID, int modelCount)
        {
            this.modelCount = modelCount;
            Subscribe();
            // Must come before the account model is created, because it sets GridName and
            // base.gridView, which the AccountViewParam below passes on.
            SetGridNameGridView(hotKeyID, gridview);
            // InitDate is read as text: characters 0–3 are the year, 4–5 the month and 6–7 the
            // day. The command end date is that day at 15:00:00.
            var date = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            CommandEndDate = new DateTime(int.Parse(date.Substring(0, 4)), int.Parse(date.Substring(4, 2)), int.Parse(date.Substring(6, 2)), 15, 0, 0);
            // Later steps read _localConfig (the default group name, the direction and the
            // strategy setup), so the base initialisation has to run first.
            Init(_configType, false, false, configtypeForTitle);
            LoadHighNavConfig(_configType);
            ChangeKJQ();
            // Direction 1 is passed when buy is selected and 2 otherwise. Account types 1 and 5
            // and group types 1 and 3 are requested, with subscriptions to capital, exchange
            // group, account, position and product data. The default group name falls back to an
            // empty string when there is no local config.
            AccountViewModel = new MultiAccountViewModel(new AccountViewParam()
            {
                Config = _localConfig,
                ClientType = _clientType,
                Direction = IsSelectBuy ? 1 : 2,
                AccountTypeList = new List<int>() { 1, 5 },
                AccountGroupTypeList = new List<int>() { 1, 3 },
                GridName = GridName,
                GridView = base.gridView,
                SubCapital = true,
                SubExchGroup = true,
                SubAccount = true,
                SubPosi = true,
                SubPd = true,
                IsCommand = true,
                DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : "",
            });
            // GroupID tracks the selected group. OnAccountGroupInfoChanged keeps it in sync, and
            // GetCalcParam copies it into _calcParam.
            GroupID = AccountViewModel.AccountGroupInfo.GroupID;
            //算法交易
            Model = new TradeBaseModel();

            // The strategy model raises events back into this view model: a change of order type
            // or price type, a request to recalculate, a lock change that swaps _localConfig, a
            // change of broker, and a change of advanced settings.
            StrategyParamModel = new StrategyParamModel(_localConfig, false, HotKeys.CentralizedCommandInput, _clientType);
            StrategyParamModel.OnOrderTypeChanged += OnOrderTypeChanged;
            StrategyParamModel.OnPriceTypeChanged += OnStrategyPriceTypeChanged;
            StrategyParamModel.OnNeedCalcQty += DoCalcQty;
            StrategyParamModel.OnLockParamChanged += OnStrategyParamLockChanged;
            StrategyParamModel.OnStrategyExecBrokerChanged += OnStrategyExecBrokerChanged;
            StrategyParamModel.OnAdvancedSettingsChange += OnAdvancedSettingsChange;
            // Evaluated once the handlers are attached, so any change of order type it causes
            // reaches OnOrderTypeChanged.
            StrategyParamModel.CanDoArithmeticCommand();
            //拆单设置
            SplitOrderParamModel = new SplitOrderParamModel(_localConfig, ButtonStyle);
            SplitLevelsOrderParamModel = new SplitLevelsOrderParamViewModel();

            // Account-side events: a group switch, edits to order quantities or parameters,
            // selection changes, capital or position updates, and focus requests are all routed to
            // local handlers.
            AccountViewModel.OnAccountGroupsInfoChanged += OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged += OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged += OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged += OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged += OnPosiOrCapitalChanged;
            AccountViewModel.ControlFocusEvent += NotifyControlFocusHandler;
            AccountViewModel.SetGridName(GridName, gridview);

            // Split parameters and the price type selector are shown only in normal trading, and
            // their visibility then comes from the global config; strategy trading hides all
            // three.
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

            //判断是集中买还是卖
            SetDefaultDir(_localConfig.Dir);
            PriceModeChange();
            InitPriceType();
            // Runs last because it loops over AccountViewModel.Accounts and may read _calcParam.
            InitCustomFieldDisplay();
        }

        /// <summary>
        /// Chooses which value the custom column shows. If the current quantity type code matches
        /// one of the listed item codes, that code is used directly; otherwise the configured
        /// CustomDisplayItem is. For example, quantity type 4 shows position quantity, while
        /// quantity type 1 falls back to the config. A null _calcParam yields null, which is not in
        /// the list, so the config value is used.
        /// </summary>
        private void InitCustomFieldDisplay()
        {
            var c = _calcParam?.QtyTypeInfo?.Qty_type.ToString();
            if (!new List<string>() { "8","9","10", "4", "7", "11", "15", "16", "17", "19", "23", "27" }.Contains(c))
            {
                c = ConfigCenter.Instance.GetConfigStr(_configType, "CustomDisplayItem");
            }

            DealCustomDisplayItem(c);
        }

        /// <summary>
        /// The event arguments are ignored; the column is rebuilt from the current quantity type
        /// and config on every notification.
        /// </summary>
        private void OnCustomDisplayItemChanged(CustomDisplayItemChangedEventArgs args) 
        {
            InitCustomFieldDisplay();

        }

        /// <summary>
        /// Sets the header text and fills every account's CustomDisplayValue from one field.
        /// Amounts use N2 with the currency flag and unit; share counts (items 4 and 7) use N0 with
        /// both cleared. Any unrecognised or null code falls to the default branch, which shows the
        /// previous-day valuation net asset.
        /// </summary>
        private void DealCustomDisplayItem(string cus)
        {
            CustomDisplayFlag = "￥";
            CustomDisplayUnit = "元";

            switch (cus)
            {
                case "8":
                    CustomDisplay = "交易组昨日净值";                    
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.AccountInfo.CustomDisplayValue = item.AccountInfo.BeginNAV.ToString("N2");
                    }
                    break;
                case "9":
                    CustomDisplay = "交易组昨日估值净值";
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.AccountInfo.CustomDisplayValue = item.AccountInfo.BeginEvaluNAVAsset.ToString("N2");
                    }
                    break;
                case "10":
                    CustomDisplay = "产品昨日估值净值";
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.AccountInfo.CustomDisplayValue = item.AccountInfo.ProductBeginEvaluNAVAsset.ToString("N2");
                    }
                    break;
                case "4":
                    CustomDisplay = "持仓数量";
                    CustomDisplayFlag = string.Empty;
                    CustomDisplayUnit = string.Empty;
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        // Reads StockPositionInfo, so this item reflects the position of the
                        // currently selected stock in each account.
                        item.AccountInfo.CustomDisplayValue = item.StockPositionInfo.CurrentQty.ToString("N0");
                    }
                    break;
                case "7":
                    CustomDisplay = "期初数量";
                    CustomDisplayFlag = string.Empty;
                    CustomDisplayUnit = string.Empty;
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.AccountInfo.CustomDisplayValue = item.StockPositionInfo.BeginQty.ToString("N0");
                    }
                    break;
                case "11":
                    CustomDisplay = "产品净值";
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.AccountInfo.CustomDisplayValue = item.AccountInfo.ProductNAV.ToString("N2");
                    }
                    break;
                case "15":
                    CustomDisplay = "期初资产";
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.AccountInfo.CustomDisplayValue = item.AccountInfo.FirstAsset.ToString("N2");
                    }
                    break;
                case "16":
                    CustomDisplay = "产品期初资产";
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.AccountInfo.CustomDisplayValue = item.AccountInfo.ProductFirstAsset.ToString("N2");
                    }
                    break;
                case "17":
                    CustomDisplay = "交易组总资产";
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.AccountInfo.CustomDisplayValue = item.AccountInfo.AllAsset.ToString("N2");
                    }
                    break;
                case "19":
                    CustomDisplay = "产品总资产";
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.AccountInfo.CustomDisplayValue = item.AccountInfo.PdAllAsset.ToString("N2");
                    }
                    break;
                case "23":
                    CustomDisplay = "期初可用";
                    // Refreshes _calcParam first, because the branch reads its direction and the
                    // per-account beginning availability is computed from it.
                    GetCalcParam();
                    var dec = "N2";
                    // For any direction other than buy the beginning availability is a quantity,
                    // so the value is formatted N0 without the currency and unit; buy keeps N2
                    // money formatting.
                    if (Direction.BUY != _calcParam.Dir)
                    {
                        CustomDisplayFlag = string.Empty;
                        CustomDisplayUnit = string.Empty;
                        dec = "N0";
                    }
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.AccountInfo.CustomDisplayValue = Model.GetBeginAvailable(item, _calcParam).ToString(dec);
                    }
                    break;
                case "27":
                    CustomDisplay = "产品调整资产";
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        // Looks up the asset-change value for each account's product number
                        // through ProductAssetChangeDC, the same source VerifyChangeConfig uses
                        // for quantity type 27.
                        item.AccountInfo.CustomDisplayValue = ProductAssetChangeDC.Ins.GetChangeValueByProductNo(item.PdNo).ToString("N2");
                    }
                    break;
                default:
                    CustomDisplay = "昨日估值净值";
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.AccountInfo.CustomDisplayValue = item.AccountInfo.BeginEvaluNAVAsset.ToString("N2");
                    }
                    break;
            }
        }

        /// <summary>
        /// Every subscription made here has a matching removal in UnSubscribe. Prism's Unsubscribe
        /// is given the same method, so a handler added here must also be removed there, or the
        /// aggregator keeps delivering events to it.
        /// </summary>
        protected override void Subscribe()
        {
            // Combo (stock group) data changes rebuild the combo selector in CombPosiChanged.
            CombSubscriToken = DataChangedHelper.Subscribe<CombInfoData>(FilterData.ClientCenter_SelectStockChanged, CombPosiChanged);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Subscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(OnSysParamChanged);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Subscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<CopySumOrderDoOrderEventArgs>>().Subscribe(CopyFromSumOrder);
            EventAggregator.GetEvent<PubSubEvent<CopySumStrategyDoOrderEventArgs>>().Subscribe(CopyFromSumStrategy);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>().Subscribe(OnAccountSetChanged);
            EventAggregator.GetEvent<PubSubEvent<CustomDisplayItemChangedEventArgs>>().Subscribe(OnCustomDisplayItemChanged);             
            // Margin-trading debt updates go to RzrqPosiDataChanged, filtered by the same
            // selected-stock key as the combo subscription.
            _debtToken = DataChangedHelper.Subscribe<RzrqPosiData>(FilterData.ClientCenter_SelectStockChanged, RzrqPosiDataChanged);
            // A plain .NET event on a shared helper instance; the matching -= in UnSubscribe is
            // what stops the helper from holding this view model and calling it after teardown.
            RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate += AvailableMarginHelper_AvailableMarginUpdate;
        }

        protected override void UnSubscribe()
        {
            DataChangedHelper.Unsubscribe<CombInfoData>(CombSubscriToken);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Unsubscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Unsubscribe(OnSysParamChanged);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Unsubscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<CopySumOrderDoOrderEventArgs>>().Unsubscribe(CopyFromSumOrder);
            EventAggregator.GetEvent<PubSubEvent<CopySumStrategyDoOrderEventArgs>>().Unsubscribe(CopyFromSumStrategy);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>().Unsubscribe(OnAccountSetChanged);
            EventAggregator.GetEvent<PubSubEvent<CustomDisplayItemChangedEventArgs>>().Unsubscribe(OnCustomDisplayItemChanged);

            DataChangedHelper.Unsubscribe<RzrqPosiData>(_debtToken);
            RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate -= AvailableMarginHelper_AvailableMarginUpdate;
        }

        /// <summary>
        /// The "none" combo with code " " is put first once, and the previous selection is kept if
        /// it still exists.
        /// </summary>
        public void CombPosiChanged(DataChangedEventArgs<CombInfoData> combDatas)
        {
            // The current code is captured before the dispatcher call so the same combo can be
            // selected again after the list changes; " " means the none entry.
            string combocode = SelectComboInfo == null ? " " : SelectComboInfo.ComboCode;
            var allmodel = new StockGroupUnitModel();
            allmodel.CombName = "无";
            allmodel.ComboCode = " ";
            allmodel.IsAll = true;
            // The combo collection and its selection are changed synchronously on the dispatcher
            // thread, because the notification can arrive from another thread.
            Dispatcher.Invoke(() =>
            {
                // The none entry is inserted only when no item is flagged IsAll, so repeated
                // notifications do not add duplicates.
                if (!ComboInfos.Any(o => o.IsAll))
                    ComboInfos.Insert(0, allmodel);
                SelectComboInfo = ComboInfos.FirstOrDefault(o => o.ComboCode == combocode);
                if (SelectComboInfo == null)
                {
                    SelectComboInfo = ComboInfos.FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Debt type 1 is an amount debt that applies to every account regardless of stock, so all
        /// accounts refresh their amount debt and margin levels. Any other type is stock-specific
        /// and is applied only when it concerns the currently selected contract.
        /// </summary>
        private void RzrqPosiDataChanged(DataChangedEventArgs<RzrqPosiData> datas)
        {
            foreach (var item in datas.Datas)
            {
                if (item.DebtType == 1)
                {
                    foreach (var account in AccountViewModel.Accounts)
                    {
                        account.SetAmtDebt();
                        GetMarginLevel(account);                       
                    }
                }
                else
                {
                    if (SelectedContractCode != null && item.codeNo == SelectedContractCode.CodeNo)
                        foreach (var account in AccountViewModel.Accounts)
                        {
                            account.SetStockDebt(SelectedContractCode.CodeNo);
                            GetMarginLevel(account);
                        }
                }
            }
        }

        /// <summary>
        /// Applies margin availability pushed by the helper. Each change is matched to an account
        /// by product, asset account and exchange group together, and changes that match no listed
        /// account are dropped.
        /// </summary>
        private void AvailableMarginHelper_AvailableMarginUpdate(List<RzrqAvailableMarginChange> obj)
        {
            if (AccountViewModel != null && AccountViewModel.Accounts != null)
            {
                foreach (var item in obj)
                {
                    var model = AccountViewModel.Accounts.FirstOrDefault(o => o.AccountInfo.ProductNo == item.Product_No && o.AccountInfo.AssetAccoNo == item.AssetAccoNo && o.AccountInfo.ExchGroupNo == item.Exch_group_No);
                    if (model != null)
                    {
                        model.FreeMargin = item.CommandAvailable;
                        model.AssetAccoFreeMargin = item.AssetAccoCommandAvailable;
                        model.MaintainingGuaranteeRatio = item.KeepGuaranteeRatio;
                    }
                }
            }
        }

        /// <summary>
        /// Re-applies system display settings. The price type check box follows the
        /// IsCheckOrderPriceType setting only in normal trading and when the stock type is outside
        /// 21–49 or exactly 27. For example, stock type 30 keeps the current visibility, while type
        /// 27 or 10 reads the setting. The option-strategy and fair-trade settings are refreshed in
        /// every mode.
        /// </summary>
        private void OnSysParamChanged(SysParamSetArg sysparam)
        {
            if (StrategyParamModel.IsNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = sysparam.IsShowSplitOrderParam;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = sysparam.IsShowSplitLevelsOrderParam;
                if (SelectedContractCode == null || SelectedContractCode.StockType < 21 || SelectedContractCode.StockType > 49 || SelectedContractCode.StockType == 27)
                {
                    IsPriceTypeVisiable = ConfigCenter.Instance.GetConfigBool(ConfigType.ConfigSys, "IsCheckOrderPriceType", false);
                }
            }
            StrategyParamModel.SetOptionStrategy();
            StrategyParamModel.SetFairTradeType();
        }

        /// <summary>
        /// Reacts to a double-click on a position row from the same client type. It can switch the
        /// form to sell, select the clicked stock, and tick exactly the accounts that hold it.
        /// Double-clicks from other client types, or while no group is loaded, are ignored.
        /// </summary>
        private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            if (args == null || args.ClientType != this._clientType || !SubPositionEvent)
            {
                return;
            }
            if (AccountViewModel.AccountGroupInfo == null)
            {
                return;
            }
            //如果只从通过个股进行刷新账户和个股信息
            if (args.IsCheckByCode)
            {
                // DoCalcQty returns early and clears this flag on its first call. If one of the
                // setters below reaches it, only that first recalculation is skipped; the flag is
                // also cleared afterwards in case none did.
                _notCalc = true;
                // Unless the direction or the quantity type is locked, the form is preset to sell
                // with quantity type 5 and volume 100.
                if (!IsLockDir && !IsLockQtyType)
                {
                    IsSelectSell = true;
                    QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == 5);
                    Volume = 100;
                }
                _notCalc = false;
            }
            var code = CodeDC.Ins.FastFindFirst(args.StockCodeNo);
            if (code != null)
            {
                SelectedContractCode = code.CodeInfo;
            }
            if (SelectedContractCode != null)
            {
                    // Selects an account when it holds the stock. Combo mode looks in combo
                    // positions filtered by the selected combo code; otherwise it looks in stock
                    // positions with investment type 1 and a non-null account. Accounts without a
                    // match are deselected.
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        if (args.IsCombo)
                        {
                            if (PosiDC.Ins.CombPosi.AllData().FirstOrDefault(p => p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo
                    && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo
                    && p.codeNo == SelectedContractCode.CodeNo && p.Account.Product.No == item.AccountInfo.ProductNo && p.CombCode == SelectComboInfo.ComboCode) != null)
                            {
                                item.SetIsSelect(true);
                            }
                            else
                            {
                                item.SetIsSelect(false);
                            }
                        }
                        else
                        {
                            if (PosiDC.Ins.StockPosi.AllData().FirstOrDefault(p => p.Account != null
                                && p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo
                                && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo
                                && p.codeNo == SelectedContractCode.CodeNo && p.Account.Product.No == item.AccountInfo.ProductNo && p.InvestType == 1) != null)
                            {
                                item.SetIsSelect(true);
                            }
                            else
                            {
                                item.SetIsSelect(false);
                            }


                        }
                    }
                // If sell was already selected, a recalculation is requested directly; otherwise
                // switching to sell goes through the direction setter, and no explicit
                // recalculation is made here.
                if (!IsLockDir)
                {
                    if (IsSelectSell)
                    {
                        DoCalcQty();
                    }
                    else
                    {
                        IsSelectSell = true;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the account model to refresh its position-linked display when the position view for
        /// this client type finishes initialising.
        /// </summary>
        private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
        {
            if (args == null || args.ClientType != this._clientType || AccountViewModel == null)
            {
                return;
            }
            AccountViewModel.HoldLinkDisplay();
        }

        /// <summary>
        /// Pre-fills the form from a summary order. It selects normal trading, the stock and the
        /// direction, then the price and the group, ticks the accounts that took part in the order
        /// batch, and sets the quantity type, allocation, price type and volume. _copyNotCalc holds
        /// back recalculation until all fields are set, and a single DoCalcQty runs at the end.
        /// </summary>
        private void CopyFromSumOrder(CopySumOrderDoOrderEventArgs args)
        {
            if (args == null || args.ClientType != this._clientType)
            {
                return;
            }
            var stockdata = CodeDC.Ins.FastFindFirst(args.ExchangeNo, args.StockCode);
            // Normal trading is forced before the stock lookup, so it applies even when the stock
            // is not found and the copy stops.
            StrategyParamModel.IsNomalTrade = true;
            if (stockdata == null)
            {
                return;
            }
            _copyNotCalc = true;
            SelectedContractCode = stockdata.CodeInfo;
            // Turns off automatic pricing so the price assigned below is not replaced by
            // quote-driven pricing.
            _autoPrice = false;
            // Direction codes: 1 = buy, 2 = sell, 3 = aim ratio with buy, 4 = aim ratio with sell,
            // 5 = aim ratio alone. The other flags are cleared before the target one is set, so at
            // most one direction mode is active. Any other code leaves the flags as they were.
            switch (args.OrderDir)
            {
                case 1:
                    IsSelectSell = IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectBuy = true;
                    break;
                case 2:
                    IsSelectBuy = IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectSell = true;
                    break;
                case 3:
                    IsSelectSell = IsSelectBuy = IsAimRatioSell = false;
                    IsAimRatio = true;
                    IsAimRatioBuy = true;
                    break;
                case 4:
                    IsSelectSell = IsSelectBuy = IsAimRatioBuy = false;
                    IsAimRatio = true;
                    IsAimRatioSell = true;
                    break;
                case 5:
                    IsSelectBuy = IsSelectSell = IsAimRatioBuy = IsAimRatioSell = false;
                    IsAimRatio = true;
                    break;
            }
            // When is_clear_order_price is set the price is cleared to 0. Otherwise the copied
            // order price is used, or, in five-price mode, a price taken from the latest quote for
            // the configured price type, falling back to the order price when there is no quote.
            if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_clear_order_price", false))
            {
                if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_five_price_type", false))
                {
                    Price = args.OrderPrice;
                }
                else
                {
                    // (买一，卖一，最新，现手)
                    var data2 = QuotationDC.Instance.GetLastQuotationData(SelectedContractCode.CodeNo, 5000);
                    if (data2 != null)
                        Price = ContractCodeCenter.GetQutationPriceByPriceType(ConfigCenter.Instance.GetConfigInt(_configType, "five_price_type", 0), data2.stockData, args.ExchangeNo);
                    else
                        Price = args.OrderPrice;
                }
            }
            else
            {
                Price = 0;
            }
            // Selects the group by id; FirstOrDefault yields null when the order's group is not in
            // the list, which is handled after the account ticking.
            AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);
#region 界面显示该交易组所有账户选中状态
            if (AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count() != 0)
            {
                // Accounts that have an order in the copied batch are ticked and the rest are
                // unticked, matching on product, exchange group and asset account.
                var orders = OrderDC.Secu.FindAll(p => p.BatchNo == args.OrderBatchNo);
                foreach (var accountItem in AccountViewModel.Accounts)
                {
                    if (orders.FirstOrDefault(p => p.ProductNo == accountItem.PdNo && p.ExchGroupNo == accountItem.ExchGroupNo && p.AssetAccoNo == accountItem.AssetAccoNo) != null)
                    {
                        accountItem.SetIsSelect(true);
                    }
                    else
                    {
                        accountItem.SetIsSelect(false);
                    }
                }
            }
            #endregion
            // When the group is missing, the user is alerted, the group with id 0 is selected, and
            // every account in the list is ticked.
            if (AccountViewModel.AccountGroupInfo == null)
            {
                Alert("未找到相应的账户组，请确认与订单相关的账户组是否存在！");
                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(p => p.GroupID == 0);
                foreach (var item in AccountViewModel.Accounts)
                {
                    item.IsSelect = true;
                }
            }
            // Selections are matched by display name; a name with no match leaves the property
            // null.
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);
            PriceTypeInfo = PriceTypeInfos.FirstOrDefault(o => o.Name_type == args.OrderPriceTypeInfo);
            AccountViewModel.GetTotalAccountCount();
            // With is_clear_num_parameter set, the volume is cleared to 0 instead of being copied.
            if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_clear_num_parameter", false))
            {
                Volume = args.Volume;
            }
            else
            {
                Volume = 0;
            }
            // The flag is cleared before this one recalculation so that DoCalcQty actually runs.
            _copyNotCalc = false;
            DoCalcQty();
        }

        /// <summary>
        /// Pre-fills the form from a summary strategy order. It works like CopyFromSumOrder but
        /// switches to arithmetic trading and also restores the strategy type, time window, style,
        /// participation rate, price type, limit settings and display quantity. _copyNotCalc is
        /// cleared before the volume and strategy fields are assigned, and no explicit DoCalcQty
        /// follows.
        /// </summary>
        private void CopyFromSumStrategy(CopySumStrategyDoOrderEventArgs args)
        {
            if (args == null || args.ClientType != _clientType)
            {
                return;
            }
            var stockdata = CodeDC.Ins.FastFindFirst(args.ExchangeNo, args.StockCode);
            if (stockdata == null)
            {
                return;
            }
            _copyNotCalc = true;
            SelectedContractCode = stockdata.CodeInfo;
            StrategyParamModel.IsArithmeticTrade = true;
            _autoPrice = false;
            switch (args.OrderDir)
            {
                case 1:
                    IsSelectSell = IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectBuy = true;
                    break;
                case 2:
                    IsSelectBuy = IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectSell = true;
                    break;
                case 3:
                    IsSelectSell = IsSelectBuy = IsAimRatioSell = false;
                    IsAimRatio = true;
                    IsAimRatioBuy = true;
                    break;
                case 4:
                    IsSelectSell = IsSelectBuy = IsAimRatioBuy = false;
                    IsAimRatio = true;
                    IsAimRatioSell = true;
                    break;
                case 5:
                    IsSelectBuy = IsSelectSell = IsAimRatioBuy = IsAimRatioSell = false;
                    IsAimRatio = true;
                    break;
            }
            // The strategy price type is set before the price is computed, because the branch
            // below reads its Qty_type; it is assigned again later with the other strategy fields.
            StrategyParamModel.PriceType = StrategyParamModel.PriceTypes.FirstOrDefault(o => o.Name_type == args.OrdTypeInfo);
            var data2 = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.CodeNo, SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode);
            if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_clear_order_price", false))
            {
                if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_five_price_type", false))
                {
                    // For strategy price type 1 with a quote, the price comes from the quote using
                    // price type 0; otherwise the copied order price is used.
                    if (StrategyParamModel.PriceType.Qty_type == 1 && data2 != null)
                    {
                        Price = ContractCodeCenter.GetQutationPriceByPriceType(0, data2.stockData, args.ExchangeNo);
                    }
                    else
                    {
                        Price = args.OrderPrice;
                    }
                }
                else
                {
                    if (data2 != null)
                    {
                        // Here the configured five_price_type is read as a string and converted
                        // with int.Parse, unlike CopyFromSumOrder, which reads it as an int with a
                        // default of 0.
                        Price = ContractCodeCenter.GetQutationPriceByPriceType(int.Parse(ConfigCenter.Instance.GetConfigStr(_configType, "five_price_type")), data2.stockData, args.ExchangeNo);
                    }
                    else
                    {
                        Price = args.OrderPrice;
                    }
                }
            }
            else
            {
                Price = 0;
            }
            AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);
#region 界面显示该交易组所有账户选中状态
            if (AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count() != 0)
            {

                // Accounts are ticked when the strategy batch contains an instruction for the same
                // product, exchange group and asset account.
                var sataData = StrategyDC.Ins.FindAll(p => p.BatchNo == args.StrategyBatchNo);
                foreach (var accountItem in AccountViewModel.Accounts)
                {
                    if (sataData.FirstOrDefault(p => p.ProductNo == accountItem.PdNo && p.ExchGroupNo == accountItem.ExchGroupNo && p.AssetAccoNo == accountItem.AssetAccoNo) != null)
                    {
                        accountItem.SetIsSelect(true);
                    }
                    else
                    {
                        accountItem.SetIsSelect(false);
                    }
                }
            }
            #endregion
            // Same fallback as for order copies: alert, select group 0 and tick every listed
            // account.
            if (AccountViewModel.AccountGroupInfo == null)
            {
                Alert("未找到相应的账户组，请确认与订单相关的账户组是否存在！");
                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(p => p.GroupID == 0);
                foreach (var item in AccountViewModel.Accounts)
                {
                    item.IsSelect = true;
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

            StrategyParamModel.TimeTypeInfo = StrategyParamModel.TimeTypeInfos.FirstOrDefault(o => o.Name_type == args.TimeTypeInfo);
            StrategyParamModel.MinuteText = args.MinuteText;
            // Start and end times arrive as six-digit HHmmss text; for example "093000" becomes
            // 09:30:00. Shorter or non-numeric text makes Substring or int.Parse throw.
            StrategyParamModel.StartTimeSpan = new TimeSpan(int.Parse(args.StartTimeSpan.Substring(0, 2)), int.Parse(args.StartTimeSpan.Substring(2, 2)), int.Parse(args.StartTimeSpan.Substring(4, 2)));
            StrategyParamModel.EndTimeSpan = new TimeSpan(int.Parse(args.EndTimeSpan.Substring(0, 2)), int.Parse(args.EndTimeSpan.Substring(2, 2)), int.Parse(args.EndTimeSpan.Substring(4, 2)));
            // Sets the flag that matches the strategy name. "vwap+" and "VWAPPLUS" both select
            // VWAPPlus, and an unknown name sets no flag, so the strategy selected before is kept.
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
            StrategyParamModel.TradingStyleInfo = StrategyParamModel.TradingStyleInfos.FirstOrDefault(p => p.Name_type == args.TradingStyleInfo);
            StrategyParamModel.ParticipationRate = args.ParticipationRate;
            StrategyParamModel.PriceType = StrategyParamModel.PriceTypes.FirstOrDefault(o => o.Name_type == args.OrdTypeInfo);
            StrategyParamModel.RelativeLimitPriceInfo = StrategyParamModel.RelativeLimitPriceInfos.FirstOrDefault(o => o.Name_type == args.RelativeLimitPriceInfo);
            StrategyParamModel.ChangeTypestringInfo = StrategyParamModel.ChangeTypestringInfos.FirstOrDefault(p => p.Name_type == args.ChangeTypestringInfo);
            // The volume is copied only when a change type matches the copied name.
            if (StrategyParamModel.ChangeTypestringInfo != null)
                StrategyParamModel.ChangeTypestringInfo.Volume = args.ChangeTypestringInfoVolume;
            StrategyParamModel.RaisingLimitInfo = StrategyParamModel.RaisingLimitInfos.FirstOrDefault(p => p.Name_type == args.RaisingLimitInfoNameType);
            StrategyParamModel.TargetDisplayQty = args.TargetDisplayQty;
        }

        /// <summary>
        /// Swaps in the strategy template as the local config, but only when the change came from
        /// the centralized strategy form; later config reads and writes then use the new object.
        /// </summary>
        private void OnStrategyParamLockChanged(SetupTemplateModel strategyConfig, int menuNo)
        {
            if (menuNo == (int)StrategyFormType.StrategyFormCentralized)
            {
                _localConfig = strategyConfig;
            }
        }

        /// <summary>
        /// A change of account selection alters the totals and the allocation, so it triggers a
        /// recalculation and, for quantity type 27, re-verification of asset-change settings.
        /// </summary>
        private void OnAccountsSelectedChanged(List<AccountItem> accounts)
        {
            DoCalcQty();
            VerifyChangeConfig();
        }

        /// <summary>
        /// A capital or position change refreshes _calcParam and copies its total available
        /// quantity to the display, without a full recalculation.
        /// </summary>
        private void OnPosiOrCapitalChanged()
        {
            GetCalcParam();
            UpdateTotalAvailable();
        }

        /// <summary>
        /// A per-account parameter edit recalculates only that account's quantity with fresh
        /// parameters and refreshes its displayed quantity.
        /// </summary>
        private void OnAccountParamChanged(AccountItem account)
        {
            GetCalcParam();
            Model.ParamCalculateQty(account, _calcParam);
            account.SetViewQty();
        }

        /// <summary>
        /// A manual edit of one account's order quantity recomputes that account's derived trade
        /// values; the qty argument itself is not read here.
        /// </summary>
        private void OnAccountOrderQtyChanged(AccountItem account, long qty)
        {
            GetCalcParam();
            Model.TradeCalculateParam(account, _calcParam);
        }

        /// <summary>
        /// On a group switch, each account's margin availability is refreshed from the helper's
        /// cached list. Its stock debt, position, amount debt and margin levels are reloaded as
        /// well, and the allocation types are rebuilt for the new group.
        /// </summary>
        private void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            GroupID = accountGroup.GroupID;
            var remarginList = RzrqAvailableMarginHelper.AvailableMarginHelper.GetUpdateList();
            foreach(var model in AccountViewModel.Accounts)
            {
                var change = remarginList.FirstOrDefault(o => o.Product_No == model.AccountInfo.ProductNo && o.AssetAccoNo == model.AccountInfo.AssetAccoNo && o.Exch_group_No == model.AccountInfo.ExchGroupNo);
                if(change != null)
                {
                    model.FreeMargin = change.CommandAvailable;
                    model.AssetAccoFreeMargin = change.AssetAccoCommandAvailable;
                } 
                if (SelectedContractCode != null)
                {
                    model.SetStockDebt(SelectedContractCode.CodeNo);
                    // Reads QtyTypeInfo.Qty_type directly, so a quantity type must be selected
                    // whenever a stock is selected and the group changes.
                    model.SetPosition(SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);
                }
                model.SetAmtDebt();
                GetMarginLevel(model);
            }
            // The current allocation type is captured before AllotTypeInfosInit rebuilds the list
            // and is restored afterwards, so the user's choice survives the rebuild when it still
            // exists.
            var allotType = AllotTypeInfo.Qty_type;
            AllotTypeInfosInit();
            SetAllotType(allotType);
            DoCalcQty();
        }

        /// <summary>
        /// Looks up financing and short-selling margin ratios for the selected stock. Both are
        /// zeroed first and stay 0 when no stock is selected, the asset account has no pass number,
        /// or no row matches. Rows are tried from most to least specific:
        /// company+pass+exchange+stock, pass+exchange+stock, company+pass+exchange with stock code
        /// 0, pass+exchange with stock 0, company+exchange with stock 0, exchange+stock, and
        /// finally exchange with stock 0. Stock code 0 rows act as exchange-wide defaults.
        /// </summary>
        private void GetMarginLevel(AccountItem item)
        {
            item.FinaMarginLevel = 0;
            item.LoanMarginLevel = 0;
            if (SelectedContractCode != null)
            {
                var passno = RzrqAvailableMarginHelper.AvailableMarginHelper.PassNoList.FirstOrDefault(o => o.asset_acco_no == item.AccountInfo.AssetAccoNo);
                if (passno != null)
                {
                    var oper = OperatorManager.Instance.GetOperatorInfo();
                    var change = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList
                        .FirstOrDefault(o => o.co_no == oper.CommonDTO.opor_co_no && o.pass_no == passno.pass_no &&
                        o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == SelectedContractCode.CodeNo);
                    if (change == null)
                    {
                        change = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList
                            .FirstOrDefault(o => o.pass_no == passno.pass_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == SelectedContractCode.CodeNo);

                        if (change == null)
                        {
                            change = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList
                                .FirstOrDefault(o => o.co_no == oper.CommonDTO.opor_co_no && o.pass_no == passno.pass_no &&
                                o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0);
                            if (change == null)
                            {
                                change = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList
                                    .FirstOrDefault(o => o.pass_no == passno.pass_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0);
                                if (change == null)
                                {
                                    change = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList
                                        .FirstOrDefault(o => o.co_no == oper.CommonDTO.opor_co_no &&
                                        o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0);
                                    if (change == null)
                                    {
                                        change = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList
                                            .FirstOrDefault(o =>
                                            o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == SelectedContractCode.CodeNo);
                                        if (change == null)
                                        {
                                            change = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList
                                                .FirstOrDefault(o =>
                                                o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0);

                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (change != null)
                    {
                        item.FinaMarginLevel = change.fina_marg_ratio;
                        item.LoanMarginLevel = change.secu_loan_marg_ratio;
                    }
                }
            }
        }

        /// <summary>
        /// Switches between normal and strategy trading. The quantity types and the allocation are
        /// refreshed first; then split panels and the price type are shown or hidden, and the
        /// quantities are recalculated.
        /// </summary>
        private void OnOrderTypeChanged(bool isNomalTrade)
        {
            _isStrategy = !isNomalTrade;
            SetQtyTypeInfo();
            SetAllotType(AllotTypeInfo.Qty_type);
            if (isNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = ConfigCenter.Instance.IsShowSplitOrder;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = ConfigCenter.Instance.IsShowSplitLevelsOrder;
                // In normal trading the price type selector is hidden for stock types 21–49 other
                // than 27, which is the inverse of the condition used in OnSysParamChanged.
                if (SelectedContractCode != null && SelectedContractCode.StockType >= 21 && SelectedContractCode.StockType <= 49 && SelectedContractCode.StockType != 27)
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
                SplitOrderParamModel.IsShowSplitParam = false;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = false;
                IsPriceTypeVisiable = false;
                // Strategy trading resets the price type to the first entry, because the selector
                // is hidden and cannot be changed by the user.
                PriceTypeInfo = PriceTypeInfos.FirstOrDefault();
            }
            DoCalcQty();
        }

        private void OnStrategyPriceTypeChanged(bool IsChanged)
        {
            DoCalcQty();
        }


        /// <summary>
        /// Records the hot key and chooses the grid layout name: F2 gets one name and every other
        /// key the F1 name. The grid view is stored on the base class for later use by the account
        /// model and by UpdateAggregates.
        /// </summary>
        private void SetGridNameGridView(Key hotKeyID, Telerik.Windows.Controls.RadGridView gridview)
        {
            this.hotKeyID = hotKeyID;
            if (hotKeyID == Key.F2)
            {
                SetGridName("CentralizedCommandInputViewAccF2");
                configtypeForTitle = ConfigType.Centralized;
            }
            else
            {
                SetGridName("CentralizedCommandInputViewAccF1");
                configtypeForTitle = ConfigType.Centralized;
            }
            base.gridView = gridview;
        }

        /// <summary>
        /// Backing field for the lazily created command; the getter creates it on first access and
        /// returns the same instance afterwards.
        /// </summary>
        private ICommand okPreOrderCommand;

        public ICommand OKPreOrderCommand
        {
            get
            {
                if (okPreOrderCommand == null)
                {
                    okPreOrderCommand = new DelegateCommand(DoPreOrderOK);
                }
                return okPreOrderCommand;
            }
        }

        private DateTime commandEndDate;
        private string _remarkInfo;
        private Key hotKeyID;
        /// <summary>
        /// Strategy instructions filled by CheckStrategy in DoOrder and passed to command
        /// generation; set to null when the order is not an arithmetic strategy.
        /// </summary>
        private List<StrategyInfo> strategyInfos;

        /// <summary>
        /// End time attached to each command; Init sets it to 15:00 on the operator's
        /// initialisation date, and GetCalcParam copies it into _calcParam.
        /// </summary>
        public DateTime CommandEndDate
        {
            get
            {
                return commandEndDate;
            }
            set
            {
                SetProperty(ref commandEndDate, value);
            }
        }

        /// <summary>
        /// Text longer than 50 characters is still stored; the setter only logs an error message,
        /// and only when the value actually changed and is not blank. For example, a 51-character
        /// remark is kept and logged, and a 50-character one is kept silently.
        /// </summary>
        public string RemarkInfo
        {
            get
            {
                return _remarkInfo;
            }
            set
            {
                if (SetProperty(ref _remarkInfo, value) && !string.IsNullOrWhiteSpace(value) && value.Length > 50)
                {
                    MessageLogCenter.Instance.AddErrorMessage("备注字段已输入超过50个字符，请注意", 0);
                }
            }
        }

        /// <summary>
        /// Opens a capital sync confirmation for the selected accounts, with one entry per asset
        /// account. For example, two selected accounts sharing an asset account produce a single
        /// entry. Without any selection the user is alerted and nothing opens.
        /// </summary>
        public void DoSyncCapit()
        {
            if (AccountViewModel.Accounts.Count(p => p.IsSelect) == 0)
            {
                Alert("请勾选需同步的账户！");
                return;
            }
            var syncInfos = new List<CapitSyncInfo>();
            foreach (var account in AccountViewModel.Accounts.Where(p => p.IsSelect))
            {
                if (syncInfos.FirstOrDefault(o => o.AssetAccoNo == account.AssetAccoNo) == null)
                {
                    syncInfos.Add(new CapitSyncInfo(account.AccountInfo));
                }
            }
            var model = new CapitSyncConfirmDlgViewModel();
            model.ShowConfirm(syncInfos);
            ShowDialog<CapitSyncConfirmDlgView>(model, null);
        }

        /// <summary>
        /// Same flow as DoSyncCapit but for positions: one PosiSyncInfo per distinct asset account
        /// among the selected rows, shown in a modal confirmation dialog.
        /// </summary>
        public void DoSyncPosi()
        {
            if (AccountViewModel.Accounts.Count(p => p.IsSelect) == 0)
            {
                Alert("请勾选需同步的账户！");
                return;
            }
            var syncInfos = new List<PosiSyncInfo>();
            foreach (var account in AccountViewModel.Accounts.Where(p => p.IsSelect))
            {
                if (syncInfos.FirstOrDefault(o => o.AssetAccoNo == account.AssetAccoNo) == null)
                {
                    syncInfos.Add(new PosiSyncInfo(account.AccountInfo));
                }
            }
            var model = new PosiSyncConfirmDlgViewModel();
            model.ShowConfirm(syncInfos);
            ShowDialog<PosiSyncConfirmDlgView>(model, null);
        }

        /// <summary>
        /// Places a conditional order. _calcParam.Price is temporarily replaced with the entered
        /// price and restored after the order is placed. The checks run in order: permission, a
        /// price when one is required, and a non-zero volume except for TARGET. After the
        /// unallocated-account check, ValidateControl returning true means failure, and focus then
        /// goes to the passed text box. Only accounts with a non-zero OrderQty are sent.
        /// </summary>
        private void DoPreOrderOK(object obj)
        {
            GetCalcParam();
            var orderPrice = _calcParam.Price;
            _calcParam.Price = Price ?? 0;
            if (!WELVAVEX.Client.Commom.ConfigDataCenter.IsPreOrder)
            {
                Alert("当前没有下达条件单的权限，请联系管理员开启！");
                return;
            }
            // Any price below 0.000001 counts as missing, including a null Price, which becomes 0.
            if ((Price ?? 0) < 0.000001 && NeedPrice())
            {
                Alert("请输入" + _calcParam.PriceText + "！");
                return;
            }
            if (_calcParam.Volume == 0 && _calcParam.Dir != WELVAVEX.Client.Commom.Enums.Direction.TARGET)
            {
                Alert("请输入数量参数！");
                return;
            }
            CheckUnSqrAcco();
            if (ValidateControl())
            {
                if (obj != null)
                {
                    (obj as RadWatermarkTextBox).Focus();
                }
                return;
            }
            PreOrderViewModel.DoPreOrderOK(obj, _calcParam, AccountViewModel.Accounts.Where(p => p.OrderQty != 0).ToList());
            DoAfterOrder();
            _calcParam.Price = orderPrice;
        }

        /// <summary>
        /// Applies the advanced delegation limits to the selected accounts, by quantity or by
        /// amount depending on the configured mode. A configured value of 0 keeps the account's own
        /// limit. For example, max 0 and min 200 leave each account's max unchanged and set its min
        /// to 200. Nothing changes unless DelegationQty is enabled.
        /// </summary>
        private void OnAdvancedSettingsChange(ConfigType configType)
        {
            var isDeleClearNum = AccountViewModel.Accounts
                .Where(o => o.IsSelect && o.CalcOrderQty.GetValueOrDefault() > 0).ToList();
            if (ConfigCenter.Instance.GetConfigBool(configType, "DelegationQty", false))
            {
                DelegationQtyEnum selectValue = ConfigCenter.Instance.GetConfigEnum(configType, "DelegationQtySelect", DelegationQtyEnum.First);
                if (selectValue == DelegationQtyEnum.By_Quantity)
                {
                    int max = ConfigCenter.Instance.GetConfigInt(configType, "SubOrderQryMax", 0);
                    int min = ConfigCenter.Instance.GetConfigInt(configType, "SubOrderQryMin", 0);
                    foreach (var item in AccountViewModel.Accounts.Where(o => o.IsSelect))
                    {
                        item.SubOrderQryMax = max == 0 ? item.SubOrderQryMax : max;
                        item.SubOrderQryMin = min == 0 ? item.SubOrderQryMin : min;
                    }
                }
                else if (selectValue == DelegationQtyEnum.By_Amount)
                {
                    decimal max = ConfigCenter.Instance.GetConfigDecimal(configType, "SubOrderAmountMax", 0);
                    decimal min = ConfigCenter.Instance.GetConfigDecimal(configType, "SubOrderAmountMin", 0);
                    foreach (var item in AccountViewModel.Accounts.Where(o => o.IsSelect))
                    {
                        item.SubOrderAmountMax = max == 0 ? item.SubOrderAmountMax : max;
                        item.SubOrderAmountMin = min == 0 ? item.SubOrderAmountMin : min;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the fixed-order allocation (code 10) to the base allocation types for the listed
        /// quantity types. DoCalcQty switches to DoCalcQtyInSqr whenever that allocation is
        /// selected.
        /// </summary>
        protected override List<OrderQtyTypeInfo> AccountsInitAllotTypes()
        {
            var allotTypeInfos = base.AccountsInitAllotTypes();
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
                        allotTypeInfos.Add(new OrderQtyTypeInfo("指定顺序", 10));
                        break;
                }
            }
            return allotTypeInfos;
        }

        /// <summary>
        /// Recalculates only when the changed account setting is the fixed-order allocation, since
        /// only that setting alters the ordered distribution.
        /// </summary>
        private void OnAccountSetChanged(SysParamAccountSetArg e)
        {
            if(e.OrderType == "账户分配-指定顺序")
            {
                DoCalcQty();
            }
        }


        /// <summary>
        /// Rebuilds the credit-direction lists and restores the saved choices. Aim-ratio mode
        /// offers buy codes 1–4 and reads the target keys. Otherwise codes 1–5 are offered, the
        /// keys for buy or sell are used, and each selector is visible only for its own side. A
        /// saved code missing from the list falls back to the first entry. Setting BuyDir here also
        /// triggers DoCalcQty and saves the choice back to config.
        /// </summary>
        private void DirInfosInit()
        {
            var infos = new List<OrderQtyTypeInfo>();
            if (IsAimRatio)
            {
                BuyDirVisi = Visibility.Visible;
                SellDirVisi = Visibility.Visible;
                infos.Add(new OrderQtyTypeInfo("担保品买入", 1));
                infos.Add(new OrderQtyTypeInfo("融资买入", 2));
                infos.Add(new OrderQtyTypeInfo("两融优先", 3));
                infos.Add(new OrderQtyTypeInfo("担保优先", 4));
                BuyDirList = new ObservableCollection<OrderQtyTypeInfo>(infos);
                BuyDir = infos.FirstOrDefault(o => o.Qty_type == _localConfig.CTargetBuyDir);
                if (BuyDir == null)
                {
                    BuyDir = infos.FirstOrDefault();
                }

                infos = new List<OrderQtyTypeInfo>();
                infos.Add(new OrderQtyTypeInfo("担保品卖出", 6));
                infos.Add(new OrderQtyTypeInfo("卖券还款", 8));
                SellDirList = new ObservableCollection<OrderQtyTypeInfo>(infos);
                SellDir = infos.FirstOrDefault(o => o.Qty_type == _localConfig.CTargetSellDir);
                if (SellDir == null)
                {
                    SellDir = infos.FirstOrDefault();
                }
                // The lock flags go through their setters, which save them under the key for the
                // active mode, so the value read here is written straight back.
                IsLockBuyDir = _localConfig.CLockTargetBuyDir == 1;
                IsLockSellDir = _localConfig.CLockTargetSellDir == 1;
            }
            else
            {
                BuyDirVisi = IsSelectBuy ? Visibility.Visible : Visibility.Collapsed;
                SellDirVisi = IsSelectSell ? Visibility.Visible : Visibility.Collapsed;

                infos.Add(new OrderQtyTypeInfo("担保品买入", 1));
                infos.Add(new OrderQtyTypeInfo("融资买入", 2));
                infos.Add(new OrderQtyTypeInfo("两融优先", 3));
                infos.Add(new OrderQtyTypeInfo("担保优先", 4));
                infos.Add(new OrderQtyTypeInfo("买券还券", 5));
                BuyDirList = new ObservableCollection<OrderQtyTypeInfo>(infos);
                BuyDir = infos.FirstOrDefault(o => o.Qty_type == _localConfig.CBuyDir);
                if (BuyDir == null)
                {
                    BuyDir = infos.FirstOrDefault();
                }

                infos = new List<OrderQtyTypeInfo>();
                infos.Add(new OrderQtyTypeInfo("担保品卖出", 6));
                infos.Add(new OrderQtyTypeInfo("卖券还款", 8));
                SellDirList = new ObservableCollection<OrderQtyTypeInfo>(infos);
                SellDir = infos.FirstOrDefault(o => o.Qty_type == _localConfig.CSellDir);
                if (SellDir == null)
                {
                    SellDir = infos.FirstOrDefault();
                }
                IsLockBuyDir = _localConfig.CLockBuyDir == 1;
                IsLockSellDir = _localConfig.CLockSellDir == 1;
            }
        }

        /// <summary>
        /// On a real stock change, every account gets the new code (0 when null) for its position,
        /// debt and margin levels, and the strategy default times are set. The price type is hidden
        /// for bonds and otherwise follows config in normal trading. The model's registration price
        /// limits are reset even when the code did not change.
        /// </summary>
        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            if (isChanged)
            {
                // Dereferences QtyTypeInfo, so a quantity type must be selected before a stock
                // change reaches this point.
                AccountViewModel.SetCodeInfo(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);
                foreach (var item in AccountViewModel.Accounts)
                {
                    item.SetStockDebt(code == null ? 0 : code.CodeNo);
                    item.SetPosition(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);
                    GetMarginLevel(item);
                }
                StrategyParamModel.SetStrategyDefaultTime(code);
                if (code != null && code.IsBond)
                {
                    IsPriceTypeVisiable = false;
                }
                else if (StrategyParamModel.IsNomalTrade)
                {
                    IsPriceTypeVisiable = ConfigCenter.Instance.IsPriceTypeVisiable;
                }
            }
            Model.RegistCallLimitMaxPrice = 0;
            Model.RegistCallLimitMinPrice = 0;
            Model.IfRegistMaxPriceLimit = false;
            Model.IfRegistMinPriceLimit = false;
            Model.RegistLimitMaxPrice = 0;
            Model.RegistLimitMinPrice = 0;
            // For this specific broker the strategy limit price is cleared, and in passive price
            // mode the float ratio is reset to 0.
            if (StrategyParamModel?.StrategyExecBroker?.strategy_exec_broker == "ldpassive01")
            {
                StrategyParamModel.LimitPrice = null;
                if (LDPassivePriceMode)
                {
                    FloatRatio = 0;
                }
            }
            // The split models are updated after the base handler so they see the new stock; both
            // updates are skipped when the code is null or did not change.
            base.OnStockCodeChanged(isChanged, code);
            if (SplitOrderParamModel != null && code != null && isChanged)
                SplitOrderParamModel.SetSplitLimitMaxQty(_calcParam);
            if (SplitLevelsOrderParamModel != null && code != null && isChanged)
                SplitLevelsOrderParamModel.SetStockCode(code);
        }

        /// <summary>
        /// The split model gets the new direction before the base handler runs. The direction lists
        /// are rebuilt afterwards, because DirInfosInit reads the buy/sell/aim flags the base
        /// handler sets. The new direction is then published to listeners.
        /// </summary>
        protected override void OnDirChanged(int dir)
        {
            if (SplitOrderParamModel != null)
                SplitOrderParamModel.SetDir(dir);
            base.OnDirChanged(dir);
            DirInfosInit();
            if (AccountViewModel != null)
            {
                AccountViewModel.Dir = dir;
            }
            if (SplitOrderParamModel != null)
            {
                SplitOrderParamModel.SetButtonStyle(ButtonStyle);
            }
            SetShowOrderInfos();
        }
        /// <summary>
        /// After the base handling, the price mode is re-evaluated, because PriceModeChange depends
        /// on PriceTypeInfo.Price_type.
        /// </summary>
        public override void OnPriceTypeChanged(bool isChanged, OrderPriceTypeInfo value)
        {
            base.OnPriceTypeChanged(isChanged, value);
            PriceModeChange();
        }
        /// <summary>
        /// Stores the quote in _calcParam for ordered-allocation pricing, and forwards it to the
        /// split model, the account strike quantities and the strategy price precision. Nothing is
        /// forwarded when the quote is null.
        /// </summary>
        public override void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice)
        {
            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
            if (marketData == null)
            {
                return;
            }
            if(_calcParam != null)
            {
                _calcParam.RealTimeData = marketData;
            }

            SplitOrderParamModel.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice, 0);
            AccountViewModel.SetStrikeQty(marketData.Volumes);
            StrategyParamModel.QuotSetPriceDecimal(marketData);
        }

        /// <summary>
        /// Completes the base _calcParam with this form's data. Shared models and the config are
        /// attached only when their slot is empty, while flags, remark, group, end date and the
        /// account details are overwritten on every call. GetAggregateData runs last because it
        /// needs the selected accounts and the price already in place.
        /// </summary>
        public override void GetCalcParam()
        {
            base.GetCalcParam();
            _calcParam.ClientType = _clientType;
            if (_calcParam.RiskModel == null)
            {
                _calcParam.RiskModel = RiskModel;
            }
            if (_calcParam.Model == null)
            {
                _calcParam.Model = Model;
            }
            if (_calcParam.StrategyParamModel == null)
            {
                _calcParam.StrategyParamModel = StrategyParamModel;
            }
            if (_calcParam.SplitOrderParamModel == null)
            {
                _calcParam.SplitOrderParamModel = SplitOrderParamModel;
            }
            if (_calcParam.SplitLevelsOrderParamModel == null)
            {
                _calcParam.SplitLevelsOrderParamModel = SplitLevelsOrderParamModel;
            }
            if (_calcParam.LocalConfig == null)
            {
                _calcParam.LocalConfig = _localConfig;
            }
            _calcParam.EqualDistribution = _localConfig.EqualDistribution;
            // For a strategy order whose price type is 1, the price comes from the quote: the last
            // price when above 0.001, else the previous close. For example, last 0 and previous
            // close 10.5 give 10.5. Without a quote the price is left as it was.
            if (_calcParam.StrategyParamModel != null && !_calcParam.StrategyParamModel.IsNomalTrade)
            {
                if (_calcParam.StrategyParamModel.PriceType != null)
                {
                    if (_calcParam.StrategyParamModel.PriceType.Qty_type == 1)
                    {
                        if (RealTimeData != null)
                            _calcParam.Price = RealTimeData.LastPrice > 0.001 ? RealTimeData.LastPrice : RealTimeData.PrevClose;
                    }
                }
            }
            _calcParam.RemarkInfo = RemarkInfo;
            _calcParam.IsCommand = true;
            _calcParam.IsHK = false;
            _calcParam.IsArithmeticTrade = this.StrategyParamModel != null && this.StrategyParamModel.IsArithmeticTrade;
            _calcParam.IsSplitOrder = this.SplitOrderParamModel != null && this.SplitOrderParamModel.IsDoSplitOrder;
            _calcParam.IsSplitLevelsOrder = this.SplitLevelsOrderParamModel != null && this.SplitLevelsOrderParamModel.IsDoSplitLevelsOrder;
            _calcParam.NeedPrice = NeedPrice();
            _calcParam.SliceQuantity = StrategyParamModel == null ? 0 : StrategyParamModel.GetSliceQuantity();
            // Only selected accounts feed the per-account parameters; without an account model an
            // empty list is used.
            var accounts = AccountViewModel == null ? new List<AccountItem>() : AccountViewModel.Accounts.Where(p => p.IsSelect);
            if (accounts != null)
            {
                GetAccountCalcParam(accounts.ToList());
            }
            if (AccountViewModel != null)
            {
                if (AccountViewModel.OperatorInfo != null)
                {
                    _calcParam.Command_executor = AccountViewModel.OperatorInfo;
                }
                if (AccountViewModel.AccountGroupInfo != null)
                {
                    _calcParam.AccountGroupName = AccountViewModel.AccountGroupInfo.AccountGroupName;
                }
                _calcParam.AccoConcatInfo = GetAccoConcatInfo();
            }
            // These warning fields are reset on every call; DoCalcQty copies them to the account
            // model after the per-account calculation.
            _calcParam.MaxUseMinAmtClashStr = "";
            _calcParam.MaxUseMinAmtVisible = Visibility.Collapsed;
            _calcParam.MaxUseMinAmtWarn = _localConfig.MaxUseMinAmtWarn;
            _calcParam.CommandOperWay = "93";
            _calcParam.CommandEndDate = CommandEndDate;
            _calcParam.PriceText = PriceText;
            _calcParam.GroupID = GroupID;
            GetAggregateData();
        }

        /// <summary>
        /// Fills the group totals in _calcParam and computes the total available quantity. The lot
        /// size is the stock's MinUnit, or 100 when there is no stock or MinUnit is 0. Returns
        /// early without an account model, and creates _calcParam first if it is missing.
        /// </summary>
        public void GetAggregateData()
        {
            if (_calcParam == null)
            {
                _calcParam = new CalcParam();
            }
            if (AccountViewModel == null)
            {
                return;
            }
            var miuUnit = (SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit);
            miuUnit = miuUnit == 0 ? 100 : miuUnit;
            _calcParam.TotalAccountCount = AccountViewModel.GetTotalAccountCount();
            _calcParam.TotalWeightRatio = AccountViewModel.TotalWeightRatio;
            _calcParam.TotalNAV = AccountViewModel.TotalNAV;
            _calcParam.TotalProductNAV = AccountViewModel.TotalProductNAV;
            // The available amount depends on the buy credit direction. Code 2 uses the total free
            // margin. Code 4 uses command availability of selected type-1 accounts plus free
            // margin of selected type-5 accounts. Code 3 uses free margin plus available amount,
            // and any other code uses the available amount alone. The result is also shown as
            // AvailableAmtTotal.
            if (BuyDir?.Qty_type == 2)
            {
                _calcParam.TotalAvailableAmt = AvailableAmtTotal = AccountViewModel.TotalFreeMargin;
            }
            else if (BuyDir?.Qty_type == 4)
            {
                _calcParam.TotalAvailableAmt = AvailableAmtTotal = AccountViewModel.Accounts.Where(p => p.IsSelect && p.AssetAccoType == 1).Sum(p => p.AccountInfo.CommandAvailable) +
                AccountViewModel.Accounts.Where(p => p.IsSelect && p.AssetAccoType == 5).Sum(p => p.FreeMargin);
            }
            else if (BuyDir?.Qty_type == 3)
            {
                _calcParam.TotalAvailableAmt = AvailableAmtTotal = AccountViewModel.TotalFreeMargin + AccountViewModel.TotalAvailableAmt;
            }
            else
            {
                _calcParam.TotalAvailableAmt = AvailableAmtTotal = AccountViewModel.TotalAvailableAmt;
            }
            _calcParam.TotalBeginPosiQty = AccountViewModel.TotalBeginPosiQty;
            _calcParam.TotalPosiQty = AccountViewModel.TotalPosiQty;
            _calcParam.TotalBeginAmt = AccountViewModel.TotalBeginAmt;
            // For buy or aim ratio, the quantity is the amount divided by the unit price and
            // rounded down to whole lots. For example, 1,000,000 / 12.34 = 81,037.28, which
            // becomes 81,037, then 810 lots of 100, so 81,000. A required price of 0 or less gives
            // 0. Without a required price the upper limit price is the divisor, and 0 when that is
            // not positive. Sell uses the total available sell quantity.
            if (IsSelectBuy || IsAimRatio)
            {
                if (NeedPrice())
                {
                    if (Price <= 0)
                    {
                        _calcParam.TotalAvailableQty = 0;
                        return;
                    }
                    _calcParam.TotalAvailableQty = (long)(_calcParam.TotalAvailableAmt / _calcParam.AllAMT) / miuUnit * miuUnit;
                }
                else if (RealTimeData != null)
                {
                    _calcParam.TotalAvailableQty = RealTimeData.UpperLimitPrice > 0 ? (long)(_calcParam.TotalAvailableAmt / RealTimeData.UpperLimitPrice) / miuUnit * miuUnit : 0;
                }
            }
            else if (IsSelectSell)
            {
                _calcParam.TotalAvailableQty = AccountViewModel.TotalAvailableSellQty;
            }
        }

        /// <summary>
        /// Copies the quantity computed by GetAggregateData to the display property; callers must
        /// refresh _calcParam first.
        /// </summary>
        private void UpdateTotalAvailable()
        {
            AvailableQtyTotal = _calcParam.TotalAvailableQty;
        }

        /// <summary>
        /// Selects a quantity type by code from a quick key; an unknown code or a missing list
        /// leaves the selection unchanged.
        /// </summary>
        public void SetQuickQtyType(int qtyType)
        {
            if (QtyTypeInfos != null)
            {
                var qtypeinfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == qtyType);
                if (qtypeinfo != null)
                {
                    QtyTypeInfo = qtypeinfo;
                }
            }
        }

        /// <summary>
        /// Opens the parameter dialog; the view is reloaded only when the dialog returns true, so
        /// cancelling leaves the current settings in place.
        /// </summary>
        public override void DoSetParam()
        {
            CentralizedCommandParamDlgViewModel model = new CentralizedCommandParamDlgViewModel();
            var flag = ShowDialog<CentralizedCommandParamDlgView>(model, null);
            if (flag == true)
            {
                ReLoadViewByConfigChange();
            }
        }

        /// <summary>
        /// Reloads settings after the parameter dialog in dependency order: navigation config,
        /// target types, shortcut keys, quick quantities and price mode. It then publishes the
        /// change for this client type and asks the view to move focus.
        /// </summary>
        private void ReLoadViewByConfigChange()
        {
            LoadHighNavConfig(_configType);
            TargetTypeInit();
            ShortCutKeyInit();
            ChangeKJQ();
            PriceModeChange();
            EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs() { ClientType = _clientType });
            NotifyControlFocusHandler("ParamUpdate");
        }

        /// <summary>
        /// Returns true when the form is not valid; callers abort on true. A missing group or
        /// account list fails before the base checks and is only logged.
        /// </summary>
        public override bool ValidateControl()
        {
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

        /// <summary>
        /// Recalculates all account quantities. A pending _notCalc consumes this one call, and
        /// _copyNotCalc blocks calls while a copy is in progress. The work itself is queued on the
        /// plugin's work dispatcher, so it runs after this method returns and reads the state
        /// current at that time.
        /// </summary>
        public override void DoCalcQty()
        {
            if (_notCalc)
            {
                _notCalc = false;
                return;
            }
            if (_copyNotCalc)
            {
                return;
            }

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (AccountViewModel == null || AccountViewModel.Accounts == null)
                {
                    return;
                }
                // Within the queued work, the check boxes are reset, _calcParam is refreshed and
                // the totals and custom column updated before any account is calculated, because
                // the per-account calculation reads them.
                AccountViewModel.ReSetAllCheckBox();
                GetCalcParam();
                UpdateTotalAvailable();
                InitCustomFieldDisplay();
                // Allocation type 10 (fixed order) uses the grouped, order-dependent calculation;
                // every other type calculates each account on its own.
                if (_calcParam.AllotTypeInfo?.Qty_type == 10)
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
                        // BuyDir and SellDir codes are passed with 0 when nothing is selected.
                        Model.CentralizedTradeCalculateQty(item, _calcParam, BuyDir?.Qty_type ?? 0, SellDir?.Qty_type ?? 0);
                    }
                    // When any selected account has a positive quantity, the strategy sub-order
                    // limits are taken from those accounts. The single-order maximum is the sum of
                    // each SubOrderQty rounded down to hundreds, so 250 and 1,030 give 200 + 1,000
                    // = 1,200, and it is saved to the system config on each such recalculation.
                    var calcelay = AccountViewModel.Accounts.Where(o => o.IsSelect && o.CalcOrderQty.GetValueOrDefault() > 0).ToList();
                    if (calcelay.Any())
                    {
                        StrategyParamModel.SingleMaxQty = calcelay.Sum(o => (int)(o.SubOrderQty / 100) * 100);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.ConfigSys, "SingleMaxQty", StrategyParamModel.SingleMaxQty);
                        ConfigCenter.Instance.SaveConfig(ConfigType.ConfigSys);
                        StrategyParamModel.SubOrderQryMin = calcelay.Min(o => o.SubOrderQryMin);
                        StrategyParamModel.SubOrderQryMax = calcelay.Max(o => o.SubOrderQryMax);
                        StrategyParamModel.SubOrderAmountMin = calcelay.Min(o => o.SubOrderAmountMin);
                        StrategyParamModel.SubOrderAmountMax = calcelay.Max(o => o.SubOrderAmountMax);
                    }
                }
                if (IsShowRegistTips)
                {
                    IsShowRegistTips = false;
                }
                AccountViewModel.MaxUseMinAmtVisible = _calcParam.MaxUseMinAmtVisible;
                AccountViewModel.MaxUseMinAmtClashStr = _calcParam.MaxUseMinAmtClashStr;
                var sumOrderQty = AccountViewModel.SumOrderQty();
                // Remaining-quantity handling runs only when RemainAutoDel is on and a price is
                // set.
                if (_localConfig.RemainAutoDel && _calcParam.Price != 0)
                {
                    if (Model.CalcEnable(sumOrderQty, AccountViewModel.Accounts.Where(p => p.IsSelect), _calcParam))
                    {
                        // calculate sum order qty.
                        AccountViewModel.SumOrderQty();
                    }
                }
                // The displayed quantities are refreshed, the multi-account trade values computed,
                // and then the grid aggregates updated, in that order because each step reads the
                // previous one's results.
                AccountViewModel.SetViewQty();
                Model.MultiTradeCalculateParam(AccountViewModel.Accounts, _calcParam);
                UpdateAggregates(gridView, PluginID, AccountViewModel);
            });
        }

        /// <summary>
        /// Fixed-order allocation. Every account's calculated fields are reset and its price set,
        /// then the accounts are calculated group by group from _calcParam.SqrAcco, each one seeing
        /// the signed quantity of the others in its group. Any exception raised inside is caught
        /// and discarded, so DoCalcQty carries on to the aggregates afterwards.
        /// </summary>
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
                // Returns the names of accounts that have no position in the order; they are
                // reported through the message log on the UI dispatcher without stopping the
                // calculation.
                string[] tiplist = _calcParam.SetSqrAccountsInfo(AccountViewModel.Accounts,Dir);
                if (tiplist != null && tiplist.Length > 0)
                {
                    AccountViewModel.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageLogCenter.Instance.AddErrorMessage($"{string.Join(",", tiplist) + "账户未完成分配顺序,请分配后再进行操作"}", 0);
                    }));
                    
                }
                if (AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count > 0)
                {
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.CalcOrderQty = 0;
                        item.CalcRemarkInfo = string.Empty;
                        // Direction 3 is shown to the account as 1; other directions are copied
                        // unchanged.
                        item.Direction = _calcParam.Dir == 3 ? 1 : _calcParam.Dir;
                        item.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                        item.OtherExchQty = 0;
                        // The change flag is turned off while QtyParameter is zeroed and turned
                        // back on afterwards, so resetting the parameter is not treated as a user
                        // edit.
                        item.m_IsNeedChangeQtyParameter = false;
                        item.QtyParameter = 0;
                        item.m_IsNeedChangeQtyParameter = true;
                        item.OrderPrice = _calcParam.Price;
                        var price = _calcParam.Price;
                        // With no price on a command, a limit is derived from the last price:
                        // TARGET uses it as is, BUY adds the account's ratio and any other
                        // direction subtracts it. For example, last 10 and ratio 0.02 give 10.2 to
                        // buy and 9.8 to sell. Outside stock types 21–49 (or for type 27) the
                        // result is capped at the upper limit for buys and raised to the lower
                        // limit for sells when those limits are non-zero.
                        if (_calcParam.IsCommand && _calcParam.Price <= 0)
                        {
                            price = _calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.TARGET ? _calcParam.LastPrice : _calcParam.Dir == Direction.BUY ? (1 + item.CommNoLimitPriceRatio) * _calcParam.LastPrice : (1 - item.CommNoLimitPriceRatio) * _calcParam.LastPrice;
                            if (_calcParam.Stockcode == null || _calcParam.Stockcode.StockType < 21 || _calcParam.Stockcode.StockType > 49 || _calcParam.Stockcode.StockType == 27)
                            {
                                if (_calcParam.Dir == Direction.BUY && _calcParam.RealTimeData != null && _calcParam.RealTimeData.UpperLimitPrice != 0)
                                {
                                    price = Math.Min(price, _calcParam.RealTimeData.UpperLimitPrice);
                                }
                                else if (_calcParam.Dir == Direction.SELL && _calcParam.RealTimeData != null && _calcParam.RealTimeData.LowerLimitPrice != 0)
                                {
                                    price = Math.Max(price, _calcParam.RealTimeData.LowerLimitPrice);
                                }
                            }
                        }
                        item.CommActualLimitPrice = price;
                        item.AllAMT = _calcParam.AllAMT;
                        item.OrderAmt = 0;
                        item.OtherExchOrderAmt = 0;
                        item.ExchangeNo = _calcParam.Stockcode == null ? 1 : _calcParam.Stockcode.ExchangeNo;
                        item.OrderOtyMinUnit = _calcParam.MinUnit;
                        item.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                        item.CalcRemarkInfo = "";
                        // Selected accounts start with a zero-quantity remark, and unselected ones
                        // keep the empty remark.
                        if (item.IsSelect)
                        {
                            item.CalcRemarkInfo = item.ProductName + "-" + item.ExchGroupName + "计算订单数量为0";
                        }
                    }
                    if (_calcParam.SqrAcco != null && _calcParam.SqrAcco.Count > 0)
                    {
                        Model.IfRegistMaxPriceLimit = false;
                        Model.IfRegistMinPriceLimit = false;
                        Model.RegistLimitMaxPrice = 0;
                        Model.RegistLimitMinPrice = 0;
                        // For each account in a group, the quantities of the other members
                        // (different asset account or exchange group) are summed and signed by the
                        // first other member's dir: + for 1, − otherwise. For example, others of
                        // 300 and 200 give 500 when that dir is 1 and −500 otherwise. The sum and
                        // the group go to the calculation.
                        foreach (var item in _calcParam.SqrAcco)
                        {
                            var accounts = item.Value;
                            if (accounts != null && accounts.Count() > 0)
                            {
                                foreach (var account_item in accounts)
                                {
                                    var m = accounts.Where(p => p.AssetAccoNo != account_item.AssetAccoNo || p.ExchGroupNo != account_item.ExchGroupNo);
                                    long selectOrderQty = 0;
                                    if (m != null && m.Count() > 0)
                                    {
                                        var dir = m.FirstOrDefault().dir == 1 ? 1 : -1;
                                        var sumQty = m.Sum(o => o.CalcOrderQty);
                                        selectOrderQty = (long)(sumQty * dir);
                                    }

                                    Model.CentralizedTradeCalculateQty(account_item, _calcParam, BuyDir?.Qty_type ?? 0, SellDir?.Qty_type ?? 0, selectOrderQty, accounts);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Adds nothing to the base handling.
        /// </summary>
        public override void OnPriceChanged(bool isChanged, double value)
        {
            base.OnPriceChanged(isChanged, value);
        }

        /// <summary>
        /// Runs a trial risk check on the calculated quantities and shows the results. On
        /// confirmation, with ExchangeRiskReOrder enabled, flagged rows can cap the total quantity;
        /// the flagged accounts are then scaled down, the remainder redistributed, and the check
        /// run again recursively. Otherwise the order is placed through DoOK with FromRisk set, so
        /// DoOK does not loop back here. At least one selected account needs a positive calculated
        /// quantity.
        /// </summary>
        public override void DoRiskCalc()
        {
            if (AccountViewModel.Accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0).Count() <= 0)
            {
                Alert("试算数量为0！");
                return;
            }
            GetCalcParam();
            var mutiflag = CommomDC.Ins.GetBizBatchNo(BizNoType.MutiCount);
            var xxx = Model.GetMultiRiskInfos(AccountViewModel.Accounts.ToArray(), mutiflag, _calcParam, BuyDir?.Qty_type ?? 0, SellDir?.Qty_type ?? 0);
            RiskModel.ShowCommandInfoRsps(xxx, mutiflag, 1, true, true, _localConfig.ExchangeRiskReOrder);
            var result = ShowDialog<MultiRiskCalcView>(RiskModel, null);
            if (result == true)
            {
                if (_localConfig.ExchangeRiskReOrder)
                {
                    if (RiskModel.ResultDataList != null)
                    {
                        // Only rows with risk action "4" and trade risk flag 1 restrict the
                        // quantity; the smallest risk_return_qty among them becomes the allowed
                        // total, held in the variable named price.
                        var dataList = RiskModel.ResultDataList.Where(o => o.risk_rule_action == "4" && o.trade_risk_flag == 1);
                        if (dataList != null && dataList.Count() > 0)
                        {
                            var price = dataList.Select(o => o.risk_return_qty).Min();
                            var ffff = new List<AccountItem>();
                            // dir ends up holding the Direction of the last account in the list,
                            // and it decides whether the remainder is added by amount (1) or by
                            // position.
                            int dir = 0;
                            foreach (var item in AccountViewModel.Accounts)
                            {
                                dir = item.Direction;
                                if (dataList.FirstOrDefault(o => o.exch_group_no == item.ExchGroupNo && o.asset_acco_no == item.AssetAccoNo && o.pd_no == item.PdNo) != null)
                                {
                                    ffff.Add(item);
                                }
                            }
                            // Each flagged account is scaled by allowed/current and rounded down
                            // to whole lots. For example, an allowed total of 1,000 against 700
                            // and 800: the ratio 0.667 gives 466.7, which becomes 400, and 533.3,
                            // which becomes 500. The new sum is 900, so 100 remains to distribute.
                            var alixx = ffff.Sum(o => o.OrderQty).Value;
                            var miuUnit = _calcParam.MinUnit == 0 ? 100 : _calcParam.MinUnit;
                            var ratio = price / alixx;
                            foreach (var item in ffff)
                            {
                                item.OrderQty = (long)(ratio * item.OrderQty.Value) / miuUnit * miuUnit;
                            }
                            alixx = ffff.Sum(p => p.OrderQty).Value;
                            var yuxiao = (long)(price - alixx) / miuUnit * miuUnit;
                            // If the chosen account has no room, the amount added is 0 and the
                            // shortfall does not shrink. In that case the loop stops.
                            while (yuxiao >= miuUnit)
                            {
                                if (dir == 1)
                                {
                                    // For buys the account with the most room (ReferAvailable
                                    // minus OrderAmt) is chosen, and its capacity in lots is its
                                    // CommandAvailable minus OrderAmt divided by the price, capped
                                    // at the remainder.
                                    var account = AccountViewModel.Accounts.OrderByDescending(o => o.AccountInfo.ReferAvailable - o.OrderAmt).FirstOrDefault();
                                    if (account != null)
                                    {
                                        var orderamon = (long)((account.AccountInfo.CommandAvailable - account.OrderAmt) / _calcParam.Price) / miuUnit * miuUnit;
                                        if (orderamon > yuxiao)
                                        {
                                            orderamon = yuxiao;
                                        }
                                        if (orderamon <= 0)
                                        {
                                            break;
                                        }
                                        account.OrderQty += orderamon;
                                        yuxiao -= orderamon;
                                    }
                                }
                                else
                                {
                                    // For sells the account with the most unordered position is
                                    // chosen, and up to the remaining quantity is added to it.
                                    var account = AccountViewModel.Accounts.OrderByDescending(o => o.StockPositionInfo.CommandAvailableQty - o.OrderQty.Value).FirstOrDefault();
                                    if (account != null)
                                    {
                                        var aaa = (long)(account.StockPositionInfo.CommandAvailableQty - account.OrderQty.Value);
                                        if (aaa > yuxiao)
                                        {
                                            aaa = yuxiao;
                                        }
                                        if (aaa <= 0)
                                        {
                                            break;
                                        }
                                        account.OrderQty += aaa;
                                        yuxiao -= aaa;
                                    }
                                }
                            }
                            // Re-runs the trial check with the adjusted quantities, opening the
                            // risk dialog again; the order is placed only from that later
                            // confirmation.
                            DoRiskCalc();
                            return;
                        }
                    }
                }
                // FromRisk is raised only around DoOK so that DoOK does not start another risk
                // check, and it is lowered again right after.
                FromRisk = true;
                DoOK();
                FromRisk = false;
            }
        }

        /// <summary>
        /// Places the order. The order button is disabled during the attempt and re-enabled on
        /// every exit path. With BeforOrderDoRisk set and not already coming from the risk dialog,
        /// control goes to DoRiskCalc, which calls back here with FromRisk set. Unallocated
        /// accounts are checked and the form validated before DoOrder.
        /// </summary>
        public override void DoOK()
        {
            IsOrderEnable = false;
            LogHelper.Logger.Debug("多账户交易下单开始");
            if (!FromRisk && _localConfig.BeforOrderDoRisk)
            {
                DoRiskCalc();
                IsOrderEnable = true;
                return;
            }
            CheckUnSqrAcco();
            if (ValidateControl())
            {
                IsOrderEnable = true;
                return;
            }
            DoOrder();
            IsOrderEnable = true;
        }

        /// <summary>
        /// Generates and confirms the commands. For an arithmetic strategy, CheckStrategy validates
        /// it and fills strategyInfos. A failure with a message aborts with an alert, while a
        /// failure without a message continues. Commands are built for all accounts under a new
        /// order batch number with the buy/sell credit directions, then passed to the risk model
        /// for confirmation.
        /// </summary>
        public override void DoOrder()
        {
            base.DoOrder();
            if (StrategyParamModel != null && StrategyParamModel.IsCanDoArithmeticTrade && StrategyParamModel.IsArithmeticTrade)
            {
                var errorMsg = string.Empty;
                strategyInfos = new List<StrategyInfo>();
                if (!StrategyParamModel.CheckStrategy(FromRisk, AccountViewModel.Accounts.ToList(), _calcParam, ref errorMsg, ref strategyInfos))
                {
                    if (!string.IsNullOrWhiteSpace(errorMsg))
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            Alert(errorMsg);
                        }));
                        IsOrderEnable = true;
                        return;
                    }
                }
            }
            else
            {
                strategyInfos = null;
            }

            var commandInfoRspList = new List<StockCommandInfoRsp>();

            long remainQty = 0;
            int remainCount = 0;
            var commandInfoRsps = Model.GenerationMutilCommand(ref remainQty, ref remainCount, CommomDC.Ins.GetBizBatchNo(BizNoType.Order)
                , AccountViewModel.Accounts.ToList(), _calcParam, ConfigType.Centralized, "", strategyInfos, BuyDir?.Qty_type ?? 0, SellDir?.Qty_type ?? 0);

            commandInfoRspList.AddRange(commandInfoRsps);
            RiskModel.CommandrConfirm(commandInfoRspList, AccountViewModel.Accounts, _calcParam, remainQty, FromRisk, (ConfigType)1004, false);

            DoAfterOrder();
        }

        /// <summary>
        /// Builds a JSON summary of the group id, direction name, quantity type, volume, allocation
        /// and price; GetCalcParam stores it as AccoConcatInfo.
        /// </summary>
        private string GetAccoConcatInfo()
        {
            // Volume and Price are read with .Value, so either one being null would throw here.
            // With no account group selected, an empty string is returned.
            return AccountViewModel.AccountGroupInfo == null ? "" : WELVAVEX.Client.Commom.Helper.JSONHelper.CommandParamToJSONStringForCopyCommInfo(AccountViewModel.AccountGroupInfo.GroupID.ToString(), _calcParam.DirName, QtyTypeInfo.Name_type, Volume.Value, AllotTypeInfo.Name_type, Price.Value);
        }

        /// <summary>
        /// OrderPriceMode becomes 1016 only for arithmetic trading whose broker has strategy
        /// company number 1016, and 0 otherwise. PriceMode follows the price_model config when the
        /// price type's Price_type is 1 and is true for any other price type.
        /// </summary>
        public void PriceModeChange()
        {
            if (StrategyParamModel != null && StrategyParamModel.IsArithmeticTrade && StrategyParamModel.StrategyExecBroker != null && StrategyParamModel.StrategyExecBroker.strategy_co_no == 1016)
            {
                OrderPriceMode = 1016;
            }
            else
            {
                OrderPriceMode = 0;
            }
            if (PriceTypeInfo.Price_type == 1)
            {
                PriceMode = ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true);
            }
            else
            {
                PriceMode = true;
            }
        }


        /// <summary>
        /// Re-evaluates the price mode, because it depends on the selected strategy broker.
        /// </summary>
        public void OnStrategyExecBrokerChanged(WELVAVEX.Client.DataCenter.Model.StrategyBrokerInfoModel Strategy)
        {
            PriceModeChange();
        }

        /// <summary>
        /// Joins the selected accounts as product-exchange group-asset account, each followed by
        /// "+", so two selections give "P1-G1-A1+P2-G2-A2+" with a trailing plus. No selection
        /// gives an empty string.
        /// </summary>
        public string ToSelectedAccountsString()
        {
            string value = string.Empty;
            foreach (var item in AccountViewModel.Accounts)
            {
                if (item.IsSelect)
                {
                    value += (item.AccountInfo.ProductNo + "-" + item.AccountInfo.ExchGroupNo + "-" + item.AccountInfo.AssetAccoNo + "+");
                }
            }

            return value;
        }
        /// <summary>
        /// Stop-work handler: saves the account model, the config and the view config, then
        /// detaches the strategy and account handlers. It does not call UnSubscribe, so the pub/sub
        /// subscriptions stay in place.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            AccountViewModel.UnInit();
            SaveConfig(_configType);
            SaveViewConfig(_viewConfigType);

            StrategyParamModel.OnOrderTypeChanged -= OnOrderTypeChanged;
            StrategyParamModel.OnPriceTypeChanged -= OnStrategyPriceTypeChanged;
            StrategyParamModel.OnNeedCalcQty -= DoCalcQty;
            StrategyParamModel.OnLockParamChanged -= OnStrategyParamLockChanged;
            AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged -= OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged -= OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged -= OnPosiOrCapitalChanged;
        }

        //F5刷新
        public override void F5Refresh()
        {
            // Capital and positions are re-queried before the base refresh runs.
            Model.QueryCapital();
            Model.QueryPosition();
            base.F5Refresh();
        }

        /// <summary>
        /// Teardown: pub/sub subscriptions are removed first so no event arrives while the account
        /// model is shut down and the configs are saved; the strategy and account handlers are
        /// detached last.
        /// </summary>
        public override void UnInit()
        {
            UnSubscribe();
            AccountViewModel.UnInit();
            SaveViewConfig(_viewConfigType);
            SaveConfig(_configType);
            StrategyParamModel.OnOrderTypeChanged -= OnOrderTypeChanged;
            StrategyParamModel.OnPriceTypeChanged -= OnStrategyPriceTypeChanged;
            StrategyParamModel.OnNeedCalcQty -= DoCalcQty;
            StrategyParamModel.OnLockParamChanged -= OnStrategyParamLockChanged;
            AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged -= OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged -= OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged -= OnPosiOrCapitalChanged;
        }

        /// <summary>
        /// Quick-quantity slots 6–10, in addition to the base class's slots 1–5. ChangeKJQ fills
        /// them from shortcut values 21–35 depending on the direction, and SetVolumByCheck reads
        /// them by index.
        /// </summary>
        public double KJQty6; //shortcutvalue 21
        public double KJQty7;
        public double KJQty8;
        public double KJQty9;
        public double KJQty10;

        /// <summary>
        /// Button captions for slots 6–10: the rounded value, plus "%" unless the matching
        /// ShortCutType flag is set.
        /// </summary>
        private string _kJQty6_Content;
        public string KJQty6_Content
        {
            get
            {
                return _kJQty6_Content;
            }
            set
            {
                SetProperty(ref _kJQty6_Content, value);
            }
        }

        private string _kJQty7_Content;
        public string KJQty7_Content
        {
            get
            {
                return _kJQty7_Content;
            }
            set
            {
                SetProperty(ref _kJQty7_Content, value);
            }
        }

        private string _kJQty8_Content;
        public string KJQty8_Content
        {
            get
            {
                return _kJQty8_Content;
            }
            set
            {
                SetProperty(ref _kJQty8_Content, value);
            }
        }

        private string _kJQty9_Content;
        public string KJQty9_Content
        {
            get
            {
                return _kJQty9_Content;
            }
            set
            {
                SetProperty(ref _kJQty9_Content, value);
            }
        }

        private string _kJQty10_Content;
        public string KJQty10_Content
        {
            get
            {
                return _kJQty10_Content;
            }
            set
            {
                SetProperty(ref _kJQty10_Content, value);
            }
        }

        /// <summary>
        /// Highlight state of quick-quantity button 6; ChangeKJQ and UnSelectedShortCuts clear all
        /// ten together.
        /// </summary>
        private bool _isSelectKJQ6;
        public bool IsSelectKJQ6
        {
            get
            {
                return _isSelectKJQ6;
            }
            set
            {
                SetProperty(ref _isSelectKJQ6, value);
            }
        }

        private bool _isSelectKJQ7;
        public bool IsSelectKJQ7
        {
            get
            {
                return _isSelectKJQ7;
            }
            set
            {
                SetProperty(ref _isSelectKJQ7, value);
            }
        }

        private bool _isSelectKJQ8;
        public bool IsSelectKJQ8
        {
            get
            {
                return _isSelectKJQ8;
            }
            set
            {
                SetProperty(ref _isSelectKJQ8, value);
            }
        }

        private bool _isSelectKJQ9;
        public bool IsSelectKJQ9
        {
            get
            {
                return _isSelectKJQ9;
            }
            set
            {
                SetProperty(ref _isSelectKJQ9, value);
            }
        }

        private bool _isSelectKJQ10;
        public bool IsSelectKJQ10
        {
            get
            {
                return _isSelectKJQ10;
            }
            set
            {
                SetProperty(ref _isSelectKJQ10, value);
            }
        }

        /// <summary>
        /// Loads the ten quick-quantity values and captions. Without per-direction shortcuts, slots
        /// 1–5 and 6–10 use values 1–5 and 21–25. With them, buy uses 1–5 and 21–25, sell 6–10 and
        /// 26–30, and aim ratio 11–15 and 31–35; with no direction selected no value is assigned
        /// here. All highlights are cleared.
        /// </summary>
        protected override void ChangeKJQ()
        {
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


            IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = IsSelectKJQ6 = IsSelectKJQ7 = IsSelectKJQ8 = IsSelectKJQ9 = IsSelectKJQ10 = false;
            // Captions use ShortCutType1–5 and 21–25 whatever the direction. For example, value 50
            // with its flag false reads "50%", and with the flag true "50".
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

        /// <summary>
        /// isShortCutSetVolume is true only inside SetVolumByCheck, so highlights are kept while
        /// that method sets Volume and are cleared on any other call.
        /// </summary>
        public override void UnSelectedShortCuts()
        {
            if (!isShortCutSetVolume)
            {
                IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = IsSelectKJQ6 = IsSelectKJQ7 = IsSelectKJQ8 = IsSelectKJQ9 = IsSelectKJQ10 = false;
            }
        }

        /// <summary>
        /// Sets Volume from quick-quantity slot index (0–9; others throw from the array). The slot
        /// value is read as a percentage, so 50 gives 0.5. Percentage-style quantity types get 100
        /// × 0.5 = 50. Type 1 buys use available amount × 0.5 / (price × rate), so 1,000,000 at
        /// price 10 and rate 1 give 50,000. Type 6 leaves Volume unchanged. Nothing happens when
        /// validation fails.
        /// </summary>
        public override void SetVolumByCheck(int index)
        {
            if (ValidateControl())
            {
                return;
            }
            GetCalcParam();
            _oldIndex = index;

            var arr = new double[] { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5, KJQty6, KJQty7, KJQty8, KJQty9, KJQty10 };
            _currentDenominator = arr[index] / 100;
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
                case 15:
                case 16:
                case 17:
                case 22:
                case 23:
                case 27:
                    Volume = 100 * _currentDenominator;
                    break;
                case 1:
                    if (IsSelectBuy)
                    {
                        // The rate is looked up for today's date in yyyyMMdd form and the stock's
                        // exchange and currency; the unit price falls back to the last price when
                        // AllAMT is not positive.
                        var rate = HKRateDC.Ins.GetRate(HKRateType.IndexFuturesMargin, int.Parse(DateTime.Now.ToString("yyyyMMdd")),
                                                                 null, _calcParam.Stockcode.ExchangeNo, 0, _calcParam.Stockcode.CurrencyType,false);
                        if (_calcParam.AllAMT > 0)
                        {
                            Volume = AvailableAmtTotal * _currentDenominator / (_calcParam.AllAMT * rate);
                        }
                        else
                        {
                            Volume = AvailableAmtTotal * _currentDenominator / (_calcParam.LastPrice * rate);
                        }
                    }
                    else
                    {
                        Volume = AvailableQtyTotal * _currentDenominator;
                    }
                    break;
                // Type 2 works in units of 10,000: a buy takes available amount / 10,000 × ratio,
                // so 1,000,000 at 0.5 gives 50. A sell converts available quantity × price × rate
                // the same way, using the last price when AllAMT is near zero.
                case 2:
                    {
                        if (IsSelectBuy)
                        {
                            Volume = AvailableAmtTotal / 10000 * _currentDenominator;
                        }
                        else
                        {
                            var rate = HKRateDC.Ins.GetRate((HKRateType)3, int.Parse(DateTime.Now.ToString("yyyyMMdd")),
                                                                 null, _calcParam.Stockcode.ExchangeNo, 0, _calcParam.Stockcode.CurrencyType, false);
                            if (_calcParam.AllAMT > 0.000001)
                            {
                                Volume = AvailableQtyTotal * (_calcParam.AllAMT * rate) * _currentDenominator / 10000;
                            }
                            else
                            {
                                Volume = AvailableQtyTotal * (_calcParam.LastPrice * rate) * _currentDenominator / 10000;
                            }
                        }
                        break;
                    }
                case 6:
                    break;

                default:
                    Volume = 100 * _currentDenominator;
                    break;
            }
            isShortCutSetVolume = false;
        }

        /// <summary>
        /// When PriceMode is off and a quote, stock and price type exist, the price is derived from
        /// the selected quote level. If that level is not positive the last price is used. The
        /// result is shifted by FloatRatio percent, upwards when buying and downwards otherwise,
        /// and rounded to the stock's precision; for example 10.00 with ratio 1 gives 10.10 to buy
        /// and 9.90 to sell. Non-bonds are clamped to the daily limits. Each account's position
        /// also gets the last price.
        /// </summary>
        protected override double GetPriceByGearSelected()
        {
            if (RealTimeData != null && SelectedContractCode != null && !PriceMode && PriceType != null)
            {
                double ratio = FloatRatio == null ? 0 : (double)FloatRatio;
                var price = RealTimeData.GetPrice(false, true, PriceType.ParamTag, PriceType.ParamTag);
                foreach (var item in AccountViewModel.Accounts)
                {
                    item.StockPositionInfo.SetLastPrice(RealTimeData.LastPrice);
                }
                if (price <= 0)
                {
                    price = RealTimeData.LastPrice;
                }
                var p = Math.Round(price * (1 + (IsSelectBuy ? 1 : -1) * ratio / 100), SelectedContractCode.Precision);
                if (_calcParam.Stockcode.IsBond)
                {
                    Price = p;
                    return (double)Price;
                }
                else
                {
                    Price = Math.Min(Math.Max(p, RealTimeData.LowerLimitPrice), RealTimeData.UpperLimitPrice);
                    return (double)Price;
                }
            }
            return (double)Price;
        }

        /// <summary>
        /// A change of allocation type always triggers a recalculation after the base handling.
        /// </summary>
        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            base.OnAllotTypeChanged(isChanged, value);
            DoCalcQty();
        }

        #region 全选

        /// <summary>
        /// Ticks or unticks all accounts, then recalculates and re-verifies asset-change settings,
        /// as an individual selection change does.
        /// </summary>
        public void SetAllCheck(bool? isChecked)
        {
            AccountViewModel.SetAllCheck(isChecked);
            DoCalcQty();
            VerifyChangeConfig();
        }

        #endregion
        /// <summary>
        /// Passes the grid's filtered rows to the account model as a new collection and
        /// recalculates. A row that is not an AccountItem becomes a null entry through the as cast.
        /// </summary>
        public void SetFilterAccount(Telerik.Windows.Data.DataItemCollection items)
        {
            ObservableCollection<AccountItem> accounts = new ObservableCollection<AccountItem>();
            foreach (var item in items)
            {
                var model = item as AccountItem;
                accounts.Add(model);
            }
            AccountViewModel.SetOppsetAccount(accounts);
            DoCalcQty();
        }
        /// <summary>
        /// Publishes the chosen combo for command-mode listeners; a null selection is sent as " ",
        /// the same code the none entry uses in CombPosiChanged.
        /// </summary>
        public override void OnSelectComboInfoChanged(bool isChanged, StockGroupUnitModel value)
        {
            EventAggregator.GetEvent<PubSubEvent<SelectMultiStockComboInfoEventArgs>>().Publish(new SelectMultiStockComboInfoEventArgs()
            {
                IsCommand = true,
                ComboCode = value == null ? " " : value.ComboCode,
            });
        }

        #region 集中委托信息通知
        /// <summary>
        /// Publishes the direction as 1 for buy, 2 for sell and 0 for any other mode (such as aim
        /// ratio), tagged with this client type.
        /// </summary>
        public void SetShowOrderInfos()
        {
            EventAggregator.GetEvent<PubSubEvent<OrderDirChangedEventArgs>>().Publish(new OrderDirChangedEventArgs
            {
                OrderDir = IsSelectBuy ? 1 : (IsSelectSell ? 2 : 0),
                ClientType = _clientType
            });
        }
        #endregion


        /// <summary>
        /// After the base handling, the account model is told the stock code (0 when none) and the
        /// new quantity type. Asset-change mode is switched on only for quantity type 27.
        /// </summary>
        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            base.OnQtyTypeChanged(isChanged, qtytype);
            AccountViewModel.SetCodeInfo(SelectedContractCode == null ? 0 : SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);
            AccountViewModel.IsAssetChange = qtytype?.Qty_type == 27;
        }

        /// <summary>
        /// Only for quantity type 27 with a loaded account list, the asset-change settings of the
        /// selected accounts' products are verified. The check is posted to the dispatcher and does
        /// not run inline.
        /// </summary>
        public override void VerifyChangeConfig()
        {
            if (QtyTypeInfo == null || QtyTypeInfo.Qty_type != 27 || AccountViewModel.Accounts == null)
            {
                return;
            }

            Dispatcher.BeginInvoke(new Action(() =>
              {
                  ProductAssetChangeDC.Ins.VerifyChangeConfig(AccountViewModel.Accounts.Where(o => o.IsSelect).Select(o => o.PdNo));
              }
            ));
        }
    }
}
