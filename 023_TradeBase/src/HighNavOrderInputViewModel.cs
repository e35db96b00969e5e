/*
 * Drives a multi-account order entry screen: one order form is spread over the rows of an account
 * grid, with quantities recalculated per account whenever the code, direction, price, account
 * selection or parameters change. Init must run first; it subscribes to events, picks the grid
 * name from the hot key, loads config, builds the account, algorithm, split and split-level child
 * models and hooks their events. Most changes end in DoCalcQty, which rebuilds the shared
 * _calcParam through GetCalcParam and queues the per-account calculation on the plugin's work
 * dispatcher. Orders leave through DoOK, an optional DoRiskCalc dialog and then DoOrder. UnInit
 * and ForceToSave detach handlers and save config.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    /// <summary>
    /// 高端净值委托模块下达 界面的VM
    /// </summary>   
    public class HighNavOrderInputViewModel : TradeBaseViewModel
    {
        /// <summary>
        /// Token from the combination-data subscription made in Subscribe; UnSubscribe hands it
        /// back so that only this subscription is removed.
        /// </summary>
        private SubscriptionToken CombSubscriToken;
        /// <summary>
        /// 自定义展现项，high_nav_order_input默认写的是期初
        /// </summary>
        private string _CustomDisplay;
        /// <summary>
        /// Header text of the custom column; DealCustomDisplayItem sets it together with
        /// CustomDisplayFlag, CustomDisplayUnit and every account row's CustomDisplayValue.
        /// </summary>
        public string CustomDisplay
        {
            get { return _CustomDisplay; }
            set
            {
                SetProperty(ref _CustomDisplay, value);
            }

        }

        private string _CustomDisplayFlag;
        /// <summary>
        /// Currency sign shown next to the custom value; DealCustomDisplayItem resets it to the
        /// yuan sign on each call and clears it for items that show quantities.
        /// </summary>
        public string CustomDisplayFlag
        {
            get { return _CustomDisplayFlag; }
            set
            {
                SetProperty(ref _CustomDisplayFlag, value);
            }

        }

        /// <summary>
        /// Unit text for the custom value, following the same reset-then-clear rule as
        /// CustomDisplayFlag.
        /// </summary>
        private string _CustomDisplayUnit;
        public string CustomDisplayUnit
        {
            get { return _CustomDisplayUnit; }
            set
            {
                SetProperty(ref _CustomDisplayUnit, value);
            }
        }
        /// <summary>
        /// 算法模块
        /// </summary>
        private StrategyParamModel _StrategyParamModel;
        /// <summary>
        /// Created in Init from the local config; its events switch order type and price type,
        /// trigger recalculation, update the local config on lock and react to broker changes. Many
        /// methods use it without a null check, so they assume Init has already run.
        /// </summary>
        public StrategyParamModel StrategyParamModel
        {
            get { return _StrategyParamModel; }
            set { SetProperty(ref _StrategyParamModel, value); }
        }
        /// <summary>
        /// 拆分下单
        /// </summary>
        private SplitOrderParamModel _SplitOrderParamModel;
        /// <summary>
        /// Built in Init with the current ButtonStyle; its visibility comes from global config only
        /// while normal trading is active, and DoOrder prefers it over split-level ordering when
        /// both are enabled.
        /// </summary>
        public SplitOrderParamModel SplitOrderParamModel
        {
            get { return _SplitOrderParamModel; }
            set { SetProperty(ref _SplitOrderParamModel, value); }
        }

        /// <summary>
        /// 分仓下单
        /// </summary>
        private SplitLevelsOrderParamViewModel _SplitLevelsOrderParamModel;
        /// <summary>
        /// Built in Init; it receives the new code on each code change and is attached to
        /// _calcParam by GetCalcParam.
        /// </summary>
        public SplitLevelsOrderParamViewModel SplitLevelsOrderParamModel
        {
            get { return _SplitLevelsOrderParamModel; }
            set { SetProperty(ref _SplitLevelsOrderParamModel, value); }
        }

        /// <summary>
        /// 账户相关模块
        /// </summary>
        private MultiAccountViewModel _AccountViewModel;
        /// <summary>
        /// Holds the account rows whose IsSelect, CalcOrderQty and OrderQty fields every
        /// calculation reads and writes; Init replaces it and hooks its events, UnInit and
        /// ForceToSave release it.
        /// </summary>
        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set { SetProperty(ref _AccountViewModel, value); }
        }

        /// <summary>
        /// 预下单管理模块
        /// </summary>
        private PreOrderViewModel preOrderViewModel = new PreOrderViewModel();
        /// <summary>
        /// Created when the field is initialised, unlike the other child models, so DoPreOrderOK
        /// can call it at any time.
        /// </summary>
        public PreOrderViewModel PreOrderViewModel
        {
            get { return preOrderViewModel; }
            set { SetProperty(ref preOrderViewModel, value); }
        }

        /// <summary>
        /// 条件单下达
        /// </summary>
        private ICommand okPreOrderCommand;
        /// <summary>
        /// The command object is built on the first read and the same instance is returned
        /// afterwards.
        /// </summary>
        public ICommand OKPreOrderCommand
        {
            get
            {
                if (okPreOrderCommand == null)
                {
                    okPreOrderCommand = new Telerik.Windows.Controls.DelegateCommand(DoPreOrderOK);
                }
                return okPreOrderCommand;
            }
        }

        /// <summary>
        /// 资金同步
        /// </summary>
        public void DoSyncCapit()
        {
            // Stops with an alert when no row is ticked, so the sync dialog is never opened with
            // an empty list.
            if (AccountViewModel.Accounts.Count(p => p.IsSelect) == 0)
            {
                Alert("请勾选需同步的账户！");
                return;
            }
            List<CapitSyncInfo> syncInfos = new List<CapitSyncInfo>();
            // Several rows can share one asset account under different products or groups; only
            // the first row per AssetAccoNo is added, so three ticked rows on two asset accounts
            // give two sync entries.
            foreach (var account in AccountViewModel.Accounts.Where(p => p.IsSelect))
            {
                if (syncInfos.FirstOrDefault(o => o.AssetAccoNo == account.AssetAccoNo) == null)
                {
                    syncInfos.Add(new CapitSyncInfo(account.AccountInfo));
                }
            }
            // The confirm view model is filled with the sync list before the dialog is shown
            // modally.
            CapitSyncConfirmDlgViewModel confirmVM = new CapitSyncConfirmDlgViewModel();
            confirmVM.ShowConfirm(syncInfos);
            ShowDialog<CapitSyncConfirmDlgView>(confirmVM);
        }
        
        /// <summary>
        /// Calculation model shared by all quantity, risk and order methods; Init assigns a fresh
        /// instance, and GetCalcParam attaches it to _calcParam only when none is attached yet.
        /// </summary>
        TradeBaseModel Model = new TradeBaseModel();
        /// <summary>
        /// Used for the risk dialog and order confirmation; GetCalcParam hands it to _calcParam
        /// when _calcParam has none.
        /// </summary>
        RiskModel RiskModel = new RiskModel(ConfigType.NONE);

        /// <summary>
        /// Hot key passed to Init; SetGridNameGridView stores it and uses it to choose between the
        /// F2 and F1 grid names.
        /// </summary>
        private Key hotKeyID;

        /// <summary>
        /// 用于获取界面title的配置项
        /// </summary>
        private ConfigType configtypeForTitle = ConfigType.HighNavOrderInputViewConfig;

        /// <summary>
        /// When false, DoUpdateBySelectedPosition ignores double-click position events entirely.
        /// </summary>
        public bool SubPositionEvent = true;
        /// <summary>
        /// Sets the client type and config type before Init runs; handlers compare incoming event
        /// ClientType with _clientType, and the config type selects the config section read
        /// throughout.
        /// </summary>
        public HighNavOrderInputViewModel()
            : base()
        {
            _clientType = ClientType.High_NAV_ClientType;
            _configType = ConfigType.HighNavOrderInputViewConfig;
           
        }

        /// <summary>
        /// modelCount is stored before anything else, then events are subscribed and the grid name
        /// chosen, because the account model built below takes GridName and gridView as parameters.
        /// </summary>
        public void Init(RadGridView gridview, Key hotKeyID, int modelCount)
        {
            this.modelCount = modelCount;
            Subscribe();
            SetGridNameGridView(hotKeyID, gridview);
            // The base Init receives the title config type that SetGridNameGridView has just
            // chosen from the hot key.
            Init(_configType, false, false, configtypeForTitle);
            // The high-NAV config is loaded before ChangeKJQ, because the shortcut values and
            // their percent suffixes are read from _localConfig.
            LoadHighNavConfig(_configType);
            ChangeKJQ();
            // Direction 1 is passed when buy is selected and 2 otherwise; the account and group
            // type lists restrict which rows appear, and the default group name is empty when no
            // local config exists.
            AccountViewModel = new MultiAccountViewModel(new AccountViewParam
            {
                Config = _localConfig,
                ClientType = _clientType,
                Direction = IsSelectBuy == true ? 1 : 2,
                AccountTypeList = new List<int> { 1, 5 },//普通账户&对称账户
                AccountGroupTypeList = new List<int> { 1, 3 },//普通账户组&基础帐户组
                GridName = GridName,
                GridView = gridView,
                SubCapital = true,
                SubExchGroup = true,
                SubAccount = true,
                SubPosi = true,
                SubPd = true,
                DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : ""
            });
            // GroupID follows the group that the new account model selected on creation;
            // OnAccountGroupInfoChanged keeps it in step later.
            this.GroupID = AccountViewModel.AccountGroupInfo.GroupID;//组合账户
            this.Model = new TradeBaseModel();
            // The same constant 11032000 passed here is the value OnStrategyParamLockChanged
            // compares menuNo with before taking over the locked config.
            StrategyParamModel = new StrategyParamModel(_localConfig, false, 11032000, _clientType);
            StrategyParamModel.OnOrderTypeChanged += OnOrderTypeChanged;
            StrategyParamModel.OnPriceTypeChanged += OnStrategyPriceTypeChanged;
            StrategyParamModel.OnNeedCalcQty += DoCalcQty;
            StrategyParamModel.OnLockParamChanged += OnStrategyParamLockChanged;
            StrategyParamModel.OnStrategyExecBrokerChanged += OnStrategyExecBrokerChanged;
            StrategyParamModel.OnAdvancedSettingsChange += OnAdvancedSettingsChange;

            SplitOrderParamModel = new SplitOrderParamModel(_localConfig, ButtonStyle);

            SplitLevelsOrderParamModel = new SplitLevelsOrderParamViewModel();

            // All account events end in recalculation or parameter updates; ForceToSave and UnInit
            // remove these same five handlers, while ControlFocusEvent is not removed there.
            AccountViewModel.OnAccountGroupsInfoChanged += OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged += OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged += OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged += OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged += OnPosiOrCapitalChanged;
            AccountViewModel.ControlFocusEvent += NotifyControlFocusHandler;
            AccountViewModel.SetGridName(GridName, gridview);

            // In normal trading, split, split-level and price-type visibility come from global
            // config; in algorithm trading all three are hidden.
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

            // Default direction, price mode and price type are applied before the custom display,
            // which walks AccountViewModel.Accounts and reads _calcParam.
            SetDefaultDir(_localConfig.Dir);
            PriceModeChange();
            InitPriceType();

            InitCustomFieldDisplay();

        }

        /// <summary>
        /// 根据头寸参数设置自定义展现项，模块默认是期初
        /// </summary>
        private void InitCustomFieldDisplay()
        {
            // The current quantity type code, as a string, chooses the custom display item when it
            // is in the list; otherwise the configured CustomDisplayItem is used. With _calcParam
            // or its QtyTypeInfo null the string is null, which is not in the list, so the config
            // value is read. Listed codes with no case of their own, such as "9", "10" or "27",
            // end in the default item.
            string configStr = _calcParam?.QtyTypeInfo?.Qty_type.ToString();
            if (!new List<string> { "8", "9", "10", "4", "7", "11", "15", "16", "17", "19", "23", "27" }.Contains(configStr))//其余头寸类型读取配置的展现项
            {
                configStr = ConfigCenter.Instance.GetConfigStr(_configType, "CustomDisplayItem");
            }
            DealCustomDisplayItem(configStr);

        }

        /// <summary>
        /// Any display-item change event simply reruns the selection, so the column follows the
        /// current quantity type and config.
        /// </summary>
        private void OnCustomDisplayItemChanged(CustomDisplayItemChangedEventArgs args)
        {
            InitCustomFieldDisplay();
        }

        /// <summary>
        /// Writes CustomDisplayValue on every row, selected or not; amounts use "N2" with group
        /// separators and two decimals, quantities use "N0" with no decimals.
        /// </summary>
        private void DealCustomDisplayItem(string cus)
        {
            // Sign and unit are reset first so each case only needs to clear them when it shows a
            // quantity.
            CustomDisplayFlag = "￥";
            CustomDisplayUnit = "元";
            switch (cus)
            {
                case "8":
                    CustomDisplay = "交易组昨日净值";
                    foreach (var account in this.AccountViewModel.Accounts)
                    {
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.BeginNAV.ToString("N2");
                    }
                    break;
                // Cases "4" and "7" show position quantities from StockPositionInfo, so the
                // currency sign and unit are cleared.
                case "4":
                    CustomDisplay = "持仓数量";
                    CustomDisplayFlag = string.Empty;
                    CustomDisplayUnit = string.Empty;
                    foreach (var account in this.AccountViewModel.Accounts)
                    {
                        account.AccountInfo.CustomDisplayValue = account.StockPositionInfo.CurrentQty.ToString("N0");
                    }
                    break;
                case "7":
                    CustomDisplay = "期初数量";
                    CustomDisplayFlag = string.Empty;
                    CustomDisplayUnit = string.Empty;
                    foreach (var account in this.AccountViewModel.Accounts)
                    {
                        account.AccountInfo.CustomDisplayValue = account.StockPositionInfo.BeginQty.ToString("N0");
                    }
                    break;
                case "11":
                    CustomDisplay = "产品净值";
                    foreach (var account in this.AccountViewModel.Accounts)
                    {
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.ProductNAV.ToString("N2");
                    }
                    break;
                case "15"://"期初资产":
                    CustomDisplay = "期初资产";
                    foreach (var account in this.AccountViewModel.Accounts)
                    {
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.FirstAsset.ToString("N2");
                    }
                    break;
                case "16"://"产品期初资产":
                    CustomDisplay = "产品期初资产";
                    foreach (var account in this.AccountViewModel.Accounts)
                    {
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.ProductFirstAsset.ToString("N2");
                    }
                    break;
                case "17"://"交易组总资产":
                    CustomDisplay = "交易组总资产";
                    foreach (var account in this.AccountViewModel.Accounts)
                    {
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.AllAsset.ToString("N2");
                    }
                    break;
                case "19":
                    CustomDisplay = "产品总资产";
                    foreach (var account in this.AccountViewModel.Accounts)
                    {
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.PdAllAsset.ToString("N2");
                    }
                    break;
                // GetCalcParam runs first so _calcParam.Dir and its data are current. A buy shows
                // the begin-available amount with sign and unit in "N2"; any other direction shows
                // a whole quantity with "N0" and no sign or unit, e.g. 1234.5 becomes "1,235" for
                // a sell.
                case "23":
                    CustomDisplay = "期初可用";
                    GetCalcParam();
                    string strFormat = "N2";
                    if (Direction.BUY != _calcParam.Dir)
                    {
                        CustomDisplayFlag = string.Empty;
                        CustomDisplayUnit = string.Empty;
                        strFormat = "N0";
                    }
                    foreach (var account in this.AccountViewModel.Accounts)
                    {
                        account.AccountInfo.CustomDisplayValue = Model.GetBeginAvailable(account, _calcParam).ToString(strFormat);
                    }
                    break;
                // Any item code not listed above, including null, lands here.
                default://默认显示昨日估值净值
                    CustomDisplay = "昨日估值净值";
                    foreach (var account in this.AccountViewModel.Accounts)
                    {
                        account.AccountInfo.CustomDisplayValue = account.AccountInfo.BeginEvaluNAVAsset.ToString("N2");
                    }
                    break;
            }


        }


        /// <summary>
        /// Every subscription here has a matching removal in UnSubscribe; a handler added to one
        /// list but not the other stays registered after UnInit.
        /// </summary>
        protected override void Subscribe()
        {
            // The combination data subscription uses the Not_Second_Board filter; its token is
            // kept for UnSubscribe.
            CombSubscriToken = DataChangedHelper.Subscribe<CombInfoData>(FilterData.Not_Second_Board, CombPosiChanged);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Subscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(OnSysParamChanged);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Subscribe(DoHoldLinkDisplay);

            EventAggregator.GetEvent<PubSubEvent<CopySumOrderDoOrderEventArgs>>().Subscribe(CopyFromSumOrder);
            EventAggregator.GetEvent<PubSubEvent<CopySumStrategyDoOrderEventArgs>>().Subscribe(CopyFromSumStrategy);

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>().Subscribe(OnAccountSetChanged);
            EventAggregator.GetEvent<PubSubEvent<CustomDisplayItemChangedEventArgs>>().Subscribe(OnCustomDisplayItemChanged);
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
        }

        /// <summary>
        /// Inserts a "none" entry (code " ") at the top when the list has none yet and keeps the
        /// previously chosen combination if it is still present; otherwise it falls back to the
        /// first entry.
        /// </summary>
        public void CombPosiChanged(DataChangedEventArgs<CombInfoData> combDatas)
        {
            // The current combo code is captured before dispatching; with no selection it is " ",
            // the same code as the "none" entry, so that entry becomes selected. The work runs on
            // the UI dispatcher because ComboInfos is bound to the view, and the "none" entry is
            // added only when no IsAll entry exists.
            string combocode = SelectComboInfo == null ? " " : SelectComboInfo.ComboCode;
            StockGroupUnitModel allmodel = new StockGroupUnitModel();
            allmodel.CombName = "无";
            allmodel.ComboCode = " ";
            allmodel.IsAll = true;

            Dispatcher.Invoke(() =>
                  {
                      if (!ComboInfos.Any(o => o.IsAll))
                          ComboInfos.Insert(0, allmodel);
                      SelectComboInfo = ComboInfos.FirstOrDefault(o => o.ComboCode == combocode);
                      if (SelectComboInfo == null) SelectComboInfo = ComboInfos.FirstOrDefault();
                  }, "CombPosiChanged");
        }

        /// <summary>
        /// 系统参数变化
        /// </summary>
        /// <param name="sysparam"></param>
        private void OnSysParamChanged(SysParamSetArg sysparam)
        {
            // Split visibility from the event applies only in normal trading; price-type
            // visibility is recomputed only when there is no code, or the code is outside the bond
            // type range, or is a convertible bond, using a flag that defaults to false.
            if (StrategyParamModel.IsNomalTrade == true)
            {
                SplitOrderParamModel.IsShowSplitParam = sysparam.IsShowSplitOrderParam;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = sysparam.IsShowSplitLevelsOrderParam;
                if (SelectedContractCode == null || SelectedContractCode.StockType < (int)StockCodeType.StockBondStart || SelectedContractCode.StockType > (int)StockCodeType.StockBondEnd || SelectedContractCode.StockType == (int)StockCodeType.StockConvertibleBond)
                {
                    IsPriceTypeVisiable = ConfigCenter.Instance.GetConfigBool(ConfigType.ConversionBoardTraceFlagSet, "IsCheckOrderPriceType", false);
                }
            }

            // Option strategy and fair trade settings are refreshed in both trading modes.
            StrategyParamModel.SetOptionStrategy();
            StrategyParamModel.SetFairTradeType();
        }


        /// <summary>
        /// 投资经理选中,双击持仓列表
        /// </summary>
        /// <param name="args"></param>
        private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            // Events for other client types, null events or a disabled SubPositionEvent are
            // ignored; a missing account group also stops processing.
            if (args == null || args.ClientType != _clientType || !SubPositionEvent)
            {
                return;
            }
            if (AccountViewModel.AccountGroupInfo == null)
            {
                return;
            }
            // When the event selects by code, sell, quantity type 5 and volume 100 are preset
            // unless direction or quantity type is locked. While _notCalc is true the first
            // DoCalcQty call returns at once and clears the flag; it is also cleared here in any
            // case.
            if (args.IsCheckByCode)
            {
                _notCalc = true;
                if (!IsLockDir && !IsLockQtyType)
                {
                    IsSelectSell = true;
                    QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == 5);//持仓
                    Volume = 100;//默认100股
                }
                _notCalc = false;
            }

            // If the code number is not found, SelectedContractCode keeps its previous value and
            // the rows below are matched against that code.
            var codeModelin = DC.CodeDC.Ins.FastFindFirst(args.StockCodeNo);
            if (codeModelin != null)
            {
                SelectedContractCode = codeModelin.CodeInfo;
            }

            if (SelectedContractCode != null)
            {
                var productModelItems = AccountViewModel.Accounts;//查询持仓信息
                using (var enumerator = productModelItems.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        AccountItem item = enumerator.Current;
                        // For a combination event a row is ticked when a combination position
                        // exists for its asset account, exchange group, product, the selected code
                        // and the selected combination code; otherwise the match is a speculation
                        // stock position for the same keys. Rows without a match are unticked.
                        if (args.IsCombo)
                        {
                            var CombHolds = DC.PosiDC.Ins.CombPosi.AllData().Where(p => p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo && p.codeNo == SelectedContractCode.CodeNo && p.Account.Product.No == item.AccountInfo.ProductNo && p.CombCode == SelectComboInfo.ComboCode);
                            if (CombHolds.FirstOrDefault() != null)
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
                            var firstOrDefault = DC.PosiDC.Ins.StockPosi.AllData().FirstOrDefault(p => p.Account != null && p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo && p.codeNo == SelectedContractCode.CodeNo && p.Account.Product.No == item.AccountInfo.ProductNo && p.InvestType == (int)InvestType.Speculation);
                            if (firstOrDefault != null)
                            {
                                item.SetIsSelect(true);
                            }
                            else
                            {
                                item.SetIsSelect(false);
                            }
                        }
                    }
                }

                // With direction not locked, an existing sell selection recalculates at once;
                // otherwise the direction is switched to sell.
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
        /// 持仓联动显示
        /// </summary>
        /// <param name="args"></param>
        private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
        {
            // Ignored for other client types or before Init has created the account model.
            if (args == null || args.ClientType != _clientType || this.AccountViewModel == null)
            {
                return;
            }
            this.AccountViewModel.HoldLinkDisplay();
        }


        /// <summary>
        /// 复制交易下单
        /// </summary>
        /// <param name="args"></param>
        private void CopyFromSumOrder(CopySumOrderDoOrderEventArgs args)
        {
            // Refills the form from a summary order so it can be sent again; events for other
            // client types are ignored.
            if (args == null || args.ClientType != _clientType)
            {
                return;
            }
            var stockmodel = DC.CodeDC.Ins.FastFindFirst(args.ExchangeNo, args.StockCode);
            // Normal trading is switched on before the code lookup, so it stays on even when the
            // code is not found.
            StrategyParamModel.IsNomalTrade = true;
            if (stockmodel == null)
            {
                return;
            }
            // _copyNotCalc makes DoCalcQty return without work while the fields below are set one
            // by one; it is cleared at the end and one DoCalcQty follows.
            _copyNotCalc = true;
            SelectedContractCode = stockmodel.CodeInfo;
            _autoPrice = false;
            // OrderDir 1 and 2 set plain buy or sell, 3 and 4 target buy or target sell, 5 plain
            // target; any other value leaves the direction flags as they were.
            switch (args.OrderDir)
            {
                case 1://买入
                    IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectSell = false;
                    IsSelectBuy = true;
                    break;
                case 2://卖出
                    IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectBuy = false;
                    IsSelectSell = true;
                    break;
                case 3://目标买入
                    IsAimRatioSell = false;
                    IsSelectBuy = false;//查找老单的时候会改变为true
                    IsSelectSell = false;
                    IsAimRatio = true;
                    IsAimRatioBuy = true;
                    break;
                case 4://目标卖出
                    IsAimRatioBuy = false;
                    IsSelectBuy = false;//查找老单的时候会改变为true
                    IsSelectSell = false;
                    IsAimRatio = true;
                    IsAimRatioSell = true;
                    break;
                case 5://目标
                    IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectSell = false;//IsSelectBuy在查找老单时改变为false
                    IsSelectBuy = false;
                    IsAimRatio = true;
                    break;
            }
            // is_clear_order_price forces price 0. Otherwise the copied price is used, unless
            // is_five_price_type is on, in which case the price comes from the latest quote by the
            // configured five_price_type.
            if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_clear_order_price", false))
            {
                if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_five_price_type", false))
                {
                    Price = args.OrderPrice;
                }
                else
                {
                    // Without a quote, the copied order price is used, as in the strategy copy below.
                    QuotationData quot = DC.QuotationDC.Instance.GetLastQuotationData(SelectedContractCode.CodeNo, 5000);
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

            // The account group is looked up by id; rows are then ticked when their product,
            // exchange group and asset account appear among the orders of the copied batch.
            AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);
            if (AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count() != 0)
            {
                var orders = DC.OrderDC.Secu.FindAll(p => p.BatchNo == args.OrderBatchNo);
                foreach (AccountItem accountItem in AccountViewModel.Accounts)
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

            // When the group id is unknown, group 0 is chosen and every row is ticked, replacing
            // the selection made above.
            if (AccountViewModel.AccountGroupInfo == null)
            {
                Alert("未找到相应的账户组，请确认与订单相关的账户组是否存在！");
                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == 0);
                foreach (AccountItem account in AccountViewModel.Accounts)
                {
                    account.IsSelect = true;
                }
            }

            // Quantity, allot and price types are matched by display name; a name with no match
            // sets the property to null.
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);
            PriceTypeInfo = PriceTypeInfos.FirstOrDefault(o => o.Name_type == args.OrderPriceTypeInfo);
            AccountViewModel.GetTotalAccountCount();
            // is_clear_num_parameter zeroes the volume instead of copying it.
            if (!ConfigCenter.Instance.GetConfigBool(_configType, "is_clear_num_parameter", false))
            {
                Volume = args.Volume;
            }
            else
            {
                Volume = 0;
            }
            // The flag is cleared first so this single DoCalcQty runs with all copied fields in
            // place.
            _copyNotCalc = false;
            DoCalcQty();
        }

        /// <summary>
        /// 复制算法下单
        /// </summary>
        /// <param name="args"></param>
        private void CopyFromSumStrategy(CopySumStrategyDoOrderEventArgs args)
        {
            // Refills the form from a summary strategy order; unlike the order copy, nothing is
            // changed when the code is not found.
            if (args == null || args.ClientType != _clientType)
            {
                return;
            }
            var stockmodel = DC.CodeDC.Ins.FastFindFirst(args.ExchangeNo, args.StockCode);
            if (stockmodel == null)
            {
                return;
            }
            _copyNotCalc = true;
            SelectedContractCode = stockmodel.CodeInfo;//赋值要放前面 否则算法模块加载不出参数

            // Algorithm mode is switched on after the code is set, as the existing note requires.
            StrategyParamModel.IsArithmeticTrade = true;
            _autoPrice = false;

            switch (args.OrderDir)
            {
                case 1://买入
                    IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectSell = false;
                    IsSelectBuy = true;
                    break;
                case 2://卖出
                    IsAimRatio = IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectBuy = false;
                    IsSelectSell = true;
                    break;
                case 3://目标买入
                    IsAimRatioSell = false;
                    IsSelectBuy = false;//查找老单的时候会改变为true
                    IsSelectSell = false;
                    IsAimRatio = true;
                    IsAimRatioBuy = true;
                    break;
                case 4://目标卖出
                    IsAimRatioBuy = false;
                    IsSelectBuy = false;//查找老单的时候会改变为true
                    IsSelectSell = false;
                    IsAimRatio = true;
                    IsAimRatioSell = true;
                    break;
                case 5://目标
                    IsAimRatioBuy = IsAimRatioSell = false;
                    IsSelectSell = false;//IsSelectBuy在查找老单时改变为false
                    IsSelectBuy = false;
                    IsAimRatio = true;
                    break;
            }
            // The price type is set before the price because a price type whose Qty_type is 1
            // takes the quote price of type 0 below instead of the copied price.
            StrategyParamModel.PriceType = StrategyParamModel.PriceTypes.FirstOrDefault(o => o.Name_type == args.OrdTypeInfo);//赋值价格类型 根据不同的价格类型下达时 传价金额不一样
            QuotationData quot = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.CodeNo, SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode);
            // Reads the HighNavOrderInputViewConfig section directly, the same section the
            // constructor stores in _configType; is_clear_order_price forces price 0.
            if (!ConfigCenter.Instance.GetConfigBool(ConfigType.HighNavOrderInputViewConfig, "is_clear_order_price", false))//是否清空委托价格
            {
                if (!ConfigCenter.Instance.GetConfigBool(ConfigType.HighNavOrderInputViewConfig, "is_five_price_type", false))//是否开启统一报价类型
                {
                    if (StrategyParamModel.PriceType.Qty_type == 1 && quot != null)
                    {
                        Price = ContractCodeCenter.GetQutationPriceByPriceType(0, quot.stockData, args.ExchangeNo);
                    }
                    else
                    {
                        Price = args.OrderPrice;
                    }
                }
                else if (quot != null)
                {
                    // With the unified price type on and a quote available, the configured
                    // five_price_type string is parsed and used to pick the quote price.
                    Price = ContractCodeCenter.GetQutationPriceByPriceType(int.Parse(ConfigCenter.Instance.GetConfigStr(ConfigType.HighNavOrderInputViewConfig, "five_price_type")), quot.stockData, args.ExchangeNo);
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

            // Group lookup and row ticking work as in the order copy, but matching against
            // strategies of the copied strategy batch.
            AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);
            if (AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count() != 0)
            {
                var orders = DC.StrategyDC.Ins.FindAll(p => p.BatchNo == args.StrategyBatchNo);
                foreach (AccountItem accountItem in AccountViewModel.Accounts)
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

            // An unknown group falls back to group 0 with every row ticked, overriding the batch
            // match above.
            if (AccountViewModel.AccountGroupInfo == null)
            {
                Alert("未找到相应的账户组，请确认与订单相关的账户组是否存在！");
                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == 0);
                foreach (AccountItem account in AccountViewModel.Accounts)
                {
                    account.IsSelect = true;
                }
            }

            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);

            // Unlike the order copy, the flag is cleared before the volume and strategy fields are
            // set, and no explicit DoCalcQty call follows.
            _copyNotCalc = false;

            AccountViewModel.GetTotalAccountCount();
            if (!ConfigCenter.Instance.GetConfigBool(ConfigType.HighNavOrderInputViewConfig, "is_clear_num_parameter", false))//是否清空委托数量参数
            {
                Volume = args.Volume;
            }
            else
            {
                Volume = 0;
            }

            StrategyParamModel.TimeTypeInfo = StrategyParamModel.TimeTypeInfos.FirstOrDefault(o => o.Name_type == args.TimeTypeInfo);
            StrategyParamModel.MinuteText = args.MinuteText;
            // Start and end times arrive as six-digit "HHmmss" text; for "093000" the parts 09, 30
            // and 00 give 09:30:00. Text shorter than six characters makes Substring throw.
            StrategyParamModel.StartTimeSpan = new TimeSpan(int.Parse(args.StartTimeSpan.Substring(0, 2)), int.Parse(args.StartTimeSpan.Substring(2, 2)), int.Parse(args.StartTimeSpan.Substring(4, 2)));
            StrategyParamModel.EndTimeSpan = new TimeSpan(int.Parse(args.EndTimeSpan.Substring(0, 2)), int.Parse(args.EndTimeSpan.Substring(2, 2)), int.Parse(args.EndTimeSpan.Substring(4, 2)));
            // The strategy name sets one flag on the algorithm model; "vwap+" and "VWAPPLUS" both
            // set VWAPPlus, and unknown names leave every flag untouched.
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
                default:
                    break;
            }
            StrategyParamModel.TradingStyleInfo = StrategyParamModel.TradingStyleInfos.FirstOrDefault(p => p.Name_type == args.TradingStyleInfo);
            StrategyParamModel.ParticipationRate = args.ParticipationRate;
            // The price type is assigned again by name after the other strategy fields have been
            // set.
            StrategyParamModel.PriceType = StrategyParamModel.PriceTypes.FirstOrDefault(o => o.Name_type == args.OrdTypeInfo);
            StrategyParamModel.RelativeLimitPriceInfo = StrategyParamModel.RelativeLimitPriceInfos.FirstOrDefault(o => o.Name_type == args.RelativeLimitPriceInfo);
            StrategyParamModel.ChangeTypestringInfo = StrategyParamModel.ChangeTypestringInfos.FirstOrDefault(p => p.Name_type == args.ChangeTypestringInfo);
            // The volume is copied only when a change type matches the copied name.
            if (StrategyParamModel.ChangeTypestringInfo != null)
                StrategyParamModel.ChangeTypestringInfo.Volume = args.ChangeTypestringInfoVolume;
            StrategyParamModel.RaisingLimitInfo = StrategyParamModel.RaisingLimitInfos.FirstOrDefault(p => p.Name_type == args.RaisingLimitInfoNameType);
            StrategyParamModel.TargetDisplayQty = args.TargetDisplayQty;/*设置目标数显示用于下单时不显示试算数量，通过此字段显示*/
        }

        private void OnStrategyParamLockChanged(SetupTemplateModel strategyConfig, int menuNo)
        {
            // Only the lock event for the constant passed to the StrategyParamModel constructor
            // replaces _localConfig.
            if (menuNo == 11032000)
            {
                _localConfig = strategyConfig;
            }
        }

        /// <summary>
        /// A change of ticked rows recalculates quantities and rechecks asset-change config for the
        /// new selection.
        /// </summary>
        private void OnAccountsSelectedChanged(List<AccountItem> accounts)
        {
            DoCalcQty();
            VerifyChangeConfig();
        }

        /// <summary>
        /// Position or capital changes refresh _calcParam and the bound total available quantity,
        /// without rerunning the per-account calculation.
        /// </summary>
        private void OnPosiOrCapitalChanged()
        {
            GetCalcParam();
            UpdateTotalAvailable();
        }

        /// <summary>
        /// A parameter edit on one row recalculates only that row's quantity and then refreshes its
        /// displayed quantity.
        /// </summary>
        private void OnAccountParamChanged(AccountItem account)
        {
            GetCalcParam();
            Model.ParamCalculateQty(account, _calcParam);
            account.SetViewQty();
        }

        /// <summary>
        /// The edited quantity itself is not used here; Model.TradeCalculateParam derives the row's
        /// other fields from the row and the fresh _calcParam.
        /// </summary>
        private void OnAccountOrderQtyChanged(AccountItem account, long qty)
        {
            GetCalcParam();
            Model.TradeCalculateParam(account, _calcParam);
        }

        /// <summary>
        /// The current allot type code is kept, the allot list rebuilt for the new group and the
        /// same code reselected before recalculating; AllotTypeInfo must be non-null on entry.
        /// </summary>
        private void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            GroupID = accountGroup.GroupID;
            int allotType = AllotTypeInfo.Qty_type;
            AllotTypeInfosInit();
            SetAllotType(allotType);
            DoCalcQty();
        }

        /// <summary>
        /// 普通交易/算法交易切换
        /// </summary>
        /// <param name="isNomalTrade"></param>
        private void OnOrderTypeChanged(bool isNomalTrade)
        {
            // _isStrategy is the inverse of the normal-trading flag; quantity and allot types are
            // rebuilt for the new mode, keeping the current allot code.
            _isStrategy = !isNomalTrade;
            SetQtyTypeInfo();
            SetAllotType(AllotTypeInfo.Qty_type);
            if (isNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = ConfigCenter.Instance.IsShowSplitOrder;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = ConfigCenter.Instance.IsShowSplitLevelsOrder;
                // Bond codes inside the bond type range, except convertible bonds, hide the price
                // type; other codes follow the global visibility config.
                if (SelectedContractCode != null && SelectedContractCode.StockType >= (int)StockCodeType.StockBondStart && SelectedContractCode.StockType <= (int)StockCodeType.StockBondEnd && SelectedContractCode.StockType != (int)StockCodeType.StockConvertibleBond)
                {
                    IsPriceTypeVisiable = false;
                }
                else
                {
                    IsPriceTypeVisiable = ConfigCenter.Instance.IsPriceTypeVisiable;
                }
                // Normal trading always uses the specifics price mode.
                OrderPriceMode = (int)PriceModel.SpecificsPrice;
            }
            else
            {
                SplitOrderParamModel.IsShowSplitParam = false;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = false;
                IsPriceTypeVisiable = false;
                // Algorithm trading hides split options and resets the price type to the first
                // entry in the list.
                PriceTypeInfo = PriceTypeInfos.FirstOrDefault();
            }
            DoCalcQty();
        }

        private void OnStrategyPriceTypeChanged(bool IsChanged)
        {
            DoCalcQty();
        }

        private void SetGridNameGridView(Key hotKeyID, RadGridView gridview)
        {
            this.hotKeyID = hotKeyID;
            // Hot key F2 selects the F2 grid name and title config; any other key selects the F1
            // pair.
            if (hotKeyID == Key.F2)
            {
                SetGridName("HighNavOrderInputViewAccF2");
                configtypeForTitle = ConfigType.HighNavOrderInputViewAccF2;
            }
            else
            {
                SetGridName("HighNavOrderInputViewAccF1");
                configtypeForTitle = ConfigType.HighNavOrderInputViewAccF1;
            }
            gridView = gridview;
        }

        /// <summary>
        /// 条件单下达
        /// </summary>
        /// <param name="obj"></param>
        private void DoPreOrderOK(object obj)
        {
            // The screen price temporarily replaces _calcParam.Price; the old value is written
            // back at the end of the successful path. Price is nullable and read with .Value, so a
            // null price throws here.
            GetCalcParam();
            double oldPrice = _calcParam.Price;
            _calcParam.Price = Price.Value;
            if (!ConfigDataCenter.IsPreOrder)
            {
                Alert("当前没有下达条件单的权限，请联系管理员开启！");
                return;
            }
            // A price under 0.000001 counts as missing only when the current price type needs a
            // price.
            if (Price < 0.000001 && NeedPrice())
            {
                Alert("请输入" + _calcParam.PriceText + "！");
                return;
            }
            // A zero volume is accepted only for the target direction.
            if (_calcParam.Volume == 0 && _calcParam.Dir != Direction.TARGET)
            {
                Alert("请输入数量参数！");
                return;
            }
            // ValidateControl returns true when the form is invalid; focus then goes back to the
            // RadWatermarkTextBox passed as the command parameter.
            CheckUnSqrAcco();
            if (ValidateControl())
            {
                if (obj != null)
                {
                    (obj as RadWatermarkTextBox).Focus();
                }
                return;
            }
            // Only rows with a nonzero OrderQty are handed to the pre-order model.
            PreOrderViewModel.DoPreOrderOK(obj, _calcParam, AccountViewModel.Accounts.Where(p => p.OrderQty != 0).ToList());
            DoAfterOrder();
            _calcParam.Price = oldPrice;
        }

        /// <summary>
        /// 高级设置变化，更新已选账户的下达量/下达额界限
        /// </summary>
        /// <param name="configType"></param>
        private void OnAdvancedSettingsChange(ConfigType configType)
        {
            // Nothing changes unless DelegationQty is on. A configured limit of 0 keeps each
            // ticked row's own value, so max 0 and min 200 leaves every max untouched and sets
            // every min to 200; the amount range works the same way with decimal zero.
            if (ConfigCenter.Instance.GetConfigBool(configType, "DelegationQty", false))
            {
                DelegationQtyEnum selectType = ConfigCenter.Instance.GetConfigEnum<DelegationQtyEnum>(configType, "DelegationQtySelect", DelegationQtyEnum.Default);
                if (selectType == DelegationQtyEnum.QtyRange)
                {
                    int qtyMax = ConfigCenter.Instance.GetConfigInt(configType, "SubOrderQryMax", 0);
                    int qtyMin = ConfigCenter.Instance.GetConfigInt(configType, "SubOrderQryMin", 0);
                    foreach (var account in AccountViewModel.Accounts.Where(o => o.IsSelect))
                    {
                        account.SubOrderQryMax = qtyMax == 0 ? account.SubOrderQryMax : qtyMax;
                        account.SubOrderQryMin = qtyMin == 0 ? account.SubOrderQryMin : qtyMin;
                    }
                }
                else if (selectType == DelegationQtyEnum.AmountRange)
                {
                    decimal amountMax = ConfigCenter.Instance.GetConfigDecimal(configType, "SubOrderAmountMax", decimal.Zero);
                    decimal amountMin = ConfigCenter.Instance.GetConfigDecimal(configType, "SubOrderAmountMin", decimal.Zero);
                    foreach (var account in AccountViewModel.Accounts.Where(o => o.IsSelect))
                    {
                        account.SubOrderAmountMax = amountMax == decimal.Zero ? account.SubOrderAmountMax : amountMax;
                        account.SubOrderAmountMin = amountMin == decimal.Zero ? account.SubOrderAmountMin : amountMin;
                    }
                }
            }
        }

        protected override List<OrderQtyTypeInfo> AccountsInitAllotTypes()
        {
            // The specified-sequence allot option is added on top of the base list only for the
            // listed quantity type codes; with no quantity type the base list is returned
            // unchanged.
            var temp = base.AccountsInitAllotTypes();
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
                        temp.Add(new OrderQtyTypeInfo("指定顺序", (int)SetOrderAllotTType.Specify_Seq));
                        break;

                }
            }
            return temp;
        }
        /// <summary>
        /// 账户分配-指定顺序 的设置改变
        /// </summary>
        /// <param name="e"></param>
        private void OnAccountSetChanged(SysParamAccountSetArg e)
        {
            // Only changes to the specified-sequence allocation setting trigger a recalculation.
            if (e.OrderType == "账户分配-指定顺序")
            {
                DoCalcQty();
            }
        }

        #region 业务
        /// <summary>
        /// 选中证券代码改变
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="code"></param>
        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {

            // Only a real code change passes the code number (0 for none) and quantity type to the
            // account model, sets default strategy times and recomputes price-type visibility;
            // bonds always hide it, others follow config in normal trading.
            if (isChanged)
            {
                AccountViewModel.SetCodeInfo(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);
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

            // Registration price limits on the model are cleared on every call, whether or not the
            // code changed.
            Model.RegistCallLimitMaxPrice = 0;
            Model.RegistCallLimitMinPrice = 0;
            Model.IfRegistMaxPriceLimit = false;
            Model.IfRegistMinPriceLimit = false;
            Model.RegistLimitMaxPrice = 0;
            Model.RegistLimitMinPrice = 0;
            // With the "ldpassive01" broker the algorithm limit price is cleared, and the float
            // ratio is zeroed while the passive price mode is on.
            if (StrategyParamModel?.StrategyExecBroker?.strategy_exec_broker == "ldpassive01")//算法注册制价格重置
            {
                StrategyParamModel.LimitPrice = null;

                if (LDPassivePriceMode)
                {
                    FloatRatio = 0;
                }
            }
            // The split quantity limit and the split-level code are set after the base handler,
            // and only for a changed, non-null code.
            base.OnStockCodeChanged(isChanged, code);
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
        /// 方向改变
        /// </summary>
        /// <param name="dir"></param>
        protected override void OnDirChanged(int dir)
        {
            // The split model receives the direction before the base handler runs, while its
            // button style is read after it, together with the account model's direction; the new
            // direction is then published.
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
            // The price mode is recomputed after the base handler updates the price type, since
            // PriceModeChange reads PriceTypeInfo.
            base.OnPriceTypeChanged(isChanged, value);
            PriceModeChange();
        }

        public override void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice)
        {
            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
            // Null quotes are passed to the base handler only; a real quote updates _calcParam's
            // live data, the split model, the rows' strike quantity and the algorithm price
            // decimals.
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
            // The base call builds _calcParam; the allot type it set is then replaced by the NULL
            // allot entry, and the client type is set.
            base.GetCalcParam();
            _calcParam.AllotTypeInfo = new OrderQtyTypeInfo("无", (int)SetOrderAllotTType.NULL);
            _calcParam.ClientType = _clientType;

            // Only missing references are filled, so a _calcParam that already carries models
            // keeps them.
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

            // EqualDistribution is copied from the local config on every call; _localConfig must
            // be non-null here.
            _calcParam.EqualDistribution = _localConfig.EqualDistribution;
            // In algorithm mode with the MakeTrades_Price price type, the price is the last price
            // when above 0.001, else the previous close.
            if (_calcParam.StrategyParamModel != null && !_calcParam.StrategyParamModel.IsNomalTrade && _calcParam.StrategyParamModel.PriceType != null && _calcParam.StrategyParamModel.PriceType.Qty_type == (int)SetOrderOrdTType.MakeTrades_Price && RealTimeData != null)
            {
                _calcParam.Price = RealTimeData.LastPrice > 0.001 ? RealTimeData.LastPrice : RealTimeData.PrevClose;
            }
            _calcParam.IsCommand = false;
            _calcParam.IsHK = false;
            _calcParam.IsArithmeticTrade = StrategyParamModel == null ? false : StrategyParamModel.IsArithmeticTrade;
            _calcParam.IsSplitOrder = SplitOrderParamModel == null ? false : SplitOrderParamModel.IsDoSplitOrder;
            _calcParam.IsSplitLevelsOrder = SplitLevelsOrderParamModel == null ? false : SplitLevelsOrderParamModel.IsDoSplitLevelsOrder;
            _calcParam.NeedPrice = NeedPrice();
            _calcParam.SliceQuantity = StrategyParamModel == null ? 0 : StrategyParamModel.GetSliceQuantity();

            // Only ticked rows feed the per-account parameters; with no account model an empty
            // list is used.
            IEnumerable<AccountItem> accounts = AccountViewModel == null ? new List<AccountItem>() : AccountViewModel.Accounts.Where(p => p.IsSelect);
            if (accounts != null)
            {
                GetAccountCalcParam(accounts.ToList());
            }

            // Min-amount clash warnings are cleared before each calculation; DoCalcQty later
            // copies _calcParam's values back to the account model.
            if (AccountViewModel != null)
            {
                AccountViewModel.MaxUseMinAmtVisible = Visibility.Collapsed;
                AccountViewModel.MaxUseMinAmtClashStr = "";
            }
            _calcParam.MaxUseMinAmtClashStr = "";
            _calcParam.MaxUseMinAmtVisible = Visibility.Collapsed;
            _calcParam.MaxUseMinAmtWarn = _localConfig.MaxUseMinAmtWarn;
            // Fixed operation-way codes for normal, strategy, pre-order and pre-strategy
            // submissions are written on every call.
            _calcParam.OrderOperWay = "120";
            _calcParam.StrategyOperWay = "1120";
            _calcParam.PreOrderOperWay = "2120";
            _calcParam.PreStrategyOperWay = "3120";
            _calcParam.PriceText = PriceText;

            // Aggregates are computed last because they read totals from the account model and
            // values set above.
            _calcParam.GroupID = GroupID;
            GetAggregateData();

        }

        /// <summary>
        /// 聚合量
        /// </summary>
        public void GetAggregateData()
        {
            // Creates an empty _calcParam when none exists, so callers can read totals even before
            // GetCalcParam.
            if (_calcParam == null)
            {
                _calcParam = new CalcParam();
            }
            if (AccountViewModel == null)
            {
                return;
            }
            // A minimum unit of 0 or a missing code falls back to a 100-share lot for the rounding
            // below.
            int MinUnit = SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit;//默认值为0会导致除数为0
            MinUnit = MinUnit == 0 ? 100 : MinUnit;
            _calcParam.TotalAccountCount = AccountViewModel.GetTotalAccountCount();
            _calcParam.TotalWeightRatio = AccountViewModel.TotalWeightRatio;
            _calcParam.TotalNAV = AccountViewModel.TotalNAV;
            _calcParam.TotalProductNAV = AccountViewModel.TotalProductNAV;
            // The account model's total available amount is written to both the bound
            // AvailableAmtTotal and _calcParam.
            AvailableAmtTotal = _calcParam.TotalAvailableAmt = AccountViewModel.TotalAvailableAmt;
            _calcParam.TotalBeginPosiQty = AccountViewModel.TotalBeginPosiQty;
            _calcParam.TotalPosiQty = AccountViewModel.TotalPosiQty;
            _calcParam.TotalBeginAmt = AccountViewModel.TotalBeginAmt;
            // For buy or target with a price-needing type: a price of 0 or less gives 0, otherwise
            // total amount / AllAMT rounded down to the lot, e.g. 1,000,050 / 12.5 = 80,004,
            // giving 80,000 with a lot of 100. Without a price, the upper limit price is the
            // divisor; no live data leaves the previous value.
            if (IsSelectBuy || IsAimRatio)
            {
                if (NeedPrice())
                {
                    if (Price <= 0)
                    {
                        _calcParam.TotalAvailableQty = 0;
                    }
                    else
                    {
                        _calcParam.TotalAvailableQty = (long)(AccountViewModel.TotalAvailableAmt / _calcParam.AllAMT) / MinUnit * MinUnit;
                    }
                }
                else
                {
                    if (RealTimeData != null)
                    {
                        _calcParam.TotalAvailableQty = RealTimeData.UpperLimitPrice > 0 ? (long)(_calcParam.TotalAvailableAmt / RealTimeData.UpperLimitPrice) / MinUnit * MinUnit : 0;
                    }
                }
            }
            else if (IsSelectSell)
            {
                // For a sell the total comes straight from the account model's sellable quantity;
                // with no direction selected the value is left as it was.
                _calcParam.TotalAvailableQty = AccountViewModel.TotalAvailableSellQty;
            }
        }

        private void UpdateTotalAvailable()
        {
            // Only copies the last computed total into the bound property, so GetCalcParam must
            // run first to refresh it.
            AvailableQtyTotal = _calcParam.TotalAvailableQty;
        }
        /// <summary>
        /// 按钮快捷项个数
        /// </summary>
        /// <param name="qtyType"></param>
        public void SetQuickQtyType(int qtyType)
        {
            // An unknown quantity type code leaves the current selection unchanged.
            if (QtyTypeInfos != null)
            {
                var value = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == qtyType);
                if (value != null)
                {
                    QtyTypeInfo = value;
                }
            }
        }
        /// <summary>
        /// 修改快捷键参数
        /// </summary>
        private ICommand _modifyKJSParamCommand;
        /// <summary>
        /// Built once on first read, using the Prism DelegateCommand rather than the Telerik one
        /// used by OKPreOrderCommand.
        /// </summary>
        public ICommand ModifyKJSParamCommand
        {
            get
            {
                if (_modifyKJSParamCommand == null)
                {
                    _modifyKJSParamCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoModifyKJSParamCommand);
                }
                return _modifyKJSParamCommand;
            }
        }
        /// <summary>
        /// Uses the same parameter view model as DoSetParam but a different view; the screen
        /// reloads only when the dialog returns true.
        /// </summary>
        private void DoModifyKJSParamCommand()
        {
            HighNavOrderParamDlgViewModel paramVM = new HighNavOrderParamDlgViewModel();
            bool? result = this.ShowDialog<HighNavOrderKJSParamDlgView>(paramVM);
            if (result == true)
            {
                ReLoadViewByConfigChange();
            }
        }
        public override void DoSetParam()
        {
            HighNavOrderParamDlgViewModel paramVM = new HighNavOrderParamDlgViewModel();
            bool? result = this.ShowDialog<HighNavOrderParamDlgView>(paramVM);
            if (result == true)
            {
                ReLoadViewByConfigChange();
            }
        }

        /// <summary>
        /// 根据参数设置界面的配置修改，重绘当前视图界面
        /// </summary>
        private void ReLoadViewByConfigChange()
        {
            // Config is reloaded before target types, shortcuts and price mode, since each reads
            // _localConfig; a param-changed event with this client type is then published and
            // focus is restored.
            LoadHighNavConfig(_configType);
            TargetTypeInit();
            ChangeKJQ();
            PriceModeChange();

            this.EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs
            {
                ClientType = _clientType,
            });
            NotifyControlFocusHandler("ParamUpdate");
        }


        /// <summary>
        /// Returns true when the form is invalid; a missing group or account list is only logged,
        /// with no alert, and callers stop.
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

        public override void DoCalcQty()
        {
            // _notCalc skips exactly one call and clears itself; _copyNotCalc skips every call
            // until the copy method clears it.
            if (this._notCalc)
            {
                this._notCalc = false;
                return;
            }
            if (this._copyNotCalc)  //复制完成之后会再次执行
            {
                return;
            }
            // The work is queued on the plugin's work dispatcher and runs later, so the account
            // model is checked again inside.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (AccountViewModel == null || AccountViewModel.Accounts == null)
                {
                    return;
                }
                // Checkboxes are reset and parameters, total and custom column refreshed before
                // quantities are calculated.
                AccountViewModel.ReSetAllCheckBox();
                GetCalcParam();
                UpdateTotalAvailable();
                InitCustomFieldDisplay();

                double oldPrice;

                // The specified-sequence allot type takes the grouped path in DoCalcQtyInSqr;
                // other types calculate row by row.
                if (_calcParam.AllotTypeInfo?.Qty_type == (int)SetOrderAllotTType.Specify_Seq)//指定顺序
                {
                    DoCalcQtyInSqr();
                }
                else
                {
                    // Registration limit flags are cleared so IfCanOrder only reports limits
                    // raised by this pass.
                    Model.IfRegistMaxPriceLimit = false;
                    Model.IfRegistMinPriceLimit = false;
                    Model.RegistLimitMaxPrice = 0;
                    Model.RegistLimitMinPrice = 0;

                    // Every row is passed to the model, ticked or not.
                    foreach (var account in AccountViewModel.Accounts)//非指定顺序试算
                    {
                        Model.TradeCalculateQty(account, _calcParam);
                    }

                    #region 更新算法页试算量
                    // The algorithm single maximum is the sum of each ticked row's SubOrderQty
                    // rounded down to hundreds, e.g. 250 and 1,180 give 200 + 1,100 = 1,300; it is
                    // saved to config at once.
                    var selectedAccount = AccountViewModel.Accounts.Where(o => o.IsSelect && o.CalcOrderQty > 0)?.ToList();
                    if (selectedAccount.Any())
                    {
                        StrategyParamModel.SingleMaxQty = selectedAccount.Sum(o => (int)(o.SubOrderQty / 100d) * 100);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.ConversionBoardTraceFlagSet, "SingleMaxQty", StrategyParamModel.SingleMaxQty);
                        ConfigCenter.Instance.SaveConfig(ConfigType.ConversionBoardTraceFlagSet);
                        //下达量界限值
                        StrategyParamModel.SubOrderQryMin = selectedAccount.Min(o => o.SubOrderQryMin);
                        // The limits shown on the algorithm page span all ticked rows: the
                        // smallest minimum and the largest maximum.
                        StrategyParamModel.SubOrderQryMax = selectedAccount.Max(o => o.SubOrderQryMax);
                        //下达额界限值
                        StrategyParamModel.SubOrderAmountMin = selectedAccount.Min(o => o.SubOrderAmountMin);
                        // Amount limits use the same smallest-minimum, largest-maximum rule.
                        StrategyParamModel.SubOrderAmountMax = selectedAccount.Max(o => o.SubOrderAmountMax);
                    }
                    #endregion
                }

                // Registration tips are shown once; the flag is cleared before IfCanOrder logs any
                // messages.
                if (IsShowRegistTips)
                {
                    IsShowRegistTips = false;
                    IfCanOrder();
                }

                AccountViewModel.MaxUseMinAmtVisible = _calcParam.MaxUseMinAmtVisible;
                AccountViewModel.MaxUseMinAmtClashStr = _calcParam.MaxUseMinAmtClashStr;

                // oldPrice receives the value returned by SumOrderQty and is passed to
                // Model.CalcEnable below.
                oldPrice = AccountViewModel.SumOrderQty();

                // With remaining-auto-cancel on and a nonzero price, the sum is recomputed when
                // CalcEnable returns true.
                if (_localConfig.RemainAutoDel && _calcParam.Price != 0)//剩余自动撤单，向后补单
                {
                    if (Model.CalcEnable(oldPrice, AccountViewModel.Accounts.Where(p => p.IsSelect), _calcParam))
                    {
                        AccountViewModel.SumOrderQty();
                    }
                }
                // Row display quantities and derived fields are refreshed for all rows before the
                // grid aggregates are updated.
                AccountViewModel.SetViewQty();
                Model.MultiTradeCalculateParam(AccountViewModel.Accounts, _calcParam);
                //刷新页面
                UpdateAggregates(gridView, PluginID, AccountViewModel);
            });
        }

        private void DoCalcQtyInSqr()
        {
            // Returns without work when parameters or the account model are missing.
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
                // Accounts still without an assigned order are reported through the message log on
                // the account model's dispatcher.
                var tiplist = _calcParam.SetSqrAccountsInfo(AccountViewModel.Accounts, Dir);
                if (tiplist != null && tiplist.Length > 0)
                {
                    AccountViewModel.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageLogCenter.Instance.AddErrorMessage(string.Join(",", tiplist) + "账户未完成分配顺序,请分配后再进行操作");

                    }), "DoCalcQtyInSqr");
                }

                if (AccountViewModel.Accounts == null || AccountViewModel.Accounts.Count <= 0) return;

                // Every row is reset before the grouped calculation; a target direction is
                // recorded on the rows as buy. QtyParameter is zeroed with
                // m_IsNeedChangeQtyParameter off, and the flag is switched back on afterwards.
                foreach (var acc in AccountViewModel.Accounts)//默认值的读取重置
                {
                    acc.CalcOrderQty = 0;
                    acc.CalcRemarkInfo = string.Empty;
                    acc.Direction = _calcParam.Dir == (int)Direction.TARGET ? (int)Direction.BUY : _calcParam.Dir;
                    acc.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    acc.OtherExchQty = 0;
                    acc.m_IsNeedChangeQtyParameter = false;
                    acc.QtyParameter = 0;
                    acc.m_IsNeedChangeQtyParameter = true;
                    acc.OrderPrice = _calcParam.Price;
                    var CommActualLimitPrice = _calcParam.Price;
                    // With IsCommand set and no price, the limit price comes from the last price:
                    // target uses it as is, buy adds the row's ratio and sell subtracts it, e.g.
                    // last 10 and ratio 0.02 give 10.2 or 9.8. Non-bond codes are then capped at a
                    // nonzero upper limit for buy or floored at a nonzero lower limit for sell.
                    if (_calcParam.IsCommand && _calcParam.Price <= 0)
                    {
                        CommActualLimitPrice = _calcParam.Dir == Direction.TARGET ? _calcParam.LastPrice : _calcParam.Dir == Direction.BUY ? (1 + acc.CommNoLimitPriceRatio) * _calcParam.LastPrice : (1 - acc.CommNoLimitPriceRatio) * _calcParam.LastPrice;
                        if (_calcParam.Stockcode == null || (_calcParam.Stockcode.StockType < (int)StockCodeType.StockBondStart || _calcParam.Stockcode.StockType > (int)StockCodeType.StockBondEnd || _calcParam.Stockcode.StockType == (int)StockCodeType.StockConvertibleBond))
                        {
                            if (_calcParam.Dir == Direction.BUY && _calcParam.RealTimeData != null && _calcParam.RealTimeData.UpperLimitPrice != 0)
                            {
                                CommActualLimitPrice = Math.Min(CommActualLimitPrice, _calcParam.RealTimeData.UpperLimitPrice);
                            }
                            else if (_calcParam.Dir == Direction.SELL && _calcParam.RealTimeData != null && _calcParam.RealTimeData.LowerLimitPrice != 0)
                            {
                                CommActualLimitPrice = Math.Max(CommActualLimitPrice, _calcParam.RealTimeData.LowerLimitPrice);
                            }
                        }
                    }
                    acc.CommActualLimitPrice = CommActualLimitPrice;
                    acc.AllAMT = _calcParam.AllAMT;
                    acc.OrderAmt = 0;
                    acc.OtherExchOrderAmt = 0;
                    // Without a code the exchange defaults to SH.
                    acc.ExchangeNo = _calcParam.Stockcode == null ? (int)ExchangeType.SH : _calcParam.Stockcode.ExchangeNo;
                    acc.OrderOtyMinUnit = _calcParam.MinUnit;
                    acc.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    acc.CalcRemarkInfo = "";
                    // A ticked row starts with the remark that its calculated quantity is 0.
                    if (acc.IsSelect)
                    {
                        acc.CalcRemarkInfo = acc.ProductName + "-" + acc.ExchGroupName + "计算订单数量为0";
                    }
                }

                // Registration flags are cleared before the grouped pass. Each group under one
                // SqrAcco key is handled together: for each row, the other rows' CalcOrderQty are
                // summed and signed by the first other row's dir, 1 giving plus, anything else
                // minus.
                if (_calcParam.SqrAcco != null && _calcParam.SqrAcco.Count > 0)
                {
                    Model.IfRegistMaxPriceLimit = false;
                    Model.IfRegistMinPriceLimit = false;
                    Model.RegistLimitMaxPrice = 0;
                    Model.RegistLimitMinPrice = 0;
                    //以同一股本为单位进行处理
                    foreach (var stock in _calcParam.SqrAcco)
                    {
                        //获取同一股本的账户
                        var accounts = stock.Value;
                        if (accounts == null || accounts.Count() <= 0) continue;

                        foreach (var account_item in accounts)
                        {
                            //获取所有的反方向的账户
                            var directionAccounts = accounts.Where(p => !(p.AssetAccoNo == account_item.AssetAccoNo && p.ExchGroupNo == account_item.ExchGroupNo));
                            long? otherSum = 0;
                            if (directionAccounts != null && directionAccounts.Count() > 0)
                            {
                                // With two other rows at 300 and 200, a first dir of 1 gives +500
                                // and any other dir gives −500; this signed sum goes to
                                // TradeCalculateQty with the whole group.
                                int sumDir = directionAccounts.FirstOrDefault()?.dir == 1 ? 1 : -1;
                                otherSum = directionAccounts.Sum(o => o.CalcOrderQty) * sumDir;
                            }
                            Model.TradeCalculateQty(account_item, _calcParam, otherSum.Value, accounts);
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
            // Only forwards to the base handler.
            base.OnPriceChanged(isChanged, value);
        }

        /// <summary>
        /// 下单前风控计算
        /// </summary>
        public override void DoRiskCalc()
        {
            // Requires at least one ticked row with a positive calculated quantity.
            if (AccountViewModel.Accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0).Count() <= 0)
            {
                Alert("试算数量为0！");
                return;
            }
            GetCalcParam();
            // One business batch number covers the risk query for all rows and is passed on to the
            // risk display.
            int bizNo = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.WTPICCJSL);
            var result = Model.GetMultiRiskInfos(AccountViewModel.Accounts.ToArray(), bizNo, _calcParam);
            RiskModel.ShowCommandInfoRsps(result, bizNo, StrategyParamModel.IsArithmeticTrade ? 4 : 2, true, true, _localConfig.ExchangeRiskReOrder);//可编辑 全额价格
            // The risk dialog is modal; only a true result goes on to re-allocation or ordering.
            bool? dlgResult = ShowDialog<MultiRiskCalcView>(RiskModel);
            if (dlgResult == true)
            {
                // With exchange-risk reorder on, results with action "4" and flag 1 cap the order
                // at their smallest risk_return_qty. Matching rows are found by exchange group,
                // asset account and product, and dirRiskLimit ends as the Direction of the last
                // row in the loop.
                if (_localConfig.ExchangeRiskReOrder && this.RiskModel.ResultDataList != null)
                {
                    //按风控返回的可下达数量重新分配账户数量
                    var risk_limit_datas = this.RiskModel.ResultDataList.Where(o => o.risk_rule_action == "4" && o.trade_risk_flag == 1);
                    if (risk_limit_datas != null && risk_limit_datas.Count() > 0)
                    {
                        double min_risk_return_qty = risk_limit_datas.Select(o => o.risk_return_qty).Min();
                        List<AccountItem> accountNagtive = new List<AccountItem>();
                        int dirRiskLimit = 0;
                        foreach (var item in AccountViewModel.Accounts)
                        {
                            dirRiskLimit = item.Direction;
                            if (risk_limit_datas.FirstOrDefault(o => o.exch_group_no == item.ExchGroupNo && o.asset_acco_no == item.AssetAccoNo && o.pd_no == item.PdNo) != null)
                            {
                                accountNagtive.Add(item);
                            }
                        }



                        var oldSum =  accountNagtive.Sum(o => o.OrderQty);
                        var oldqry = (double)oldSum;
                        // Each matching row is scaled by limit / old total and rounded down to a
                        // lot: limit 1,000 with rows 800 and 700 (total 1,500) gives 533→500 and
                        // 466→400, total 900.
                        double bl = min_risk_return_qty / oldqry;
                        int minUnit = _calcParam.MinUnit == 0 ? 100 : _calcParam.MinUnit;
                        foreach (var item in accountNagtive)
                        {
                            item.OrderQty = ((long)((double)(bl * (double)item.OrderQty)) / minUnit) * minUnit;
                        }
                     
                        var nowSum = accountNagtive.Sum(o => o.OrderQty);
                        double recive_risk_return_qty = (double)nowSum;
                        // The gap to the limit is rounded down to whole lots; in the example 1,000
                        // − 900 leaves a surplus of 100, one lot.
                        long surplus = ((long)(min_risk_return_qty - recive_risk_return_qty) / minUnit) * minUnit;//按minUnit取差值
                        // Buys draw from the account with the most money left, and sells from the
                        // account with the most sellable quantity left. The loop stops once
                        // surplus falls below one lot, or when that account has nothing left to
                        // take.
                        while (surplus >= minUnit)
                        {
                            if (dirRiskLimit == 1)//买入从账户余额最大账户开始添加
                            {
                                var max_available_account = AccountViewModel.Accounts.OrderByDescending(o => (o.AccountInfo.ReferAvailable - o.OrderAmt)).FirstOrDefault();
                                if (max_available_account != null)
                                {
                                    // The buy top-up divides remaining money by _calcParam.Price
                                    // and rounds down to whole lots; rows are chosen from all
                                    // rows, not only the matched ones.
                                    var available_qty = (long)((max_available_account.AccountInfo.ReferAvailable - max_available_account.OrderAmt) / _calcParam.Price) / minUnit * minUnit; //要增加minUnit整数倍
                                    if (available_qty <= 0)
                                    {
                                        break;
                                    }
                                    if (available_qty > surplus)
                                    {
                                        available_qty = surplus;
                                    }
                                    max_available_account.OrderQty += available_qty; surplus -= available_qty;
                                }
                            }
                            else//卖出从账户可用最大账户开始添加
                            {
                                var max_available_account = AccountViewModel.Accounts.OrderByDescending(o => o.StockPositionInfo.OrderAvailableQty - o.OrderQty.Value).FirstOrDefault();
                                if (max_available_account != null)
                                {
                                    // The sell top-up takes the raw remaining sellable quantity,
                                    // not rounded to lots, capped at the surplus.
                                    var available_qty = (long)(max_available_account.StockPositionInfo.OrderAvailableQty - (double)max_available_account.OrderQty);
                                    if (available_qty <= 0)
                                    {
                                        break;
                                    }
                                    if (available_qty > surplus)
                                    {
                                        available_qty = surplus;
                                    }
                                    max_available_account.OrderQty += available_qty; surplus -= available_qty;
                                }

                            }
                        }

                        // After re-allocation the whole check runs again with the new quantities,
                        // including a new dialog.
                        DoRiskCalc();//再次风控检测
                        return;
                    }
                }
              
                // FromRisk stops DoOK from reopening the risk dialog and is passed to the order
                // code; it is reset afterwards.
                FromRisk = true;
                DoOK();
                FromRisk = false;
            }
        }

        public override void DoOK()
        {
            // The order button is disabled during submission and enabled again on each return
            // path.
            IsOrderEnable = false;
            LogHelper.Logger.Debug("多账户交易下单开始");
            // With risk-before-order on, the risk dialog runs first and comes back into DoOK with
            // FromRisk set.
            if (!FromRisk && _localConfig.BeforOrderDoRisk)
            {
                DoRiskCalc();
                IsOrderEnable = true;
                return;
            }
            this.CheckUnSqrAcco();
            if (ValidateControl())
            {
                IsOrderEnable = true;
                return;
            }
            // IfCanOrder only logs messages; the order is sent regardless.
            IfCanOrder();
            DoOrder();
            IsOrderEnable = true;
        }

        public void IfCanOrder()
        {
            string errorMsg = null;
            // Flags a price outside the nonzero call-auction range [min, max]; each check logs
            // only when the normal-trading or algorithm-trading message flag is on, and errorMsg
            // is not returned.
            if ((Model.RegistCallLimitMaxPrice != 0 && (Model.CalcPrice != 0) && Model.CalcPrice > Model.RegistCallLimitMaxPrice)
                 || (Model.RegistCallLimitMinPrice != 0 && (Model.CalcPrice != 0) && Model.CalcPrice < Model.RegistCallLimitMinPrice))
            {
                if ((StrategyParamModel.IsArithmeticTrade == false && _localConfig.RegistTradePriceMsg) || (StrategyParamModel.IsArithmeticTrade == true && _localConfig.RegistArithmeticPriceMsg))
                {
                    errorMsg = string.Format("输入价格{0:N2}超过注册制规则限制范围价格[{1:N2},{2:N2}]!", Model.CalcPrice, Model.RegistCallLimitMinPrice, Model.RegistCallLimitMaxPrice);
                    MessageLogCenter.Instance.AddErrorMessage(errorMsg);
                }
            }
            if (Model.IfRegistMaxPriceLimit)
            {
                if ((StrategyParamModel.IsArithmeticTrade == false && _localConfig.RegistTradePriceMsg) || (StrategyParamModel.IsArithmeticTrade == true && _localConfig.RegistArithmeticPriceMsg))
                {
                    errorMsg = string.Format("输入价格{0:N2}高于注册制规则限制最高价格{1:N2}!", Model.CalcPrice, Model.RegistLimitMaxPrice);
                    MessageLogCenter.Instance.AddErrorMessage(errorMsg);
                }
            }
            if (Model.IfRegistMinPriceLimit)
            {
                if ((StrategyParamModel.IsArithmeticTrade == false && _localConfig.RegistTradePriceMsg) || (StrategyParamModel.IsArithmeticTrade == true && _localConfig.RegistArithmeticPriceMsg))
                {
                    errorMsg = string.Format("输入价格{0:N2}低于注册制规则限制最低价格{1:N2}!", Model.CalcPrice, Model.RegistLimitMinPrice);
                    MessageLogCenter.Instance.AddErrorMessage(errorMsg);
                }
            }
        }


        public override void DoOrder()
        {
            // The base runs first and SendList is rebuilt on each call; the concatenated record is
            // stored on _calcParam before any path uses it.
            base.DoOrder();
            SendList = new List<WELVAVEX.Client.DataCenter.OrderInfo>();
            long totalOrderQty = 0;
            int VirtualAccountCount = 0;  //虚拟账户的数量
            _calcParam.AccoConcatInfo = GetAccoConcatInfo();
            if (StrategyParamModel.IsArithmeticTrade)
            {
                LogHelper.Logger.Debug("算法单下达");
                string errorMsg = string.Empty;
                // A failed algorithm submission alerts only when it returns a non-blank message; a
                // failure with a blank message goes on to DoAfterOrder.
                if (!StrategyParamModel.DoStrategy(FromRisk, AccountViewModel.Accounts.ToArray(), _calcParam, ref errorMsg) && !string.IsNullOrWhiteSpace(errorMsg))
                {
                    Dispatcher.Invoke(() =>
                    {
                        Alert(errorMsg);
                    }, "DoOrder");
                    return;
                }
            }
            else
            {
                LogHelper.Logger.Debug("普通交易下达");
                // Split ordering takes priority over split-level ordering; plain multi-account
                // orders are built only when neither is on. Each path gets a fresh batch number.
                if (SplitOrderParamModel.IsDoSplitOrder)
                {
                    var objList = SplitOrderParamModel.GenerationMulitSplitOrder(ref totalOrderQty, ref VirtualAccountCount, DC.CommomDC.Ins.GetBizBatchNo(BizNoType.WTPICCJSL), AccountViewModel.Accounts.ToList(), _calcParam);
                    SendList.AddRange(objList);
                }
                else if (SplitLevelsOrderParamModel.IsDoSplitLevelsOrder)
                {
                    var objList = SplitLevelsOrderParamModel.GenerationMulitSplitOrder(ref totalOrderQty, ref VirtualAccountCount, DC.CommomDC.Ins.GetBizBatchNo(BizNoType.WTPICCJSL), AccountViewModel.Accounts.ToList(), _calcParam);
                    SendList.AddRange(objList);
                }
                else
                {
                    var objList = Model.GenerationMutilOrder(ref totalOrderQty, ref VirtualAccountCount, DC.CommomDC.Ins.GetBizBatchNo(BizNoType.WTPICCJSL), AccountViewModel.Accounts.ToList(), _calcParam);
                    SendList.AddRange(objList);
                }
                // All normal-trading orders go through risk confirmation with the total quantity
                // and FromRisk, under the order supervision config.
                RiskModel.OrderConfirm(SendList, AccountViewModel.Accounts.ToArray(), _calcParam, totalOrderQty, FromRisk, ConfigType.OrderSupervision);
            }

            DoAfterOrder();
        }


        /// <summary>
        /// 获取组合记录
        /// </summary>
        /// <returns></returns>
        private string GetAccoConcatInfo()
        {
            //组合记录
            string AccoConcatInfo = "";
            // The direction label is a target variant when IsAimRatio is set, otherwise buy or,
            // for any non-buy, sell. Group, code, Volume, Price and the algorithm name lists are
            // read without null checks, so they must be set before ordering.
            if (StrategyParamModel.IsArithmeticTrade) //算法
            {
                AccoConcatInfo = JSONHelper.MultiStrategyParamToJSONStringForCopyCommInfo(this.AccountViewModel.AccountGroupInfo.GroupID.ToString(), SelectedContractCode.StockCode, "",
                    this.IsAimRatio == true ? (this.IsAimRatioBuy == true ? "目标买入" : (this.IsAimRatioSell == true ? "目标卖出" : "目标")) : (this.IsSelectBuy == true ? "买入" : "卖出"),
                    QtyTypeInfo.Name_type,
                    (double)(this.Volume.Value),
                    AllotTypeInfo == null ? "" : AllotTypeInfo.Name_type,
                    (double)this.Price.Value,
                    StrategyParamModel.TimeTypeInfo.Name_type,
                    StrategyParamModel.MinuteText == null ? "0" : StrategyParamModel.MinuteText,
                    this.StrategyParamModel.StartTimeSpan.ToString(),
                    this.StrategyParamModel.EndTimeSpan.ToString(),
                    this.StrategyParamModel.AlgorithmPolicy,
                    StrategyParamModel.PriceType.Name_type,
                    StrategyParamModel.TradingStyleInfo?.Name_type,
                    StrategyParamModel.ParticipationRate,
                    StrategyParamModel.RelativeLimitPriceInfo.Name_type,
                    StrategyParamModel.ChangeTypestringInfo.Name_type,
                    (StrategyParamModel.ChangeTypestringInfo.Volume == null ? 0 : (double)StrategyParamModel.ChangeTypestringInfo.Volume.Value),
                    false,
                    StrategyParamModel.RaisingLimitInfo.Name_type,
                    StrategyParamModel.TargetDisplayQty);
            }
            else  //非算法
            {
                // The normal-trading record carries the price type name and whether split ordering
                // is on.
                AccoConcatInfo = JSONHelper.MultiOrderParamToJSONStringForCopyCommInfo(this.AccountViewModel.AccountGroupInfo.GroupID.ToString(), SelectedContractCode.StockCode,
                    this.IsAimRatio == true ? (this.IsAimRatioBuy == true ? "目标买入" : (this.IsAimRatioSell == true ? "目标卖出" : "目标")) : (this.IsSelectBuy == true ? "买入" : "卖出"),
                    QtyTypeInfo.Name_type,
                    (double)(this.Volume.Value),
                    AllotTypeInfo == null ? "" : AllotTypeInfo.Name_type,
                    (double)this.Price.Value,
                    this.PriceTypeInfo.Name_type,
                    this.SplitOrderParamModel.IsDoSplitOrder);
            }

            return AccoConcatInfo;
        }
        /// <summary>
        /// 根据算法券商和价格类型设置价格模式
        /// </summary>
        public void PriceModeChange()
        {
            // A passive-algorithm broker company sets OrderPriceMode to that same enum value;
            // every other case uses the specifics price mode.
            if (StrategyParamModel != null && StrategyParamModel.IsArithmeticTrade && StrategyParamModel.StrategyExecBroker != null)
            {
                var strategy_co_no = StrategyParamModel.StrategyExecBroker.strategy_co_no;

                switch (strategy_co_no)
                {
                    case (int)SetStrategystrategy_co_no.Leak_Passive_Aggressive://被动算法
                        OrderPriceMode = (int)SetStrategystrategy_co_no.Leak_Passive_Aggressive;
                        break;
                    default:
                        OrderPriceMode = (int)PriceModel.SpecificsPrice;
                        break;
                }
            }
            else
            {
                OrderPriceMode = (int)PriceModel.SpecificsPrice;
            }
            // The price_model config applies only to the fixed-price five-level type; otherwise
            // PriceMode is true, which stops GetPriceByGearSelected from setting a quote price.
            if (PriceTypeInfo.Price_type == (int)PriceModel.FixedPrice_FiveLevel)
            {
                PriceMode = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true);
            }
            else
            {
                PriceMode = true;
            }
        }

        public void OnStrategyExecBrokerChanged(WELVAVEX.Client.DataCenter.Model.StrategyBrokerInfoModel Strategy)
        {
            // Recomputes price mode because it depends on the broker's company code.
            PriceModeChange();
        }
        public string ToSelectedAccountsString()
        {
            // Each ticked row adds "product-exchangeGroup-assetAccount+", e.g. "1-2-3+4-5-6+" for
            // two rows, with a trailing plus; no ticked row gives an empty string.
            string accountCode = "";
            foreach (var account in AccountViewModel.Accounts)
            {
                if (account.IsSelect)
                {
                    accountCode += account.AccountInfo.ProductNo + "-" + account.AccountInfo.ExchGroupNo + "-" + account.AccountInfo.AssetAccoNo + "+";
                }
            }
            return accountCode;
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            // On stop-work the account model is released, then config and view config are saved
            // and the child model handlers detached.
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

        public override void F5Refresh()
        {

            // Capital and positions are queried before the base refresh runs.
            Model.QueryCapital();
            Model.QueryPosition();
            base.F5Refresh();
        }

        public override void UnInit()
        {
            // Event subscriptions are removed first, before the account model is released and
            // config saved.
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

        #endregion

        #region 快捷键
        /// <summary>
        /// Values of shortcut buttons 6 to 10; buttons 1 to 5 come from the base. ChangeKJQ fills
        /// them and SetVolumByCheck reads them.
        /// </summary>
        public double KJQty6;
        public double KJQty7;
        public double KJQty8;
        public double KJQty9;
        public double KJQty10;
        private string _kJQty6_Content = string.Empty;
        public string KJQty6_Content
        {
            get { return _kJQty6_Content; }
            set
            {
                SetProperty(ref _kJQty6_Content, value);
            }
        }
        private string _kJQty7_Content = string.Empty;
        public string KJQty7_Content
        {
            get { return _kJQty7_Content; }
            set
            {
                SetProperty(ref _kJQty7_Content, value);
            }
        }
        private string _kJQty8_Content = string.Empty;
        public string KJQty8_Content
        {
            get { return _kJQty8_Content; }
            set
            {
                SetProperty(ref _kJQty8_Content, value);
            }
        }
        private string _kJQty9_Content = string.Empty;
        public string KJQty9_Content
        {
            get { return _kJQty9_Content; }
            set
            {
                SetProperty(ref _kJQty9_Content, value);
            }
        }
        private string _kJQty10_Content = string.Empty;
        public string KJQty10_Content
        {
            get { return _kJQty10_Content; }
            set
            {
                SetProperty(ref _kJQty10_Content, value);
            }
        }
        private bool _isSelectKJQ6 = false;
        public bool IsSelectKJQ6
        {
            get { return _isSelectKJQ6; }
            set
            {
                SetProperty(ref _isSelectKJQ6, value);
            }
        }

        private bool _isSelectKJQ7 = false;
        public bool IsSelectKJQ7
        {
            get { return _isSelectKJQ7; }
            set
            {
                SetProperty(ref _isSelectKJQ7, value);
            }
        }

        private bool _isSelectKJQ8 = false;
        public bool IsSelectKJQ8
        {
            get { return _isSelectKJQ8; }
            set
            {
                SetProperty(ref _isSelectKJQ8, value);
            }
        }

        private bool _isSelectKJQ9 = false;
        public bool IsSelectKJQ9
        {
            get { return _isSelectKJQ9; }
            set
            {
                SetProperty(ref _isSelectKJQ9, value);
            }
        }

        private bool _isSelectKJQ10 = false;
        public bool IsSelectKJQ10
        {
            get { return _isSelectKJQ10; }
            set
            {
                SetProperty(ref _isSelectKJQ10, value);
            }
        }
        /// <summary>
        /// 根据买卖方向改变是否差异化快捷键
        /// </summary>
        protected override void ChangeKJQ()
        {
            // With per-direction shortcuts, buy uses values 1–5 and 21–25, sell 6–10 and 26–30,
            // target 11–15 and 31–35; with no direction selected the old values stay. Without it,
            // the buy set is used for all.
            iskjq = _localConfig.IsKJQ;
            isdiffdir = _localConfig.IsDiffDir;
            if (_localConfig.IsDiffDir)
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

            // Every shortcut is deselected after the values change.
            IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = IsSelectKJQ6 = IsSelectKJQ7 = IsSelectKJQ8 = IsSelectKJQ9 = IsSelectKJQ10 = false;

            // Labels add "%" unless the matching ShortCutType is true, e.g. 33.333 with two
            // decimals shows "33.33%". The suffix flags come from types 1–5 and 21–25 in every
            // direction.
            KJQty1_Content = Math.Round(KJQty1, _quickQtyDec) + (_localConfig.ShortCutType1 == true ? "" : "%");
            KJQty2_Content = Math.Round(KJQty2, _quickQtyDec) + (_localConfig.ShortCutType2 == true ? "" : "%");
            KJQty3_Content = Math.Round(KJQty3, _quickQtyDec) + (_localConfig.ShortCutType3 == true ? "" : "%");
            KJQty4_Content = Math.Round(KJQty4, _quickQtyDec) + (_localConfig.ShortCutType4 == true ? "" : "%");
            KJQty5_Content = Math.Round(KJQty5, _quickQtyDec) + (_localConfig.ShortCutType5 == true ? "" : "%");
            KJQty6_Content = Math.Round(KJQty6, _quickQtyDec) + (_localConfig.ShortCutType21 == true ? "" : "%");
            KJQty7_Content = Math.Round(KJQty7, _quickQtyDec) + (_localConfig.ShortCutType22 == true ? "" : "%");
            KJQty8_Content = Math.Round(KJQty8, _quickQtyDec) + (_localConfig.ShortCutType23 == true ? "" : "%");
            KJQty9_Content = Math.Round(KJQty9, _quickQtyDec) + (_localConfig.ShortCutType24 == true ? "" : "%");
            KJQty10_Content = Math.Round(KJQty10, _quickQtyDec) + (_localConfig.ShortCutType25 == true ? "" : "%");
        }

        public override void UnSelectedShortCuts()
        {
            // Selections stay while SetVolumByCheck is applying a shortcut.
            if (isShortCutSetVolume == false)
            {
                IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = IsSelectKJQ6 = IsSelectKJQ7 = IsSelectKJQ8 = IsSelectKJQ9 = IsSelectKJQ10 = false;
            }
        }

        public override void SetVolumByCheck(int index)
        {
            // The index 0–9 picks a shortcut value that is turned into a fraction, so 10 becomes
            // 0.1.
            if (ValidateControl())
            {
                return;
            }
            GetCalcParam();

            _oldIndex = index;
            double[] KJQtyArr = new double[] { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5, KJQty6, KJQty7, KJQty8, KJQty9, KJQty10 };

            _currentDenominator = KJQtyArr[index] / 100;
            isShortCutSetVolume = true; //isShortCutSetVolume是true，SmallMinUnit会变0，就不会弹出数量不是当前交易对象最小交易单位的量
            switch (QtyTypeInfo.Qty_type)
            {
                // For a buy, total amount × fraction / (price × settlement rate), with AllAMT as
                // price or the last price when AllAMT is not positive: 1,000,000 × 0.1 / (20 × 1)
                // = 5,000. For a sell, total available quantity × fraction.
                case (int)SetOrderQtyType.AvailableAmtPercent:
                    if (IsSelectBuy)
                    {
                        var hkrate = DC.HKRateDC.Ins.GetRate(HKRateType.BuySettleRate, int.Parse(DateTime.Now.ToString("yyyyMMdd")), null, _calcParam.Stockcode.ExchangeNo, 0, _calcParam.Stockcode.CurrencyType, false);
                        if (_calcParam.AllAMT > 0)
                            Volume = AvailableAmtTotal * _currentDenominator / (_calcParam.AllAMT * hkrate);
                        else
                            Volume = AvailableAmtTotal * _currentDenominator / (_calcParam.LastPrice * hkrate);
                    }
                    else
                        Volume = AvailableQtyTotal * _currentDenominator;
                    break;
                // A leverage quantity type leaves the volume unchanged.
                case (int)SetOrderQtyType.Leverage:
                    break;

                // For a buy, amount / 10,000 × fraction; for a sell, quantity × price × settlement
                // rate × fraction / 10,000, with the last price when AllAMT is at most 0.000001.
                case (int)SetOrderQtyType.MultipleAmtPercent:
                    if (IsSelectBuy)
                    {
                        Volume = AvailableAmtTotal / 10000 * _currentDenominator;
                    }
                    else
                    {
                        var rate = DC.HKRateDC.Ins.GetRate(HKRateType.SellSettleRate, int.Parse(DateTime.Now.ToString("yyyyMMdd")), null, _calcParam.Stockcode.ExchangeNo, 0, _calcParam.Stockcode.CurrencyType, false);
                        if (_calcParam.AllAMT > 0.000001)
                            Volume = AvailableQtyTotal * (_calcParam.AllAMT * rate) * _currentDenominator / 10000;
                        else
                            Volume = AvailableQtyTotal * (_calcParam.LastPrice * rate) * _currentDenominator / 10000;
                    }
                    break;

                default:
                    // Other quantity types get the shortcut value itself, since 100 × (30 / 100) =
                    // 30.
                    Volume = 100 * _currentDenominator;
                    break;
            }
            // The flag set above is cleared once the volume has been applied.
            isShortCutSetVolume = false;
        }

        protected override double GetPriceByGearSelected()
        {
            // Acts only with live data, a code, a price type and PriceMode false. The price is
            // read from the quote by the type's ParamTag, falling back to the last price when 0 or
            // less, and every row gets the last price.
            if (RealTimeData != null && SelectedContractCode != null && !PriceMode && PriceType != null)
            {
                double floatRatio = !FloatRatio.HasValue ? 0 : FloatRatio.Value;
                double price = RealTimeData.GetPrice(false, true, PriceType.ParamTag, PriceType.ParamTag);
                foreach (AccountItem item in AccountViewModel.Accounts)
                {
                    item.StockPositionInfo.SetLastPrice(RealTimeData.LastPrice);
                }
                if (price <= 0)
                {
                    price = RealTimeData.LastPrice;
                }
                // The float ratio moves the price up for buy and down otherwise: 10.00 with ratio
                // 1 gives 10.10 or 9.90, rounded to the code's precision; non-bond prices are then
                // held between the lower and upper limits.
                double result = Math.Round(price * (1 + (IsSelectBuy ? 1 : -1) * floatRatio / 100), SelectedContractCode.Precision);
                if (_calcParam.Stockcode.IsBond)
                {
                    Price = result;
                }
                else
                {
                    Price = Math.Min(Math.Max(result, RealTimeData.LowerLimitPrice), RealTimeData.UpperLimitPrice);
                }
            }
            return Price.Value;
        }
        #endregion

        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            // Any allot type change recalculates after the base handler.
            base.OnAllotTypeChanged(isChanged, value);
            DoCalcQty();
        }
        public override void OnSelectComboInfoChanged(bool isChanged, StockGroupUnitModel value)
        {
            // Publishes the selected combo code, " " when none, with IsCommand false.
            EventAggregator.GetEvent<PubSubEvent<SelectMultiStockComboInfoEventArgs>>().Publish(new SelectMultiStockComboInfoEventArgs()
            {
                IsCommand = false,
                ComboCode = value == null ? " " : value.ComboCode
            });
        }

        public override void VerifyChangeConfig()
        {
            // Only the refund-asset-proportion quantity type checks config, on the dispatcher, for
            // the product numbers of ticked rows.
            if (QtyTypeInfo == null || QtyTypeInfo.Qty_type != (int)SetOrderQtyType.RefundAssetProportion || AccountViewModel.Accounts == null)
            {
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DC.ProductAssetChangeDC.Ins.VerifyChangeConfig(AccountViewModel.Accounts.Where(o => o.IsSelect).Select(o => o.PdNo));
            }), "VerifyChangeConfig");
        }


        public void SetAllCheck(bool? isChecked)
        {
            // Ticks or unticks all rows, then recalculates and rechecks config.
            AccountViewModel.SetAllCheck(isChecked);
            DoCalcQty();
            VerifyChangeConfig();
        }

        public void SetFilterAccount(Telerik.Windows.Data.DataItemCollection items)
        {
            // Rows from the filtered grid items replace the account model's set before
            // recalculating.
            var itemList = new ObservableCollection<AccountItem>();
            foreach (object item in items)
            {
                var acc = item as AccountItem;
                itemList.Add(acc);
            }
            AccountViewModel.SetOppsetAccount(itemList);
            DoCalcQty();
        }

        public void SetShowOrderInfos()
        {
            // Publishes 1 for buy, 2 for sell and 0 for any other selection, with this client
            // type.
            this.EventAggregator.GetEvent<PubSubEvent<OrderDirChangedEventArgs>>().Publish(new OrderDirChangedEventArgs
            {
                OrderDir = this.IsSelectBuy ? 1 : (this.IsSelectSell ? 2 : 0),
                ClientType = this._clientType
            });
        }

        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            // The account model receives the code number (0 for none) and new quantity type;
            // IsAssetChange is true only for the refund-asset-proportion type, which
            // VerifyChangeConfig then checks.
            base.OnQtyTypeChanged(isChanged, qtytype);
            AccountViewModel.SetCodeInfo(SelectedContractCode == null ? 0 : SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);
            AccountViewModel.IsAssetChange = qtytype?.Qty_type == (int)SetOrderQtyType.RefundAssetProportion;

            VerifyChangeConfig();
        }

    }
}
