/*
 * Drives a multi-account order entry panel. Init builds the account grid model and the strategy,
 * split and split-levels parameter models, and hooks their events and the pub/sub events, so that
 * most later changes end in DoCalcQty. DoCalcQty queues a pass on the work dispatcher that
 * refreshes the shared _calcParam through GetCalcParam and GetAggregateData, then has Model
 * compute each row's quantity, going through DoCalcQtyInSqr when the allot code is 10. DoOK sends
 * orders, passing through DoRiskCalc's dialog first when configured, and DoOrder picks the
 * algorithmic, split, split-levels or plain route. UnInit and ForceToSave detach handlers and save
 * config.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.Util;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter.DC;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.SetParamDlg;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public partial class MulitOrderViewModel : TradeBaseViewModel
    {
        #region 字段/属性

        /// <summary>
        /// Shared calculator that GetCalcParam hands to _calcParam.Model when that slot is empty.
        /// Init replaces it with a fresh instance. Its registration price limit fields are reset on
        /// each code change and on each plain DoCalcQty pass, and IfCanOrder reads them afterwards.
        /// </summary>
        private TradeBaseModel Model = new TradeBaseModel();
        /// <summary>
        /// Holds the risk results that DoRiskCalc shows in its dialog, and confirms plain orders in
        /// DoOrder. GetCalcParam assigns it to _calcParam only when that slot is still empty.
        /// </summary>
        private RiskModel RiskModel = new RiskModel(ConfigType.None);
        /// <summary>
        /// Token returned by the combination data subscription in Subscribe. UnSubscribe needs it
        /// because that subscription is removed by token, not by handler.
        /// </summary>
        SubscriptionToken CombSubscriToken;
        private Key hotKeyID;
        /// <summary>
        /// While false, double-click position events are ignored by DoUpdateBySelectedPosition, so
        /// the account ticks and direction are left untouched.
        /// </summary>
        public bool SubPositionEvent = true;
        /// <summary>
        /// 自定义显示项目（已经预处理了，只出要显示的文字，不需要显示的文字为空）
        /// </summary>
        private string _CustomDisplay;
        public string CustomDisplay
        {
            get { return _CustomDisplay; }
            set
            {
                SetProperty(ref _CustomDisplay, value, "CustomDisplay");
            }
        }
        /// <summary>
        /// 自定义显示项目单位前的符号
        /// </summary>
        private string _CustomDisplayFlag;
        public string CustomDisplayFlag
        {
            get { return _CustomDisplayFlag; }
            set
            {
                SetProperty(ref _CustomDisplayFlag, value, "CustomDisplayFlag");
            }
        }
        /// <summary>
        /// 自定义显示项目单位
        /// </summary>
        private string _CustomDisplayUnit;
        public string CustomDisplayUnit
        {
            get { return _CustomDisplayUnit; }
            set
            {
                SetProperty(ref _CustomDisplayUnit, value, "CustomDisplayUnit");
            }
        }
        /// <summary>
        /// 策略参数
        /// </summary>
        private StrategyParamModel _StrategyParamModel;
        public StrategyParamModel StrategyParamModel
        {
            get { return _StrategyParamModel; }
            set
            {
                SetProperty(ref _StrategyParamModel, value, "StrategyParamModel");
            }
        }

        /// <summary>
        /// 拆单策略参数
        /// </summary>
        private SplitOrderParamModel _SplitOrderParamModel;
        /// <summary>
        /// Created in Init. DoOrder uses its split orders ahead of the split-levels model whenever
        /// IsDoSplitOrder is set.
        /// </summary>
        public SplitOrderParamModel SplitOrderParamModel
        {
            get { return _SplitOrderParamModel; }
            set
            {
                SetProperty(ref _SplitOrderParamModel, value, "SplitOrderParamModel");
            }
        }

        private SplitLevelsOrderParamViewModel _SplitLevelsOrderParamModel;
        public SplitLevelsOrderParamViewModel SplitLevelsOrderParamModel
        {
            get { return _SplitLevelsOrderParamModel; }
            set
            {
                SetProperty(ref _SplitLevelsOrderParamModel, value, "SplitLevelsOrderParamModel");
            }
        }

        /// <summary>
        /// 账户显示
        /// </summary>
        private MultiAccountViewModel _AccountViewModel;
        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set
            {
                SetProperty(ref _AccountViewModel, value, "AccountViewModel");
            }
        }
        /// <summary>
        /// 条件单ViewModel
        /// </summary>
        private PreOrderViewModel preOrderViewModel = new PreOrderViewModel();
        /// <summary>
        /// Receives the filtered rows and _calcParam from DoPreOrderOK when a conditional order is
        /// sent.
        /// </summary>
        public PreOrderViewModel PreOrderViewModel
        {
            get { return preOrderViewModel; }
            set
            {
                SetProperty(ref preOrderViewModel, value, "PreOrderViewModel");
            }
        }


        /// <summary>
        /// Set by PriceModeChange together with PriceInputMode. It is one of the conditions
        /// GetPriceByGearSelected needs before it recomputes the price from quotation data.
        /// </summary>
        private bool _priceTypeMode = false;

        public bool PriceTypeMode
        {
            get { return _priceTypeMode; }
            set
            {
                SetProperty(ref _priceTypeMode, value, "PriceTypeMode");
            }
        }

        /// <summary>
        /// Set by PriceModeChange. When false, GetCalcParam copies PriceType and FloatRatio into
        /// _calcParam.
        /// </summary>
        private bool _priceInputMode = false;

        public bool PriceInputMode
        {
            get { return _priceInputMode; }
            set
            {
                SetProperty(ref _priceInputMode, value, "PriceInputMode");
            }
        }

        /// <summary>
        /// Made visible by OnQtyTypeChanged only for the two qty types that align to a base product
        /// by net assets.
        /// </summary>
        private Visibility _baseProdVisi = Visibility.Collapsed;

        public Visibility BaseProdVisi
        {
            get { return _baseProdVisi; }
            set
            {
                SetProperty(ref _baseProdVisi, value, "BaseProdVisi");
            }
        }

        /// <summary>
        /// Rebuilt in Init and on account group change, with one entry per product. Each entry
        /// carries the product number in its Qty_type slot.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _baseProdInfos
          = new ObservableCollection<OrderQtyTypeInfo>();

        public ObservableCollection<OrderQtyTypeInfo> BaseProdInfos
        {
            get { return _baseProdInfos; }
            set
            {
                SetProperty(ref _baseProdInfos, value, "BaseProdInfos");
            }
        }

        private OrderQtyTypeInfo _baseProdInfo = null;
        public OrderQtyTypeInfo BaseProdInfo
        {
            get { return _baseProdInfo; }
            set
            {
                SetProperty(ref _baseProdInfo, value, "BaseProdInfo");

                // Before _calcParam exists, only the selection is stored. Once it exists, BaseAcco
                // becomes the first account whose PdNo equals the chosen entry's Qty_type, or null
                // when there is none. This read of AccountViewModel.Accounts means the account
                // model must exist whenever a non-null value is assigned.
                if (_calcParam != null)
                {
                    if (BaseProdInfo == null)
                        _calcParam.BaseAcco = null;
                    else
                    {
                        var selectedAccounts = this.AccountViewModel.Accounts
                            .FirstOrDefault(o => o.PdNo == BaseProdInfo.Qty_type);
                        if (selectedAccounts != null)
                            _calcParam.BaseAcco = selectedAccounts;
                        else
                            _calcParam.BaseAcco = null;
                    }
                }
                // Every assignment triggers a recalculation, including the ones in Init and
                // OnAccountGroupInfoChanged.
                DoCalcQty();
            }
        }

        #endregion

        /// <summary>
        /// Built lazily on the first read of OKPreOrderCommand and reused after that.
        /// </summary>
        ICommand okPreOrderCommand;
        /// <summary>
        /// 条件单OK弹出窗口
        /// </summary>
        public ICommand OKPreOrderCommand
        {
            get
            {
                if (okPreOrderCommand == null)
                    okPreOrderCommand = new DelegateCommand(DoPreOrderOK);
                return okPreOrderCommand;
            }
        }

        /// <summary>
        /// Opens the capital sync confirmation for the selected rows, with one entry per asset
        /// account. For example, three selected rows sharing two AssetAccoNo values give two
        /// entries, each built from the first row met for that asset account. With no row selected,
        /// it only alerts.
        /// </summary>
        public void DoSyncCapit()
        {
            if (AccountViewModel.Accounts.Count(p => p.IsSelect) == 0)
            {
                this.Alert("请勾选需同步的账户！");
                return;
            }
            List<CapitSyncInfo> da = new List<CapitSyncInfo>();
            foreach (AccountItem account in AccountViewModel.Accounts.Where(p => p.IsSelect))
            {
                if (da.FirstOrDefault(o => o.AssetAccoNo == account.AssetAccoNo) == null)
                {
                    CapitSyncInfo p = new CapitSyncInfo(account.AccountInfo);
                    da.Add(p);
                }
            }
            var vm = new CapitSyncConfirmDlgViewModel();
            vm.ShowConfirm(da);
            ShowDialog<CapitSyncConfirmDlgView>(vm, null);
        }

        /// <summary>
        /// Same flow as DoSyncCapit, but it builds position sync entries and opens the position
        /// sync confirmation dialog.
        /// </summary>
        public void DoSyncPosi()
        {
            if (AccountViewModel.Accounts.Count(p => p.IsSelect) == 0)
            {
                this.Alert("请勾选需同步的账户！");
                return;
            }
            List<PosiSyncInfo> da = new List<PosiSyncInfo>();
            foreach (AccountItem account in AccountViewModel.Accounts.Where(p => p.IsSelect))
            {
                if (da.FirstOrDefault(o => o.AssetAccoNo == account.AssetAccoNo) == null)
                {
                    PosiSyncInfo p = new PosiSyncInfo(account.AccountInfo);
                    da.Add(p);
                }
            }
            var vm = new PosiSyncConfirmDlgViewModel();
            vm.ShowConfirm(da);
            ShowDialog<PosiSyncConfirmDlgView>(vm, null);
        }

        /// <summary>
        /// Config type used for the window title. SetGridNameGridView switches it to the F1 or F2
        /// title type before Init hands it to the base Init.
        /// </summary>
        WELVAVEX.Client.DataCenter.ConfigType configtypeForTitle = ConfigType.multiOrderInputViewAccF1;
        /// <summary>
        /// The constructor fixes only the client type and config type; everything else waits for
        /// Init.
        /// </summary>
        public MulitOrderViewModel()
        {
            _clientType = ClientType.MulitOrder;
            _configType = ConfigType.multiOrderInputViewAccF1;

        }

        /// <summary>
        /// Order matters here. Subscriptions come first, then the grid name and title type, then
        /// the base Init with that title type. Only after that is the account model created,
        /// because its parameters read _localConfig and GridName. GroupID, the parameter models and
        /// their event hooks follow. BaseProdInfo is set after the account model exists because its
        /// setter reads the rows and calls DoCalcQty.
        /// </summary>
        public void Init(RadGridView gridview, Key hotKeyID, int modelCount)
        {
            this.modelCount = modelCount;
            Subscribe();
            SetGridNameGridView(hotKeyID, gridview);
            Init(_configType, false, false, configtypeForTitle);
            // Direction is passed as 1 when IsSelectBuy is set and 2 otherwise. The default group
            // name falls back to an empty string when no local config is loaded.
            AccountViewModel = new MultiAccountViewModel(new AccountViewParam()
            {
                Config = _localConfig,
                ClientType = _clientType,
                Direction = IsSelectBuy ? 1 : 2,
                AccountTypeList = new List<int>() { 1, 5 },
                AccountGroupTypeList = new List<int>() { 1, 3 },
                GridName = GridName,
                GridView = gridView,
                SubCapital = true,
                SubExchGroup = true,
                SubAccount = true,
                SubPosi = true,
                SubPd = true,
                DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : ""
            });
            GroupID = AccountViewModel.AccountGroupInfo.GroupID;
            Model = new TradeBaseModel();
            // The number passed here is the one OnStrategyParamLockChanged compares against. A
            // lock change raised by this model therefore replaces _localConfig.
            StrategyParamModel = new StrategyParamModel(_localConfig, false, 11002020, _clientType);
            StrategyParamModel.OnOrderTypeChanged += OnOrderTypeChanged;
            StrategyParamModel.OnPriceTypeChanged += OnStrategyPriceTypeChanged;
            StrategyParamModel.OnNeedCalcQty += DoCalcQty;
            StrategyParamModel.OnLockParamChanged += OnStrategyParamLockChanged;
            StrategyParamModel.OnStrategyExecBrokerChanged += OnStrategyExecBrokerChanged;
            StrategyParamModel.OnAdvancedSettingsChange += OnAdvancedSettingsChange;
            SplitOrderParamModel = new SplitOrderParamModel(_localConfig, ButtonStyle);
            SplitLevelsOrderParamModel = new SplitLevelsOrderParamViewModel();

            AccountViewModel.OnAccountGroupsInfoChanged += OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged += OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged += OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged += OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged += OnPosiOrCapitalChanged;
            AccountViewModel.ControlFocusEvent += NotifyControlFocusHandler;
            AccountViewModel.SetGridName(GridName, gridview);

            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            // Adds one base-product entry per distinct PdNo among the loaded rows, named after the
            // first row of that product. For example, five rows across two products give two
            // entries, and the first one becomes BaseProdInfo.
            foreach (var group in AccountViewModel.Accounts.GroupBy(o => o.PdNo))
            {
                BaseProdInfos.Add(new OrderQtyTypeInfo(group.First().ProductName, group.First().PdNo));
            }
            BaseProdInfo = BaseProdInfos.FirstOrDefault();

            // Split, split-levels and price type controls follow global config only for normal
            // trading; for strategy trading all three are hidden. OnOrderTypeChanged applies the
            // same rule later whenever the trade kind switches.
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
            // Direction, price mode, price type and the custom column are applied last, because
            // each of them reads the parameter models, the price type list or the account rows
            // created above.
            SetDefaultDir(_localConfig.Dir);
            PriceModeChange();
            InitPriceType();
            InitCustomFieldDisplay();
        }

        //根据是否补充目标参数重写quantype数据
        protected override void  QtyTypeInfosInit()
        {
 	        List<OrderQtyTypeInfo> newlist = new List<OrderQtyTypeInfo>();
             if (IsAimRatio)
             {
                 newlist.Add(new OrderQtyTypeInfo("交易组昨日净值比例", 8));
                 newlist.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
                 newlist.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));
                 newlist.Add(new OrderQtyTypeInfo("产品净值比例", 11));
                 newlist.Add(new OrderQtyTypeInfo("目标市值", 13));
                 newlist.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
                 newlist.Add(new OrderQtyTypeInfo("绝对数量", 1));
                 newlist.Add(new OrderQtyTypeInfo("绝对金额", 2));
                 newlist.Add(new OrderQtyTypeInfo("期初资产比例", 15));
                 newlist.Add(new OrderQtyTypeInfo("产品期初资产比例", 16));
                 newlist.Add(new OrderQtyTypeInfo("交易组总资产比例", 17));
                 newlist.Add(new OrderQtyTypeInfo("产品总资产比例", 19));
                 newlist.Add(new OrderQtyTypeInfo("产品持仓市值占比", 22));
                 if (_isHK)
                     newlist.Add(new OrderQtyTypeInfo("产品净值比例（港股通）", 21));
                 newlist.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
             }
             else
             {
 	            newlist.Add(new OrderQtyTypeInfo("绝对数量", 1));
 	            newlist.Add(new OrderQtyTypeInfo("绝对金额", 2));
                 newlist.Add(new OrderQtyTypeInfo("交易组昨日净值比例", 8));
                 newlist.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
                 newlist.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));
                 newlist.Add(new OrderQtyTypeInfo("持仓比例", 4));
                 newlist.Add(new OrderQtyTypeInfo("可用比例", 5));
                 if (IsSelectBuy)
                     newlist.Add(new OrderQtyTypeInfo("预留金额", 6));
                 if (IsSelectSell)
                 {
                     newlist.Add(new OrderQtyTypeInfo("预留数量", 6));
                     newlist.Add(new OrderQtyTypeInfo("期初持仓预留比例", 12));
                 }
                 newlist.Add(new OrderQtyTypeInfo("期初数量比例", 7));
                 newlist.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
                 newlist.Add(new OrderQtyTypeInfo("产品净值比例", 11));
                 newlist.Add(new OrderQtyTypeInfo("期初资产比例", 15));
                 newlist.Add(new OrderQtyTypeInfo("产品期初资产比例", 16));
                 newlist.Add(new OrderQtyTypeInfo("交易组总资产比例", 17));
                 newlist.Add(new OrderQtyTypeInfo("产品总资产比例", 19));
                 newlist.Add(new OrderQtyTypeInfo("期初可用比例", 23));
                 newlist.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
                 newlist.Add(new OrderQtyTypeInfo("输入数量按产品净资产向基准产品对齐", 31));
                 newlist.Add(new OrderQtyTypeInfo("输入金额按产品净资产向基准产品对齐", 32));
 	         }

             newlist = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetVaildList(newlist);
             this.QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(newlist);
        }

        #region 自定义显示项

        /// <summary>
        /// 初始化自定义显示项目
        /// </summary>
        private void InitCustomFieldDisplay()
        {
            string cus = null;

            // When the current qty type is one of the codes listed below, the custom column shows
            // the matching value from DealCustomDisplayItem. Any other type falls back to the
            // CustomDisplayItem config value. A missing _calcParam or QtyTypeInfo gives null,
            // which is not in the list.
            string qtyname = _calcParam?.QtyTypeInfo?.Qty_type.ToString();
            if (new List<string>() { "8", "9", "10", "4", "7", "11", "15", "16", "17", "19", "23", "27", }.Contains(qtyname))
            {
                cus = qtyname;
            }
            else
            {
                cus = ConfigCenter.Instance.GetConfigStr(this._configType, "CustomDisplayItem");
            }
            DealCustomDisplayItem(cus);
        }
        /// <summary>
        /// 当自定义显示项目修改后，更新自定义项目
        /// </summary>
        /// <param name="obj"></param>
        private void OnCustomDisplayItemChanged(CustomDisplayItemChangedEventArgs args)
        {
            InitCustomFieldDisplay();
        }
        /// <summary>
        /// 处理自定义显示项目内容
        /// </summary>
        /// <param name="cus"></param>
        private void DealCustomDisplayItem(string cus)
        {
            // The money symbol and unit are set first as defaults; the quantity cases 4 and 7, and
            // the non-buy branch of 23, blank them. Every loaded row gets a formatted string,
            // whether selected or not. N2 gives two decimals with the current culture's group
            // separators (1234567.891 becomes 1,234,567.89 with comma grouping), and N0 rounds to
            // a whole number.
            CustomDisplayFlag = "￥";
            CustomDisplayUnit = "元";
            switch (cus)
            {
                case "8":
                    CustomDisplay = "交易组昨日净值";
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.BeginNAV.ToString("N2");
                    break;
                case "9":
                    CustomDisplay = "交易组昨日估值净值";
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.BeginEvaluNAVAsset.ToString("N2");
                    break;
                case "10":
                    CustomDisplay = "产品昨日估值净值";
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.ProductBeginEvaluNAVAsset.ToString("N2");
                    break;
                case "4":
                    CustomDisplay = "持仓数量";
                    CustomDisplayFlag = string.Empty;
                    CustomDisplayUnit = string.Empty;
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = account.StockPositionInfo.CurrentQty.ToString("N0");
                    break;
                case "7":
                    CustomDisplay = "期初数量";
                    CustomDisplayFlag = string.Empty;
                    CustomDisplayUnit = string.Empty;
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = account.StockPositionInfo.BeginQty.ToString("N0");
                    break;
                case "11":
                    CustomDisplay = "产品净值";
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.ProductNAV.ToString("N2");
                    break;
                case "15":
                    CustomDisplay = "期初资产";
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.FirstAsset.ToString("N2");
                    break;
                case "16":
                    CustomDisplay = "产品期初资产";
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.ProductFirstAsset.ToString("N2");
                    break;
                case "17":
                    CustomDisplay = "交易组总资产";
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.AllAsset.ToString("N2");
                    break;
                case "19":
                    CustomDisplay = "产品总资产";
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.PdAllAsset.ToString("N2");
                    break;
                case "23":
                    CustomDisplay = "期初可用";
                    // Case 23 refreshes _calcParam first, because the value comes from
                    // Model.GetBeginAvailable for the current direction. A buy shows it as a money
                    // amount with two decimals; any other direction shows a whole-number quantity
                    // with no symbol or unit.
                    GetCalcParam();
                    var fmt = "N2";
                    if (WELVAVEX.Client.Commom.Extensions.Direction.BUY != _calcParam.Dir)
                    {
                        CustomDisplayFlag = string.Empty;
                        CustomDisplayUnit = string.Empty;
                        fmt = "N0";
                    }
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = Model.GetBeginAvailable(account, _calcParam).ToString(fmt);
                    break;
                case "27":
                    CustomDisplay = "产品调整资产";
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = ProductAssetChangeDC.Ins.GetChangeValueByProductNo(account.PdNo).ToString("N2");
                    break;
                // Any code without a case, including null or an empty config value, shows the same
                // BeginEvaluNAVAsset field as case 9, under a shorter label.
                default:
                    CustomDisplay = "昨日估值净值";
                    foreach (AccountItem account in AccountViewModel.Accounts)
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.BeginEvaluNAVAsset.ToString("N2");
                    break;
            }
        }
        #endregion

        #region 事件订阅
        /// <summary>
        /// Each subscription made here has a matching removal in UnSubscribe. A handler added here
        /// must also be removed there, so that UnInit detaches it.
        /// </summary>
        protected override void Subscribe()
        {
            CombSubscriToken = DataChangedHelper.Subscribe<CombInfoData>(FilterData.None, CombPosiChanged);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Subscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(OnSysParamChanged);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Subscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<CopySumOrderDoOrderEventArgs>>().Subscribe(CopyFromSumOrder);
            EventAggregator.GetEvent<PubSubEvent<CopySumStrategyDoOrderEventArgs>>().Subscribe(CopyFromSumStrategy);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>().Subscribe(OnAccountSetChanged);
            EventAggregator.GetEvent<PubSubEvent<CustomDisplayItemChangedEventArgs>>().Subscribe(OnCustomDisplayItemChanged);
        }

        /// <summary>
        /// Called first by UnInit. ForceToSave does not call it.
        /// </summary>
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
        }

        /// <summary>
        /// Rebuilds the combination selection after combination data changes. The current combo
        /// code is captured first, as a single space when nothing is selected. The update then runs
        /// synchronously on the UI dispatcher. The same code is reselected if it is still listed;
        /// otherwise the first entry is used.
        /// </summary>
        public void CombPosiChanged(DataChangedEventArgs<CombInfoData> combDatas)
        {
            string combocode = SelectComboInfo == null ? " " : SelectComboInfo.ComboCode;
            var allmodel = new StockGroupUnitModel();
            allmodel.CombName = "无";
            allmodel.ComboCode = " ";
            allmodel.IsAll = true;
            Dispatcher.Invoke(() =>
            {
                // The "all" entry is inserted at the top when the list does not already have one.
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
        /// Split visibility follows the incoming system parameters only in normal trading. Price
        /// type visibility is re-read from config only when no code is selected, or when its
        /// StockType is outside 21 to 49 or equals 27. Codes inside that range keep their current
        /// visibility.
        /// </summary>
        private void OnSysParamChanged(SysParamSetArg sysparam)
        {
            if (StrategyParamModel.IsNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = sysparam.IsShowSplitOrderParam;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = sysparam.IsShowSplitLevelsOrderParam;
                if (SelectedContractCode == null || SelectedContractCode.StockType < 21 ||
                    SelectedContractCode.StockType > 49 || SelectedContractCode.StockType == 27)
                {
                    IsPriceTypeVisiable = ConfigCenter.Instance.GetConfigBool(ConfigType.SysParam, "IsCheckOrderPriceType", false);
                }
            }
            // Option strategy and fair trade settings are refreshed in both normal and strategy
            // trading.
            StrategyParamModel.SetOptionStrategy();
            StrategyParamModel.SetFairTradeType();
        }
        #endregion

        #region 点击持仓行情加载事件处理
        /// <summary>
        ///  双击持仓行情刷新
        /// </summary>
        /// <param name="args"></param>
        private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            // Only events for this client type are handled, and only while SubPositionEvent is on
            // and an account group is loaded.
            if (args == null || args.ClientType != this._clientType ||  !SubPositionEvent) return;

            if (AccountViewModel.AccountGroupInfo == null) return;

            // For selection by code, with neither direction nor qty type locked, the form switches
            // to sell with qty type 5 and volume 100. _notCalc is raised around these assignments
            // so that a DoCalcQty call reached during them returns early. The flag is lowered
            // afterwards either way.
            if(args.IsCheckByCode)
            {
                _notCalc = true;
                if(!IsLockDir && !IsLockQtyType)
                {
                    IsSelectSell = true;
                    QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == 5);
                    Volume = 100;
                }
                _notCalc = false;
            }

            // SelectedContractCode is replaced only when the lookup finds the code. Otherwise the
            // previous code stays, and the ticking below runs against it.
            var data = DC.CodeDC.Ins.FastFindFirst(args.StockCodeNo);
            if (data != null)
                SelectedContractCode = data.CodeInfo;
            if (SelectedContractCode != null)
            {
                // Each loaded row is ticked only if it holds the selected code under the same
                // product, exchange group and asset account. For combination events the holding
                // must also be in the selected combo, so SelectComboInfo must be non-null here.
                // Otherwise an ordinary position with InvestType 1 is required.
                foreach (AccountItem item in AccountViewModel.Accounts)
                {
                    if (args.IsCombo)
                    {
                        var combpodata = PosiDC.Ins.CombPosi.AllData().FirstOrDefault(p =>
                            p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo &&
                            p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo &&
                            p.codeNo == SelectedContractCode.CodeNo && p.Account.Product.No == item.AccountInfo.ProductNo &&
                            p.CombCode == SelectComboInfo.ComboCode);
                        if (combpodata != null)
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
                        var posidata = PosiDC.Ins.StockPosi.AllData().FirstOrDefault(p =>
                             p.Account != null && p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo &&
                            p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo &&
                            p.codeNo == SelectedContractCode.CodeNo && p.Account.Product.No == item.AccountInfo.ProductNo && p.InvestType == 1);
                        if (posidata != null)
                        {
                            item.SetIsSelect(true);
                        }
                        else
                        {
                            item.SetIsSelect(false);
                        }
                    }
                }

                // With direction unlocked, a form already on sell is recalculated directly.
                // Otherwise only IsSelectSell is set here, and DoCalcQty is not called directly.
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
        /// 持仓刷新时让持仓行情显示连接字符
        /// </summary>
        /// <param name="args"></param>
        private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
        {
            // Ignores events for other client types, and events that arrive before Init has
            // created AccountViewModel.
            if (args == null || args.ClientType != this._clientType || this.AccountViewModel == null)
            {
                return;
            }
            this.AccountViewModel.HoldLinkDisplay();
        }

        /// <summary>
        /// 从订单汇总处复制订单信息
        /// </summary>
        /// <param name="obj"></param>
        void CopyFromSumOrder(CopySumOrderDoOrderEventArgs args)
        {
            // Refills the form from an order summary row. Normal trading is forced before the code
            // lookup, and an unknown code returns before _copyNotCalc is raised. The flag makes
            // every DoCalcQty reached while fields are being set return early, and one full
            // calculation runs at the end.
            if (args == null || args.ClientType != this._clientType) return;

            var data = DC.CodeDC.Ins.FastFindFirst(args.ExchangeNo, args.StockCode);
            StrategyParamModel.IsNomalTrade = true;
            if (data == null) return;
            _copyNotCalc = true;
            SelectedContractCode = data.CodeInfo;
            _autoPrice = false;

            // OrderDir 1 maps to buy, 2 to sell, 3 to target buy, 4 to target sell and 5 to plain
            // target. The other flags are cleared before the chosen one is set. Any other value
            // leaves the direction flags unchanged.
            switch (args.OrderDir)
            {
                case 1:
                    IsAimRatioBuy = IsAimRatioSell = IsAimRatio = IsSelectSell = false;
                    IsSelectBuy = true;
                    break;
                case 2:
                    IsAimRatioBuy = IsAimRatioSell = IsAimRatio = IsSelectBuy = false;
                    IsSelectSell = true;
                    break;
                case 3:
                    IsAimRatioSell = false;
                    IsSelectBuy = IsSelectSell = false;
                    IsAimRatio = true;
                    IsAimRatioBuy = true;
                    break;
                case 4:
                    IsAimRatioBuy = false;
                    IsSelectBuy = IsSelectSell = false;
                    IsAimRatio = true;
                    IsAimRatioSell = true;
                    break;
                case 5:
                    IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectSell = IsSelectBuy = false;
                    IsAimRatio = true;
                    break;
            }
            // With is_clear_order_price set, the price becomes 0. With is_five_price_type set, the
            // price comes from the latest quotation at the configured five_price_type level,
            // falling back to the copied price when no quotation is returned. Otherwise the copied
            // price is used as is.
            if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_clear_order_price", false))
            {
                if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_five_price_type", false))
                {
                    Price = args.OrderPrice;
                }
                else
                {
                    var data1 = DC.QuotationDC.Instance.GetLastQuotationData(SelectedContractCode.CodeNo, 5000);
                    if (data1 != null)
                        Price = ContractCodeCenter.GetQutationPriceByPriceType(ConfigCenter.Instance
                            .GetConfigInt(_configType, "five_price_type", 0),
                            data1.stockData, args.ExchangeNo);
                    else
                        Price = args.OrderPrice;
                }
            }
            else
            {
                Price = 0;
            }

            //复制账户组
            AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);
            // Rows of the copied group are ticked only if an order of the copied batch matches
            // their product, exchange group and asset account. All other rows are unticked.
            if (AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count() > 0)
            {
                var orders = DC.OrderDC.Secu.FindAll(o => o.BatchNo == args.OrderBatchNo);
                foreach (var accountItem in AccountViewModel.Accounts)
                {
                    if (orders.FirstOrDefault(o => o.ProductNo == accountItem.PdNo
                        && o.ExchGroupNo == accountItem.ExchGroupNo && o.AssetAccoNo == accountItem.AssetAccoNo) != null)
                        accountItem.SetIsSelect(true);
                    else
                        accountItem.SetIsSelect(false);
                }
            }
            // If the group id is not found, the user is alerted, group 0 is chosen instead and all
            // its rows are ticked, so the copy still yields a selection.
            if (AccountViewModel.AccountGroupInfo == null)
            {
                this.Alert("未找到相应的账户组，请确认与订单相关的账户组是否存在！");
                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == 0);
                foreach (var accountItem in AccountViewModel.Accounts)
                {
                    accountItem.IsSelect = true;
                }
            }
            // Qty, allot and price types are matched by display name. A name that is no longer in
            // the list sets the type to null.
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);
            PriceTypeInfo = PriceTypeInfos.FirstOrDefault(o => o.Name_type == args.OrderPriceTypeInfo);

            AccountViewModel.GetTotalAccountCount();

            // With is_clear_num_parameter set, the copy keeps volume 0 instead of the copied
            // volume.
            if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_clear_num_parameter", false))
            {
                Volume = args.Volume;
            }
            else
            {
                Volume = 0;
            }
            // The guard is lowered just before the single recalculation, which itself runs later
            // on the work dispatcher.
            _copyNotCalc = false;
            DoCalcQty();
        }

        /// <summary>
        /// 从策略汇总处复制策略信息，再下达策略
        /// </summary>
        /// <param name="obj"></param>
        void CopyFromSumStrategy(CopySumStrategyDoOrderEventArgs args)
        {
            // Strategy counterpart of CopyFromSumOrder. It switches to algorithmic trading and
            // reads its settings from the F1 config type whatever _configType is. It also restores
            // the strategy parameters. Here _copyNotCalc is lowered before volume and the strategy
            // fields are set, and no final DoCalcQty is called.
            if (args == null || args.ClientType != this._clientType) return;

            var data = DC.CodeDC.Ins.FastFindFirst(args.ExchangeNo, args.StockCode);
            if (data == null) return;
            _copyNotCalc = true;
            SelectedContractCode = data.CodeInfo;

            StrategyParamModel.IsArithmeticTrade = true;
            _autoPrice = false;
            switch (args.OrderDir)
            {
                case 1:
                    IsAimRatioBuy = IsAimRatioSell = IsAimRatio = IsSelectSell = false;
                    IsSelectBuy = true;
                    break;
                case 2:
                    IsAimRatioBuy = IsAimRatioSell = IsAimRatio = IsSelectBuy = false;
                    IsSelectSell = true;
                    break;
                case 3:
                    IsAimRatioSell = false;
                    IsSelectBuy = IsSelectSell = false;
                    IsAimRatio = true;
                    IsAimRatioBuy = true;
                    break;
                case 4:
                    IsAimRatioBuy = false;
                    IsSelectBuy = IsSelectSell = false;
                    IsAimRatio = true;
                    IsAimRatioSell = true;
                    break;
                case 5:
                    IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectSell = IsSelectBuy = false;
                    IsAimRatio = true;
                    break;
            }

            // The price type is set before the price logic, because price type 1 makes the price
            // come from the quotation's level-0 price when a quotation exists.
            StrategyParamModel.PriceType = StrategyParamModel.PriceTypes.FirstOrDefault(o => o.Name_type == args.OrdTypeInfo);

            var marketData = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.CodeNo, SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode);
            if (!ConfigCenter.Instance.GetConfigBool(ConfigType.multiOrderInputViewAccF1, "is_clear_order_price", false))
            {
                if (!ConfigCenter.Instance.GetConfigBool(ConfigType.multiOrderInputViewAccF1, "is_five_price_type", false))
                {
                    if (StrategyParamModel.PriceType.Qty_type == 1 && marketData != null)
                        Price = ContractCodeCenter.GetQutationPriceByPriceType(0, marketData.stockData, args.ExchangeNo);
                    else
                        Price = args.OrderPrice;
                }
                else
                {
                    // five_price_type is read as a string and parsed with int.Parse, so that
                    // config value must hold an integer whenever is_five_price_type is on.
                    if (marketData != null)
                        Price = ContractCodeCenter.GetQutationPriceByPriceType(int.Parse(ConfigCenter.Instance.GetConfigStr(ConfigType.multiOrderInputViewAccF1, "five_price_type")), marketData.stockData, args.ExchangeNo);
                    else
                        Price = args.OrderPrice;
                }
            }
            else
            {
                Price = 0;
            }

            //复制账户组
            AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);
            if (AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count() > 0)
            {
                var orders = DC.StrategyDC.Ins.FindAll(o => o.BatchNo == args.StrategyBatchNo);
                foreach (var accountItem in AccountViewModel.Accounts)
                {
                    if (orders.FirstOrDefault(o => o.ProductNo == accountItem.PdNo
                        && o.ExchGroupNo == accountItem.ExchGroupNo && o.AssetAccoNo == accountItem.AssetAccoNo) != null)
                        accountItem.SetIsSelect(true);
                    else
                        accountItem.SetIsSelect(false);
                }
            }
            if (AccountViewModel.AccountGroupInfo == null)
            {
                this.Alert("未找到相应的账户组，请确认与订单相关的账户组是否存在！");
                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == 0);
                foreach (var accountItem in AccountViewModel.Accounts)
                {
                    accountItem.IsSelect = true;
                }
            }

            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);

            _copyNotCalc = false;
            AccountViewModel.GetTotalAccountCount();

            if (!ConfigCenter.Instance.GetConfigBool(ConfigType.multiOrderInputViewAccF1, "is_clear_num_parameter", false))
            {
                Volume = args.Volume;
            }
            else
            {
                Volume = 0;
            }

            StrategyParamModel.TimeTypeInfo = StrategyParamModel.TimeTypeInfos.FirstOrDefault(o => o.Name_type == args.TimeTypeInfo);

            StrategyParamModel.MinuteText = args.MinuteText;
            // Start and end times arrive as hhmmss strings. For example, "093000" is split into
            // 09, 30 and 00 and becomes 09:30:00. A string shorter than six characters, or one
            // with non-digits, makes Substring or int.Parse throw.
            StrategyParamModel.StartTimeSpan = new TimeSpan(int.Parse(args.StartTimeSpan.Substring(0, 2)),
                int.Parse(args.StartTimeSpan.Substring(2, 2)), int.Parse(args.StartTimeSpan.Substring(4, 2)));
            StrategyParamModel.EndTimeSpan = new TimeSpan(int.Parse(args.EndTimeSpan.Substring(0, 2)),
                int.Parse(args.EndTimeSpan.Substring(2, 2)), int.Parse(args.EndTimeSpan.Substring(4, 2)));

            // The strategy name sets the matching flag on StrategyParamModel. Both "vwap+" and
            // "VWAPPLUS" select VWAPPlus, and an unknown name leaves the strategy flags as they
            // were.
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
            // The price type is assigned again after the other strategy fields, by the same name
            // as before.
            StrategyParamModel.PriceType = StrategyParamModel.PriceTypes.FirstOrDefault(o => o.Name_type == args.OrdTypeInfo);
            StrategyParamModel.RelativeLimitPriceInfo = StrategyParamModel.RelativeLimitPriceInfos.FirstOrDefault(o => o.Name_type == args.RelativeLimitPriceInfo);
            StrategyParamModel.ChangeTypestringInfo = StrategyParamModel.ChangeTypestringInfos.FirstOrDefault(p => p.Name_type == args.ChangeTypestringInfo);
            // The change-type volume is copied only when the named entry was found.
            if (StrategyParamModel.ChangeTypestringInfo != null)
                StrategyParamModel.ChangeTypestringInfo.Volume = args.ChangeTypestringInfoVolume;
            StrategyParamModel.RaisingLimitInfo = StrategyParamModel.RaisingLimitInfos.FirstOrDefault(p => p.Name_type == args.RaisingLimitInfoNameType);
            StrategyParamModel.TargetDisplayQty = args.TargetDisplayQty;
        }

        #endregion

        #region 事件/方法

        /// <summary>
        /// Accepts a locked strategy config only from the menu number this view passed to
        /// StrategyParamModel in Init. Other menu numbers are ignored.
        /// </summary>
        private void OnStrategyParamLockChanged(SetupTemplateModel strategyConfig,int menuNo)
        {
            if(menuNo == 11002020)
                _localConfig = strategyConfig;
        }
        /// <summary>
        /// A selection change recalculates quantities, then checks product adjustment config for
        /// the selected products.
        /// </summary>
        private void OnAccountsSelectedChanged(List<AccountItem> accounts)
        {
            DoCalcQty();
            VerifyChangeConfig();
        }
        /// <summary>
        /// A position or capital change refreshes only the parameters and the available total;
        /// order quantities are not recomputed.
        /// </summary>
        private void OnPosiOrCapitalChanged()
        {
            GetCalcParam();
            UpdateTotalAvailable();
        }
        /// <summary>
        /// A parameter edited on one row is turned into that row's quantity by
        /// Model.ParamCalculateQty, and the row's shown quantity is then refreshed.
        /// </summary>
        private void OnAccountParamChanged(AccountItem account)
        {
            GetCalcParam();
            Model.ParamCalculateQty(account, _calcParam);
            account.SetViewQty();
        }
        /// <summary>
        /// The reverse direction: an edited row quantity is turned back into that row's parameter
        /// by Model.TradeCalculateParam.
        /// </summary>
        private void OnAccountOrderQtyChanged(AccountItem account, long qty)
        {
            GetCalcParam();
            Model.TradeCalculateParam(account, _calcParam);
        }
        /// <summary>
        /// On group change, GroupID and the base product list are rebuilt from the new rows. The
        /// allot type list is rebuilt, SetAllotType is given the previous allot code, and
        /// quantities are recalculated. AllotTypeInfo must be non-null when this runs.
        /// </summary>
        private void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            GroupID = accountGroup.GroupID;
            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            foreach (var group in AccountViewModel.Accounts.GroupBy(o => o.PdNo))
            {
                BaseProdInfos.Add(new OrderQtyTypeInfo(group.First().ProductName, group.First().PdNo));
            }
            BaseProdInfo = BaseProdInfos.FirstOrDefault();
            var pretype = AllotTypeInfo.Qty_type;
            AllotTypeInfosInit();
            SetAllotType(pretype);
            DoCalcQty();
        }
        /// <summary>
        /// Switching between normal and strategy trading rebuilds the qty type list and reapplies
        /// the current allot code. Normal trading restores the split controls from config, hides
        /// price type only for StockType 21 to 49 other than 27, and resets OrderPriceMode to 0.
        /// Strategy trading hides all three controls and selects the first price type.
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
                if (SelectedContractCode != null && SelectedContractCode.StockType >= 21 &&
                    SelectedContractCode.StockType <= 49 && SelectedContractCode.StockType != 27)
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
                PriceTypeInfo = PriceTypeInfos.FirstOrDefault();
            }
            DoCalcQty();
        }
        private void OnStrategyPriceTypeChanged(bool IsChanged)
        {
            DoCalcQty();
        }
        /// <summary>
        /// F2 selects the F2 grid name and title config. Any other key, F1 included, gets the F1
        /// pair.
        /// </summary>
        private void SetGridNameGridView(Key hotKeyID, RadGridView gridview)
        {
            this.hotKeyID = hotKeyID;
            if (hotKeyID == Key.F2)
            {
                SetGridName("MultiOrderInputViewAccF2");
                configtypeForTitle = ConfigType.multiOrderInputViewAccF2Title;
            }
            else
            {
                SetGridName("MultiOrderInputViewAccF1");
                configtypeForTitle = ConfigType.multiOrderInputViewAccF1Title;
            }
            gridView = gridview;

        }

        /// <summary>
        /// 条件单下达。
        /// </summary>
        /// <param name="obj"></param>
        private void DoPreOrderOK(object obj)
        {
            // _calcParam.Price is overwritten with the entered price and restored after
            // DoAfterOrder. Checks run in this order: permission; price when NeedPrice is true,
            // where anything below 0.000001 counts as missing; nonzero volume unless the direction
            // is target; then ValidateControl, where true means invalid. On a validation failure,
            // focus returns to the text box passed in.
            GetCalcParam();
            var tmpPrice = _calcParam.Price;
            _calcParam.Price = (double)Price;
            if (!ConfigDataCenter.IsPreOrder)
            {
                this.Alert("当前没有下达条件单的权限，请联系管理员开启！");
                return;
            }
            if (Price < 0.000001 && NeedPrice())
            {
                this.Alert("请输入" + _calcParam.PriceText + "！");
                return;
            }

            if (_calcParam.Volume == 0 && _calcParam.Dir != Direction.TARGET)
            {
                this.Alert("请输入数量参数！");
                return;
            }

            CheckUnSqrAcco();

            if (ValidateControl())
            {
                if (obj != null)
                    (obj as RadWatermarkTextBox).Focus();
                return;
            }

            // Rows whose OrderQty is exactly 0 are left out. Rows with a nonzero or null quantity
            // go to the conditional order model.
            PreOrderViewModel.DoPreOrderOK(obj, _calcParam, AccountViewModel.Accounts.Where(p => p.OrderQty != 0 || p.OrderQty == null).ToList());
            DoAfterOrder();
            _calcParam.Price = tmpPrice;
        }

        /// <summary>
        /// When DelegationQty is on, copies advanced sub-order limits onto every selected row.
        /// DelegationQtySelect decides whether the quantity bounds or the amount bounds are copied.
        /// A configured 0 keeps the row's current value: with SubOrderQryMax 0 and SubOrderQryMin
        /// 500, the max is unchanged and the min becomes 500.
        /// </summary>
        private void OnAdvancedSettingsChange(ConfigType configType)
        {
            var selectedAccounts = this.AccountViewModel.Accounts.Where(o => o.IsSelect && o.CalcOrderQty.GetValueOrDefault() > 0).ToList();
            if (ConfigCenter.Instance.GetConfigBool(configType, "DelegationQty", false))
            {
                var selectVal = ConfigCenter.Instance.GetConfigEnum(configType,
                        "DelegationQtySelect", DelegationQtyEnum.多账户组合保留一位小数);

                if (selectVal == DelegationQtyEnum.以数量为标准)
                {
                    var subOrderQryMax = ConfigCenter.Instance.GetConfigInt(configType, "SubOrderQryMax", 0);
                    var subOrderQryMin = ConfigCenter.Instance.GetConfigInt(configType, "SubOrderQryMin", 0);

                    foreach (var account in this.AccountViewModel.Accounts.Where(o=>o.IsSelect))
                    {
                        account.SubOrderQryMax = subOrderQryMax == 0 ? account.SubOrderQryMax : subOrderQryMax;
                        account.SubOrderQryMin = subOrderQryMin == 0 ? account.SubOrderQryMin : subOrderQryMin;
                    }
                }
                else if (selectVal == DelegationQtyEnum.以金额为标准)
                {
                    var subOrderAmountMax = ConfigCenter.Instance.GetConfigDecimal(configType, "SubOrderAmountMax", 0);
                    var subOrderAmountMin = ConfigCenter.Instance.GetConfigDecimal(configType, "SubOrderAmountMin", 0);

                    foreach (var account in this.AccountViewModel.Accounts.Where(o=>o.IsSelect))
                    {
                        account.SubOrderAmountMax = subOrderAmountMax == 0 ? account.SubOrderAmountMax : subOrderAmountMax;
                        account.SubOrderAmountMin = subOrderAmountMin == 0 ? account.SubOrderAmountMin : subOrderAmountMin;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the allot type with code 10 only for qty types 1, 2, 10, 11, 16, 19, 21, 22 and 27.
        /// DoCalcQty routes allot code 10 to DoCalcQtyInSqr.
        /// </summary>
        protected override List<OrderQtyTypeInfo> AccountsInitAllotTypes()
        {
            var newAllotTypes = base.AccountsInitAllotTypes();
            if (QtyTypeInfo != null && (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2 ||
                QtyTypeInfo.Qty_type == 10 || QtyTypeInfo.Qty_type == 11 || QtyTypeInfo.Qty_type == 16 ||
                QtyTypeInfo.Qty_type == 19 || QtyTypeInfo.Qty_type == 21 || QtyTypeInfo.Qty_type == 22 || QtyTypeInfo.Qty_type == 27))
            {
                newAllotTypes.Add(new OrderQtyTypeInfo("指定顺序", 10));
            }
            return newAllotTypes;
        }

        /// <summary>
        /// Recalculates only when the changed account setting is the one for the specified-order
        /// allotment.
        /// </summary>
        private void OnAccountSetChanged(SysParamAccountSetArg e)
        {
            if (e.OrderType == "账户分配-指定顺序")
            {
                DoCalcQty();
            }
        }
        /// <summary>
        /// On a new code, the rows get the code number (0 for none) with the current qty type, the
        /// strategy default times are set, and price type is hidden for bonds. Registration limits
        /// in Model are cleared on every call, before the base handler, so limits from the previous
        /// code are not carried over.
        /// </summary>
        protected override void  OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            if (isChanged)
            {
                AccountViewModel.SetCodeInfo(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);
                StrategyParamModel.SetStrategyDefaultTime(code);
                if (code != null && code.IsBond)
                    IsPriceTypeVisiable = false;
                else if (StrategyParamModel.IsNomalTrade)
                    IsPriceTypeVisiable = ConfigCenter.Instance.IsPriceTypeVisiable;
            }
            Model.RegistCallLimitMaxPrice = 0;
            Model.RegistCallLimitMinPrice = 0;
            Model.IfRegistMaxPriceLimit = false;
            Model.IfRegistMinPriceLimit = false;
            Model.RegistLimitMaxPrice = 0;
            Model.RegistLimitMinPrice = 0;
            // For the strategy broker named ldpassive01, the limit price is cleared, and so is the
            // float ratio when LDPassivePriceMode is on.
            if (StrategyParamModel?.StrategyExecBroker?.strategy_exec_broker == "ldpassive01")
            {
                StrategyParamModel.LimitPrice = null;
                if(LDPassivePriceMode)
                    FloatRatio = 0;
            }
            base.OnStockCodeChanged(isChanged, code);
            // The split models are updated after the base handler, and only when a real new code
            // was set.
            if (SplitOrderParamModel != null && code != null && isChanged)
            {
                SplitOrderParamModel.SetSplitLimitMaxQty(_calcParam);
            }

            if (SplitLevelsOrderParamModel != null && code != null && isChanged)
            {
              SplitLevelsOrderParamModel.SetStockCode(code);
            }
        }

        /// <summary>
        /// SplitOrderParamModel gets the direction before the base handler runs. The account grid
        /// direction and the split button style are applied after it, and the new direction is then
        /// published through SetShowOrderInfos.
        /// </summary>
        protected override void OnDirChanged(int dir)
        {
            if (SplitOrderParamModel != null)
            {
                SplitOrderParamModel.SetDir(dir);
            }

            base.OnDirChanged(dir);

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

        public override void OnPriceTypeChanged(bool isChanged, OrderPriceTypeInfo value)
        {
            base.OnPriceTypeChanged(isChanged, value);
            PriceModeChange();
        }
        /// <summary>
        /// After the base handling, each non-null quotation updates the real-time data stored in
        /// _calcParam, the split order model, the per-row strike volume and the strategy price
        /// decimals.
        /// </summary>
        public override void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice)
        {
            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
            if (marketData != null)
            {
                if (_calcParam != null) _calcParam.RealTimeData = marketData;
                SplitOrderParamModel.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice, 0);
                AccountViewModel.SetStrikeQty(marketData.Volumes);
                StrategyParamModel.QuotSetPriceDecimal(marketData);
            }
        }

        /// <summary>
        /// Refreshes the shared _calcParam after the base fills it, with PriceMode forced on before
        /// the base call. Model references are filled only where empty. For strategy trading with
        /// price type 1 and live data, the price becomes the last price, or the previous close when
        /// the last price is at most 0.001. The method always ends in GetAggregateData, so the
        /// totals follow the current selection.
        /// </summary>
        public override void GetCalcParam()
        {
            PriceMode = true;
            base.GetCalcParam();
            if (!PriceInputMode)
            {
                _calcParam.PriceType = PriceType;
                _calcParam.FloatRatio = FloatRatio;
            }
            _calcParam.ClientType = ClientType.MulitOrder;
            if (_calcParam.RiskModel == null)
                _calcParam.RiskModel = RiskModel;
            if (_calcParam.Model == null)
                _calcParam.Model = Model;
            if (_calcParam.StrategyParamModel == null)
                _calcParam.StrategyParamModel = StrategyParamModel;
            if (_calcParam.SplitOrderParamModel == null)
                _calcParam.SplitOrderParamModel = SplitOrderParamModel;
            if (_calcParam.SplitLevelsOrderParamModel == null)
              _calcParam.SplitLevelsOrderParamModel = SplitLevelsOrderParamModel;
            if (_calcParam.LocalConfig == null)
                _calcParam.LocalConfig = _localConfig;

            _calcParam.EqualDistribution = _localConfig.EqualDistribution;

            if (_calcParam.StrategyParamModel != null && !_calcParam.StrategyParamModel.IsNomalTrade &&
                _calcParam.StrategyParamModel.PriceType != null && _calcParam.StrategyParamModel.PriceType.Qty_type == 1 &&
                RealTimeData != null)
                _calcParam.Price = RealTimeData.LastPrice > 0.001 ? RealTimeData.LastPrice : RealTimeData.PrevClose;
            _calcParam.IsCommand = false;
            _calcParam.IsHK = false;
            _calcParam.IsArithmeticTrade = StrategyParamModel != null && StrategyParamModel.IsArithmeticTrade;
            _calcParam.IsSplitOrder = SplitOrderParamModel != null && SplitOrderParamModel.IsDoSplitOrder;
            _calcParam.IsSplitLevelsOrder = SplitLevelsOrderParamModel != null && SplitLevelsOrderParamModel.IsDoSplitLevelsOrder;
            _calcParam.NeedPrice = NeedPrice();
            _calcParam.SliceQuantity = StrategyParamModel == null ? 0 : StrategyParamModel.GetSliceQuantity();
            // Per-account parameters are built from the selected rows only. Without
            // AccountViewModel, an empty list is passed.
            var selectAccounts = this.AccountViewModel == null ? new List<AccountItem>()
                                 : this.AccountViewModel.Accounts.Where(p => p.IsSelect);
            if (selectAccounts != null)
            {
                GetAccountCalcParam(selectAccounts.ToList());
            }
            if (this.AccountViewModel != null)
            {
                this.AccountViewModel.MaxUseMinAmtVisible = Visibility.Collapsed;
                this.AccountViewModel.MaxUseMinAmtClashStr = "";
            }
            _calcParam.MaxUseMinAmtClashStr = "";
            _calcParam.MaxUseMinAmtVisible = Visibility.Collapsed;
            _calcParam.MaxUseMinAmtWarn = _localConfig.MaxUseMinAmtWarn;
            // Fixed operation-way codes, one for each order kind named by the property.
            _calcParam.OrderOperWay = "13";
            _calcParam.StrategyOperWay = "1013";
            _calcParam.PreOrderOperWay = "2013";
            _calcParam.PreStrategyOperWay = "3013";
            _calcParam.PriceText = PriceText;
            _calcParam.GroupID = GroupID;

            GetAggregateData();
        }
        #endregion

        #region AccountViewModel集合属性

        /// <summary>
        /// Copies account totals into _calcParam and derives TotalAvailableQty, rounded down to
        /// MinUnit (100 when there is no code or MinUnit is 0). For buy or target with a required
        /// price, it is the available amount divided by AllAMT: 100,000 / 30 = 3333, giving 3300;
        /// with no price entered it is 0. Without a required price, the amount is divided by the
        /// upper limit price instead: 50,000 / 11 = 4545, giving 4500. For sell, it is the total
        /// available sell quantity.
        /// </summary>
        public void GetAggregateData()
        {
            if (_calcParam == null) _calcParam = new CalcParam();
            if (this.AccountViewModel == null) return;
            var minUnit = SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit;
            minUnit = minUnit == 0 ? 100 : minUnit;
            _calcParam.TotalAccountCount = this.AccountViewModel.GetTotalAccountCount();
            _calcParam.TotalWeightRatio = this.AccountViewModel.TotalWeightRatio;
            _calcParam.TotalNAV = this.AccountViewModel.TotalNAV;
            _calcParam.TotalProductNAV = this.AccountViewModel.TotalProductNAV;
            // AvailableAmtTotal is updated in the same assignment.
            _calcParam.TotalAvailableAmt = AvailableAmtTotal = this.AccountViewModel.TotalAvailableAmt;
            _calcParam.TotalBeginPosiQty = this.AccountViewModel.TotalBeginPosiQty;
            _calcParam.TotalPosiQty = this.AccountViewModel.TotalPosiQty;
            _calcParam.TotalBeginAmt = this.AccountViewModel.TotalBeginAmt;
            if (IsSelectBuy || IsAimRatio)
            {
                if (NeedPrice())
                {
                    if (Price <= 0)
                        _calcParam.TotalAvailableQty = 0;
                    else
                        _calcParam.TotalAvailableQty = (long)((this.AccountViewModel.TotalAvailableAmt) / _calcParam.AllAMT) / minUnit * minUnit;
                }
                else if (RealTimeData != null)
                    _calcParam.TotalAvailableQty = RealTimeData.UpperLimitPrice > 0 ? (long)((_calcParam.TotalAvailableAmt) / RealTimeData.UpperLimitPrice) / minUnit * minUnit : 0;
            }
            else if (IsSelectSell)
            {
                _calcParam.TotalAvailableQty = this.AccountViewModel.TotalAvailableSellQty;
            }
        }
        /// <summary>
        /// Only copies the figure from GetAggregateData, so it must follow a GetCalcParam call to
        /// be current.
        /// </summary>
        private void UpdateTotalAvailable()
        {
            AvailableQtyTotal = _calcParam.TotalAvailableQty;
        }

        /// <summary>
        /// Selects a qty type by code. An unknown code, or a null list, leaves the current type in
        /// place.
        /// </summary>
        public void SetQuickQtyType(int qtyType)
        {
            if (QtyTypeInfos != null)
            {
                var item = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == qtyType);
                if (item != null)
                    QtyTypeInfo = item;

            }
        }

        /// <summary>
        /// Only a confirmed dialog reloads the view from the saved config.
        /// </summary>
        public override void DoSetParam()
        {
            var model = new StockMultOrderParamDlgViewModel();
            if (ShowDialog<StockMultOrderParamDlgView>(model) == true)
            {
                ReLoadViewByConfigChange();
            }
        }
        /// <summary>
        /// 根据设置中的参数进行que查询加载页面
        /// </summary>
        void ReLoadViewByConfigChange()
        {
            // Reloads config, then rebuilds target types, shortcut keys, shortcut quantities and
            // price modes. It then publishes a param-changed event for this client type and
            // finally sends the ParamUpdate focus notice.
            this.LoadConfig(_configType);
            TargetTypeInit();
            ShortCutKeyInit();
            ChangeKJQ();
            PriceModeChange();
            //数量类型下拉框子类型变化后加载设置文件中的数据
            EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish
                (
                    new OnParamChangedEventArgs()
                    {
                        ClientType = this._clientType

                    }
                );
            NotifyControlFocusHandler("ParamUpdate");
        }

        /// <summary>
        /// Returns true to mean the form is invalid, which is why DoOK and DoPreOrderOK stop on
        /// true. A missing group or row list is logged and blocks before the base checks run.
        /// </summary>
        public override bool ValidateControl()
        {
            if (AccountViewModel.AccountGroupInfo == null)
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug("账户组信息为空！");
                return true;
            }
            if (AccountViewModel.Accounts == null)
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug("账户显示为空！");
                return true;
            }

            return base.ValidateControl();
        }

        /// <summary>
        /// 计算每账户的数量
        /// </summary>
        public override void DoCalcQty()
        {
            // _notCalc skips exactly one call and clears itself. _copyNotCalc skips every call
            // until a copy handler lowers it.
            if (_notCalc)
            {
                _notCalc = false;
                return;
            }

            if (_copyNotCalc)
                return;

            // The work is queued on the plugin's work dispatcher, so callers return before
            // quantities are computed, and several quick changes queue several passes.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (AccountViewModel == null || AccountViewModel.Accounts == null)
                    return;
                // Each pass refreshes check boxes, _calcParam, the available total and the custom
                // column before any quantity is computed.
                AccountViewModel.ReSetAllCheckBox();
                GetCalcParam();
                UpdateTotalAvailable();
                InitCustomFieldDisplay();

                //现在账户分配完成，清空账户组注册制价格上下限
                if (_calcParam.AllotTypeInfo?.Qty_type == 10)
                {
                    // Allot code 10 uses the grouped calculation. The other branch clears the
                    // registration limits itself and then runs every loaded row, selected or not,
                    // through Model.TradeCalculateQty.
                    DoCalcQtyInSqr();
                }
                else
                {
                    Model.IfRegistMaxPriceLimit = false;
                    Model.IfRegistMinPriceLimit = false;
                    Model.RegistLimitMaxPrice = 0;
                    Model.RegistLimitMinPrice = 0;

                    foreach (AccountItem account in AccountViewModel.Accounts)
                    {
                        Model.TradeCalculateQty(account, _calcParam);
                    }

                    // Only rows that are selected with a positive computed quantity count here.
                    // SingleMaxQty is the sum of each SubOrderQty cut down to whole hundreds (250
                    // gives 200, 1999 gives 1900), and it is saved to system config on every pass.
                    // The sub-order bounds take the smallest minimum and the largest maximum
                    // across those rows.
                    var selectedAccounts = this.AccountViewModel.Accounts.Where(o => o.IsSelect && o.CalcOrderQty.GetValueOrDefault() > 0).ToList();
                    if (selectedAccounts.Any())
                    {
                        StrategyParamModel.SingleMaxQty = selectedAccounts.Sum(o => (int)(o.SubOrderQty / 100) * 100);
                        ConfigCenter.Instance.SetConfigInt(WELVAVEX.Client.DataCenter.ConfigType.SysParam, "SingleMaxQty", StrategyParamModel.SingleMaxQty);
                        ConfigCenter.Instance.SaveConfig(WELVAVEX.Client.DataCenter.ConfigType.SysParam);

                        StrategyParamModel.SubOrderQryMin = selectedAccounts.Min(o => o.SubOrderQryMin);
                        StrategyParamModel.SubOrderQryMax = selectedAccounts.Max(o => o.SubOrderQryMax);

                        StrategyParamModel.SubOrderAmountMin = selectedAccounts.Min(o => o.SubOrderAmountMin);
                        StrategyParamModel.SubOrderAmountMax = selectedAccounts.Max(o => o.SubOrderAmountMax);
                    }

                }
                // IsShowRegistTips requests one registration price check after this pass. It is
                // lowered first, so the check runs once.
                if (IsShowRegistTips)
                {
                    IsShowRegistTips = false;
                    IfCanOrder();
                }

                this.AccountViewModel.MaxUseMinAmtVisible = _calcParam.MaxUseMinAmtVisible;
                this.AccountViewModel.MaxUseMinAmtClashStr = _calcParam.MaxUseMinAmtClashStr;
                double OrderQtyTolal = this.AccountViewModel.SumOrderQty();

                //如果剩余数量自动清零，取完之后再次汇总
                if (_localConfig.RemainAutoDel && _calcParam.Price != 0)
                {
                    if (Model.CalcEnable(OrderQtyTolal, this.AccountViewModel.Accounts.Where(p => p.IsSelect), _calcParam))
                    {
                        this.AccountViewModel.SumOrderQty();
                    }
                }

                // Shown quantities, per-row parameters and grid aggregates are refreshed last, so
                // they reflect any adjustment made above.
                this.AccountViewModel.SetViewQty();
                Model.MultiTradeCalculateParam(this.AccountViewModel.Accounts, _calcParam);

                WELVAVEX.ClientPlugin.ViewModelBase.UpdateAggregates(gridView, PluginID, this.AccountViewModel);
            });
        }
        /// <summary>
        /// Quantity calculation for allot code 10. SetSqrAccountsInfo groups the rows and returns
        /// the rows still lacking an assigned order, which are logged on the UI thread. Every row
        /// is then reset to zero quantity and amounts, with a fresh direction (target becomes 1),
        /// price, min unit and exchange. Selected rows get a zero-quantity remark until their group
        /// overwrites it. Any exception is swallowed.
        /// </summary>
        private void DoCalcQtyInSqr()
        {
            if (_calcParam == null) return;
            if (this.AccountViewModel == null) return;
            try
            {
                string[] tiplist = _calcParam.SetSqrAccountsInfo(AccountViewModel.Accounts, Dir);
                if (tiplist != null && tiplist.Length > 0)
                {
                    this.AccountViewModel.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        MessageLogCenter.Instance.AddErrorMessage(string.Join(",", tiplist) + "账户未完成分配顺序,请分配后再进行操作");
                    }));
                }
                if (this.AccountViewModel.Accounts == null || this.AccountViewModel.Accounts.Count <= 0)
                    return;

                foreach (var p in this.AccountViewModel.Accounts)
                {
                    p.CalcOrderQty = 0;
                    p.CalcRemarkInfo = string.Empty;
                    p.Direction = _calcParam.Dir == Direction.TARGET ? 1 : _calcParam.Dir;
                    p.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    p.OtherExchQty = 0;
                    p.m_IsNeedChangeQtyParameter = false;
                    p.QtyParameter = 0;
                    p.m_IsNeedChangeQtyParameter = true;
                    p.OrderPrice = _calcParam.Price;
                    double limitprice = _calcParam.Price;
                    // For command orders with no price, the limit is the last price moved by the
                    // row's CommNoLimitPriceRatio. For example, a last price of 10.00 with ratio
                    // 0.05 gives 10.50 for a buy and 9.50 for a sell; target uses the last price.
                    // When there is no code, or its StockType is outside 21 to 49 or equals 27, a
                    // buy is capped at a nonzero upper limit (10.50 becomes 10.30 under that
                    // limit) and a sell is raised to a nonzero lower limit.
                    if (_calcParam.IsCommand && _calcParam.Price <= 0)
                    {
                        limitprice = _calcParam.Dir == Direction.TARGET ? _calcParam.LastPrice
                                : (_calcParam.Dir == Direction.BUY ? (1 + p.CommNoLimitPriceRatio) * _calcParam.LastPrice : (1 - p.CommNoLimitPriceRatio) * _calcParam.LastPrice);
                        //FMS-10927需求产品股票在限价为0时指令交易对高于涨停价格进行限制，科创板股票是设置等于买入最大或卖出最小
                        if(_calcParam.Stockcode == null
                            || _calcParam.Stockcode.StockType < 21
                            || _calcParam.Stockcode.StockType > 49
                            || _calcParam.Stockcode.StockType == 27)
                        {
                            if (_calcParam.Dir == WELVAVEX.Client.Commom.Extensions.Direction.BUY && _calcParam.RealTimeData != null
                                && _calcParam.RealTimeData.UpperLimitPrice != 0)
                            {
                                limitprice = Math.Min(limitprice, _calcParam.RealTimeData.UpperLimitPrice);
                            }
                            else if (_calcParam.Dir == WELVAVEX.Client.Commom.Extensions.Direction.SELL && _calcParam.RealTimeData != null
                                && _calcParam.RealTimeData.LowerLimitPrice != 0)
                            {
                                limitprice = Math.Max(limitprice, _calcParam.RealTimeData.LowerLimitPrice);
                            }
                        }
                    }
                    p.CommActualLimitPrice = limitprice;
                    p.AllAMT = _calcParam.AllAMT;
                    p.OrderAmt = 0;
                    p.OtherExchOrderAmt = 0;
                    p.ExchangeNo = _calcParam.Stockcode == null ? 1 : _calcParam.Stockcode.ExchangeNo;
                    p.OrderOtyMinUnit = _calcParam.MinUnit;
                    p.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    p.CalcRemarkInfo = "";
                    if (p.IsSelect)
                    {
                        p.CalcRemarkInfo = p.ProductName + "-" + p.ExchGroupName + "计算订单数量为0";
                    }
                }
                // Registration limits are cleared once before the groups are walked. Each row in a
                // group is calculated with an offset equal to the summed computed quantities of
                // rows that differ in asset account or exchange group. The offset is signed by the
                // first such row's dir: others of 300 and 200 give 500 when that dir is 1, and
                // -500 otherwise. Rows run in array order, so earlier results feed later offsets.
                if (_calcParam.SqrAcco != null && _calcParam.SqrAcco.Count > 0)
                {
                    Model.IfRegistMaxPriceLimit = false;
                    Model.IfRegistMinPriceLimit = false;
                    Model.RegistLimitMaxPrice = 0;
                    Model.RegistLimitMinPrice = 0;
                    foreach (KeyValuePair<string, AccountItem[]> rel in _calcParam.SqrAcco)
                    {
                        AccountItem[] items = rel.Value;
                        if (items != null && items.Count() > 0)
                        {
                            foreach (AccountItem account_item in items)
                            {
                                var otheritems = items.Where(p => p.AssetAccoNo != account_item.AssetAccoNo || p.ExchGroupNo != account_item.ExchGroupNo);
                                long? exchspaceqty = 0;
                                if (otheritems != null && otheritems.Count() > 0)
                                {
                                    int ischange = otheritems.FirstOrDefault().dir == 1 ? 1 : -1;
                                    exchspaceqty = otheritems.Sum(o => o.CalcOrderQty) * ischange;
                                }
                                Model.TradeCalculateQty(account_item, _calcParam, exchspaceqty.Value, items);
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
        /// <summary>
        /// Runs a risk trial for selected rows with a positive computed quantity; with none, it
        /// only alerts. A new trade batch number is drawn for the trial and the results are shown
        /// in the risk dialog. A confirmed dialog leads to DoOK with FromRisk set, so DoOK does not
        /// route back here.
        /// </summary>
        public override void DoRiskCalc()
        {
            if (this.AccountViewModel.Accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0).Count() > 0)
            {
                this.GetCalcParam();
                int BatchNo = DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.Trade);
                var riskresults = Model.GetMultiRiskInfos(this.AccountViewModel.Accounts.ToArray(), BatchNo, _calcParam);

                RiskModel.ShowCommandInfoRsps(riskresults, BatchNo, StrategyParamModel.IsArithmeticTrade ? 4 : 2, true, true, _localConfig.ExchangeRiskReOrder);
                if (ShowDialog<MultiRiskCalcView>(RiskModel) == true)
                {
                    // With ExchangeRiskReOrder on, rejected results with action "4" and risk flag
                    // 1 trigger a proportional cut. The smallest returned quantity is spread over
                    // the matching rows by their OrderQty share, rounded down to MinUnit. For
                    // example, three rows of 3000 against a return of 5000 get 1600 each, leaving
                    // 200. The trial then runs again instead of ordering.
                    if (_localConfig.ExchangeRiskReOrder && RiskModel.ResultDataList != null)
                    {
                        //超出风控可下达的数量时，按比例自动调整相关账户的数量
                        var rejectmodels = RiskModel.ResultDataList.Where(o => o.risk_rule_action == "4" && o.trade_risk_flag == 1);
                        if (rejectmodels != null && rejectmodels.Count() > 0)
                        {
                            var risk_return_qty = rejectmodels.Min(o => o.risk_return_qty);
                            List<AccountItem> orderaccount = new List<AccountItem>();
                            // The direction of the last loaded row decides below whether leftovers
                            // are placed by spare cash or by spare position.
                            int diraction = 0;
                            foreach (var accountItem in this.AccountViewModel.Accounts)
                            {
                                diraction = accountItem.Direction;
                                if (rejectmodels.FirstOrDefault(o => o.exch_group_no == accountItem.ExchGroupNo &&
                                    o.asset_acco_no == accountItem.AssetAccoNo && o.pd_no == accountItem.PdNo) != null)
                                {
                                    orderaccount.Add(accountItem);
                                }
                            }
                            var sumOrderQty = orderaccount.Sum(o => o.OrderQty);
                            double sumtemp = sumOrderQty.Value;
                            var scale = risk_return_qty / sumtemp;
                            var minUnit = _calcParam.MinUnit == 0 ? 100 : _calcParam.MinUnit;

                            foreach (var account in orderaccount)
                            {
                                account.OrderQty = (long)(scale * account.OrderQty.Value) / minUnit * minUnit;
                            }
                            sumOrderQty = orderaccount.Sum(o => o.OrderQty);
                            sumtemp = sumOrderQty.Value;
                            long residueQty = (long)(risk_return_qty - sumtemp) / minUnit * minUnit;
                            // Each leftover whole lot goes to the row with the most room among all
                            // loaded rows, not only the rejected ones. For buys, room is
                            // ReferAvailable minus OrderAmt, divided by the price and rounded to
                            // MinUnit. For sells, room is OrderAvailableQty minus OrderQty. Each
                            // step adds at most the leftover; when the roomiest row has no room,
                            // the loop ends and the rest is dropped.
                            while (residueQty >= minUnit)
                            {
                                if (diraction == 1)
                                {
                                    //剩余数量加在账户可用额度最大的账户，不能超过可用额度。没找到就丢弃剩余的。
                                    var account = this.AccountViewModel.Accounts.OrderByDescending(o => o.AccountInfo.ReferAvailable - o.OrderAmt).FirstOrDefault();
                                    if (account != null)
                                    {
                                        var tempqty = (long)((account.AccountInfo.ReferAvailable - account.OrderAmt) / _calcParam.Price) / minUnit * minUnit;
                                        if (tempqty > residueQty)
                                            tempqty = residueQty;
                                        if (tempqty <= 0)
                                            break;
                                        account.OrderQty += tempqty;
                                        residueQty -= tempqty;
                                    }
                                    else
                                        break;

                                }
                                else
                                {
                                    //剩余数量加在账户剩余持仓最大的账户，不能超过剩余持仓。没找到就丢弃剩余的。
                                    var account = this.AccountViewModel.Accounts.OrderByDescending(o => o.StockPositionInfo.OrderAvailableQty - o.OrderQty.Value).FirstOrDefault();
                                    if (account != null)
                                    {
                                        var tempqty = (long)(account.StockPositionInfo.OrderAvailableQty - account.OrderQty.Value);
                                        if (tempqty > residueQty)
                                            tempqty = residueQty;
                                        if (tempqty <= 0)
                                            break;
                                        account.OrderQty += tempqty;
                                        residueQty -= tempqty;
                                    }
                                    else
                                        break;

                                }
                            }
                            DoRiskCalc();
                            return;
                        }
                    }

                    FromRisk = true;
                    DoOK();
                    FromRisk = false;
                }
            }
            else
            {
                this.Alert("试算数量为0！");
            }
        }

        /// <summary>
        /// IsOrderEnable stays off for the whole call and is turned back on at each exit. With
        /// BeforOrderDoRisk on and FromRisk not set, the order goes through DoRiskCalc, which calls
        /// back here with FromRisk set. IfCanOrder only logs messages and does not stop DoOrder.
        /// </summary>
        public override void DoOK()
        {
            IsOrderEnable = false;
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("多账户交易下单开始");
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

            IfCanOrder();
            DoOrder();
            IsOrderEnable = true;
        }

        /// <summary>
        /// Adds up to three error messages, each only when the config flag for the current trade
        /// kind is on: RegistTradePriceMsg for normal trading, RegistArithmeticPriceMsg for
        /// algorithmic. The call-range check fires when a nonzero CalcPrice is outside a nonzero
        /// bound; for example, 12.00 against [9.00, 11.00] is reported. A bound of 0 disables that
        /// side.
        /// </summary>
        public void IfCanOrder()
        {
            string tips = null;
            if((Model.RegistCallLimitMaxPrice != 0 && Model.CalcPrice != 0 && Model.CalcPrice > Model.RegistCallLimitMaxPrice) ||
                (Model.RegistCallLimitMinPrice != 0 && Model.CalcPrice != 0 && Model.CalcPrice < Model.RegistCallLimitMinPrice))
            {
                if ((!StrategyParamModel.IsArithmeticTrade && _localConfig.RegistTradePriceMsg)
                        || (StrategyParamModel.IsArithmeticTrade
                            && _localConfig.RegistArithmeticPriceMsg))
                {
                    tips = string.Format("输入价格{0:N2}超过注册制规则限制范围价格[{1:N2},{2:N2}]!", Model.CalcPrice, Model.RegistCallLimitMinPrice, Model.RegistCallLimitMaxPrice);
                    MessageLogCenter.Instance.AddErrorMessage(tips);
                }
            }

            if (Model.IfRegistMaxPriceLimit)
            {
                if ((!StrategyParamModel.IsArithmeticTrade && _localConfig.RegistTradePriceMsg) 
                    || (StrategyParamModel.IsArithmeticTrade 
                        && _localConfig.RegistArithmeticPriceMsg))
                {
                    tips = string.Format("输入价格{0:N2}高于注册制规则限制最高价格{1:N2}!", Model.CalcPrice, Model.RegistLimitMaxPrice);
                    MessageLogCenter.Instance.AddErrorMessage(tips);
                }
            }

            if (Model.IfRegistMinPriceLimit)
            {
                if ((!StrategyParamModel.IsArithmeticTrade && _localConfig.RegistTradePriceMsg) 
                    || (StrategyParamModel.IsArithmeticTrade 
                        && _localConfig.RegistArithmeticPriceMsg))
                {
                    tips = string.Format("输入价格{0:N2}低于注册制规则限制最低价格{1:N2}!", Model.CalcPrice, Model.RegistLimitMinPrice);
                    MessageLogCenter.Instance.AddErrorMessage(tips);
                }
            }
        }
        /// <summary>
        /// After the base call, the copy info is stored on _calcParam. Algorithmic orders go to
        /// StrategyParamModel.DoStrategy; when that fails with a message, the user is alerted and
        /// the method returns without DoAfterOrder. Otherwise split orders take precedence over
        /// split-levels orders, which take precedence over plain orders. Each route draws a new
        /// trade batch number and fills SendList, which RiskModel.OrderConfirm receives with the
        /// exchange space quantity.
        /// </summary>
        public override void DoOrder()
        {
            base.DoOrder();

            SendList = new List<OrderInfo>();
            long ExchangeSpaceQty = 0;
            int IgnoreRisk = 0;
            _calcParam.AccoConcatInfo = GetAccoConcatInfo();

            if (StrategyParamModel.IsArithmeticTrade)
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug("算法单下达");
                string errorMsg = string.Empty;
                if (!StrategyParamModel.DoStrategy(FromRisk, this.AccountViewModel.Accounts.ToArray(), _calcParam, ref errorMsg)
                    && !string.IsNullOrWhiteSpace(errorMsg))
                {
                    Dispatcher.Invoke(() =>
                    {
                        this.Alert(errorMsg);
                    });
                    return;
                }
            }
            else
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug("普通交易下达");
                if (SplitOrderParamModel.IsDoSplitOrder)
                {
                    var rel = SplitOrderParamModel.GenerationMulitSplitOrder(ref ExchangeSpaceQty, ref IgnoreRisk, DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.Trade),
                        this.AccountViewModel.Accounts.ToList(), _calcParam);

                    SendList.AddRange(rel);
                }
                else if (SplitLevelsOrderParamModel.IsDoSplitLevelsOrder)
                {
                    var rel = SplitLevelsOrderParamModel.GenerationMulitSplitOrder(ref ExchangeSpaceQty, ref IgnoreRisk, DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.Trade),
                        this.AccountViewModel.Accounts.ToList(), _calcParam);

                    SendList.AddRange(rel);
                }
                else
                {
                    var rel = Model.GenerationMutilOrder(ref ExchangeSpaceQty, ref IgnoreRisk, DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.Trade),
                        this.AccountViewModel.Accounts.ToList(), _calcParam);

                    SendList.AddRange(rel);
                }
                RiskModel.OrderConfirm(SendList, AccountViewModel.Accounts.ToArray(), _calcParam, ExchangeSpaceQty, FromRisk, ConfigType.multiOrderInputViewAccF1);
            }

            DoAfterOrder();
        }

        /// <summary>
        /// Builds the JSON that a later copy uses, through one of two JSONHelper methods depending
        /// on trade kind. The direction label is target buy, target sell or target in target mode;
        /// otherwise it is buy when IsSelectBuy is set and sell when it is not. Volume and Price
        /// are read with .Value, and the group, code, qty type and strategy entries are
        /// dereferenced, so all of them must be set.
        /// </summary>
        private string GetAccoConcatInfo()
        {
            var ret = "";
            if (StrategyParamModel.IsArithmeticTrade)
            {
                ret = JSONHelper.MultiStrategyParamToJSONStringForCopyCommInfo(
                    this.AccountViewModel.AccountGroupInfo.GroupID.ToString(), SelectedContractCode.StockCode,
                    "", IsAimRatio ? IsAimRatioBuy ? "目标买入" : (IsAimRatioSell ? "目标卖出" : "目标") : (IsSelectBuy ? "买入" : "卖出"),
                    QtyTypeInfo.Name_type, Volume.Value,
                    AllotTypeInfo == null ? "" : AllotTypeInfo.Name_type, Price.Value, StrategyParamModel.TimeTypeInfo.Name_type,
                    StrategyParamModel.MinuteText == null ? "0" : StrategyParamModel.MinuteText,
                    StrategyParamModel.StartTimeSpan.ToString(), StrategyParamModel.EndTimeSpan.ToString(),
                    StrategyParamModel.AlgorithmPolicy, StrategyParamModel.PriceType.Name_type,StrategyParamModel.TradingStyleInfo?.Name_type,
                    StrategyParamModel.ParticipationRate, StrategyParamModel.RelativeLimitPriceInfo.Name_type,
                    StrategyParamModel.ChangeTypestringInfo.Name_type, StrategyParamModel.ChangeTypestringInfo.Volume == null ? 0 : StrategyParamModel.ChangeTypestringInfo.Volume.Value,
                    false, StrategyParamModel.RaisingLimitInfo.Name_type,StrategyParamModel.TargetDisplayQty,"");
            }
            else
            {
                ret = JSONHelper.MultiOrderParamToJSONStringForCopyCommInfo(
                    this.AccountViewModel.AccountGroupInfo.GroupID.ToString(),
                    SelectedContractCode.StockCode, IsAimRatio ? IsAimRatioBuy ? "目标买入" : (IsAimRatioSell ? "目标卖出" : "目标") : (IsSelectBuy ? "买入" : "卖出"), QtyTypeInfo.Name_type, Volume.Value,
                    AllotTypeInfo == null ? "" : AllotTypeInfo.Name_type, Price.Value, PriceTypeInfo.Name_type, SplitOrderParamModel.IsDoSplitOrder);
            }

            return ret;
        }

        /// <summary>
        /// 最新价与行情价输入框可用情况
        /// </summary>
        public void PriceModeChange()
        {
            // OrderPriceMode becomes 1016 only for algorithmic trading whose broker has
            // strategy_co_no 1016; in every other case it is 0.
            if (StrategyParamModel != null && StrategyParamModel.IsArithmeticTrade)
            {
                if (StrategyParamModel.StrategyExecBroker != null)
                {
                    int strategy_co_no = StrategyParamModel.StrategyExecBroker.strategy_co_no;
                    if (strategy_co_no == 1016)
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
            }
            else
            {
                OrderPriceMode = 0;
            }
            
            // For price type 1, the mode comes from config, and price_type_model defaults to 0
            // when price_model is true and to 1 when it is false. Mode 0 shows price input only,
            // mode 1 shows price type only, and any other value shows both. All other price types
            // use price input only.
            if (PriceTypeInfo.Price_type == 1)
            {
                PriceMode = ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true);
                int priceTypeMode = ConfigCenter.Instance.GetConfigInt(_configType, "price_type_model", ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true) ? 0 : 1);

                if (priceTypeMode == 0)
                {
                    PriceInputMode = true;
                    PriceTypeMode = false;
                }
                else if (priceTypeMode == 1)
                {
                    PriceInputMode = false;
                    PriceTypeMode = true;
                }
                else
                {
                    PriceInputMode = true;
                    PriceTypeMode = true;
                }
            }
            else
            {
                PriceMode = true;
                PriceInputMode = true;
                PriceTypeMode = false;
            }
        }

        public void OnStrategyExecBrokerChanged(WELVAVEX.Client.DataCenter.Model.StrategyBrokerInfoModel Strategy)
        {
            PriceModeChange();
        }

        /// <summary>
        /// Joins the selected rows as product, exchange group and asset account separated by
        /// dashes, each followed by a plus sign. Rows 101/5/7 and 102/6/8 give "101-5-7+102-6-8+".
        /// No selection gives an empty string.
        /// </summary>
        public string ToSelectedAccountsString()
        {
            var rel = string.Empty;
            foreach (var account in this.AccountViewModel.Accounts)
            {
                if (account.IsSelect)
                {
                    rel += account.AccountInfo.ProductNo + "-" + account.AccountInfo.ExchGroupNo + "-" + account.AccountInfo.AssetAccoNo + "+";
                }
            }
            return rel;
        }

        /// <summary>
        /// Runs on the stop-work event. It releases the account model, saves config and view
        /// config, and detaches the model handlers; unlike UnInit, it leaves the pub/sub
        /// subscriptions in place.
        /// </summary>
        private void ForceToSave(WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg obj)
        {
            this.AccountViewModel.UnInit();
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
        /// <summary>
        /// F5刷新资金持仓
        /// </summary>
        public override void F5Refresh()
        {
            // Capital and position queries are started before the base refresh.
            Model.QueryCapital();
            Model.QueryPosition();
            base.F5Refresh();
        }
        /// <summary>
        /// Removes the pub/sub subscriptions first, then releases the account model, saves view
        /// config and config, and detaches the same model handlers as ForceToSave.
        /// </summary>
        public override void UnInit()
        {
            UnSubscribe();
            this.AccountViewModel.UnInit();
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

        protected override void ChangeKJQ()
        {
            // With isdiffdir, the five shortcut values are chosen by direction: settings 1 to 5
            // for buy, 6 to 10 for sell and 11 to 15 for target. Without it, settings 1 to 5 are
            // used. Values are rounded to _quickQtyDec and all selections are cleared. Each label
            // shows its value with a percent sign unless its ShortCutType flag is true: 50 with
            // the flag false shows "50%".
            if (isdiffdir)
            {
                base.ChangeKJQ();
                //多账户按照买卖开仓切换快捷键及显示
                if (IsSelectBuy)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue1, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue2, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue3, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue4, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue5, _quickQtyDec);
                }
                else if (IsSelectSell)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue6, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue7, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue8, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue9, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue10, _quickQtyDec);
                }
                else if (IsAimRatio)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue11, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue12, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue13, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue14, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue15, _quickQtyDec);
                }
            }
            else
            {
                KJQty1 = Math.Round(_localConfig.ShortCutValue1, _quickQtyDec);
                KJQty2 = Math.Round(_localConfig.ShortCutValue2, _quickQtyDec);
                KJQty3 = Math.Round(_localConfig.ShortCutValue3, _quickQtyDec);
                KJQty4 = Math.Round(_localConfig.ShortCutValue4, _quickQtyDec);
                KJQty5 = Math.Round(_localConfig.ShortCutValue5, _quickQtyDec);
            }
            IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
            KJQty1_Content = Math.Round(KJQty1, _quickQtyDec) + (_localConfig.ShortCutType1 ? "" : "%");
            KJQty2_Content = Math.Round(KJQty2, _quickQtyDec) + (_localConfig.ShortCutType2 ? "" : "%");
            KJQty3_Content = Math.Round(KJQty3, _quickQtyDec) + (_localConfig.ShortCutType3 ? "" : "%");
            KJQty4_Content = Math.Round(KJQty4, _quickQtyDec) + (_localConfig.ShortCutType4 ? "" : "%");
            KJQty5_Content = Math.Round(KJQty5, _quickQtyDec) + (_localConfig.ShortCutType5 ? "" : "%");
        }

        protected override double GetPriceByGearSelected()
        {
            // The price is recomputed only when quotation data, code, PriceTypeMode and price type
            // are all present; otherwise the current Price is returned. The chosen quote falls
            // back to the last price when it is not positive. It is then moved by FloatRatio
            // percent, up for buy and down otherwise, and rounded to Precision: 10.00 with 2 gives
            // 10.20 or 9.80. Non-bonds are then clamped into the limit range.
            if (RealTimeData != null && SelectedContractCode != null
                    && PriceTypeMode && PriceType != null)
            {
                double percent = FloatRatio == null ? 0 : (double)FloatRatio;
                double lastPrice = RealTimeData.GetPrice(false, true, PriceType.ParamTag, PriceType.ParamTag);
                foreach (AccountItem accountItem in AccountViewModel.Accounts)
                {
                    accountItem.StockPositionInfo.SetLastPrice(RealTimeData.LastPrice);
                }

                if (lastPrice <= 0)
                {
                    lastPrice = RealTimeData.LastPrice;
                }
                var curPrice = Math.Round(lastPrice * (1 + (IsSelectBuy ? 1 : -1) * percent / 100), SelectedContractCode.Precision);
                if (_calcParam.Stockcode.IsBond)
                    Price = (double)curPrice;
                else
                    Price = (double)Math.Min(Math.Max(curPrice, RealTimeData.LowerLimitPrice), RealTimeData.UpperLimitPrice);
            }

            return (double)Price;
        }
        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            // Allot changes always recalculate after the base handler, so a switch to or from code
            // 10 changes the calculation path at once.
            base.OnAllotTypeChanged(isChanged, value);
            DoCalcQty();
        }
        public override void OnSelectComboInfoChanged(bool isChanged, StockGroupUnitModel value)
        {
            // Publishes the combination choice with IsCommand false. A null choice is sent as a
            // single space, the same placeholder CombPosiChanged uses.
            EventAggregator.GetEvent<PubSubEvent<SelectMultiStockComboInfoEventArgs>>().Publish
             (
                 new SelectMultiStockComboInfoEventArgs()
                 {
                     IsCommand = false,
                     ComboCode = value == null ? " " : value.ComboCode,
                 }
             );
        }
        /// <summary>
        /// 切换账户时检查产品调整输出
        /// </summary>
        public override void VerifyChangeConfig()
        {
            // Only the product adjustment qty type triggers the check, and the check for the
            // selected product numbers is queued on the dispatcher.
            if (QtyTypeInfo == null
                || QtyTypeInfo.Qty_type != (int)QtyType.产品调整
                || this.AccountViewModel.Accounts == null)
            {
                return;
            }

            Dispatcher.BeginInvoke((Action)(() =>
            {
                DC.ProductAssetChangeDC.Ins.VerifyChangeConfig(AccountViewModel.Accounts.Where(o => o.IsSelect).Select(o => o.PdNo));
            }));
        }
        /// <summary>
        /// 全选账号的checkbox
        /// </summary>
        /// <param name="isChecked"></param>
        public void SetAllCheck(bool? isChecked)
        {
            // Same follow-up as a selection change: recalculate, then check product adjustment
            // config.
            AccountViewModel.SetAllCheck(isChecked);
            DoCalcQty();
            VerifyChangeConfig();
        }
        /// <summary>
        /// 过滤账户
        /// </summary>
        /// <param name="items"></param>
        public void SetFilterAccount(DataItemCollection items)
        {
            ObservableCollection<AccountItem> ssAccounts = new ObservableCollection<AccountItem>();
            foreach (var item in items)
            {
                // Items that are not AccountItem are added as null entries, because the cast uses
                // as.
                AccountItem item1 = item as AccountItem;
                ssAccounts.Add(item1);
            }
            AccountViewModel.SetOppsetAccount(ssAccounts);
            DoCalcQty();
        }

        public void SetShowOrderInfos()
        {
            // The direction sent is BUY's value for buy, SELL's value for sell, and 0 in target
            // mode.
            EventAggregator.GetEvent<PubSubEvent<OrderDirChangedEventArgs>>().Publish
              (
                  new OrderDirChangedEventArgs()
                  {
                      OrderDir = IsSelectBuy ? (int)Direction.BUY : IsSelectSell ? (int)Direction.SELL : 0,
                      ClientType = this._clientType
                  }
              );
        }

        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            base.OnQtyTypeChanged(isChanged, qtytype);
            // The base-product picker is visible only for the two qty types aligned to a base
            // product by net assets. Afterwards, the rows get the code number and qty type, and
            // IsAssetChange is set only for the product adjustment type.
            if(QtyTypeInfo != null)
            {
                if(QtyTypeInfo.Qty_type == (int)QtyType.输入数量按产品净资产向基准产品对齐 || 
                    QtyTypeInfo.Qty_type == (int)QtyType.输入金额按产品净资产向基准产品对齐)
                {
                    BaseProdVisi = Visibility.Visible;
                }
                else
                {
                    BaseProdVisi = Visibility.Collapsed;
                }
            }
            else 
            {
                BaseProdVisi = Visibility.Collapsed;
            }
            // QtyTypeInfo is never null here: with nothing selected its getter gives type 99.
            this.AccountViewModel.SetCodeInfo(SelectedContractCode == null ? 0 : SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);
            this.AccountViewModel.IsAssetChange = qtytype?.Qty_type == (int)QtyType.产品调整;
        }
        #endregion

    }
}
