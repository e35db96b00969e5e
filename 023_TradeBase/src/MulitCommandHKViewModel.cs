/*
 * Runs a multi-account Hong Kong stock command entry window. The user picks an account group, a
 * stock, a direction, a sizing type and an allotment, and the view model sizes the order for each
 * account and sends commands. Init wires a MultiAccountViewModel, a StrategyParamModel and an
 * HKMarketViewModel together. Many input changes lead to DoCalcQty, which queues a background job
 * that refreshes the shared _calcParam through GetCalcParam and lets TradeBaseModel size each
 * account. Sending runs DoOK, optionally through DoRiskCalc and its risk dialog, then DoOrder,
 * which builds the commands and hands them to RiskModel for confirmation. Prism pub/sub events
 * bring in position selections, copied commands and a stop-work save, and UnInit or ForceToSave
 * saves settings and detaches handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom.Utils;
using WELVAVEX.Client.SetParamDlg;
using TradeBase;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.SetParamDlg.LDConfigurator.Config;
using Telerik.Windows.Controls;
using System.Windows;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.Data;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.GroupTrade;

using InputMode = Telerik.Windows.Controls.InputMode;

namespace TradeBase
{
    /// <summary>
    /// 股票指令窗口ViewModel
    /// </summary>
    public class MulitCommandHKViewModel : TradeBaseViewModel
    {
        #region 私有变量

        /// <summary>
        /// Config type passed to the base Init as its last argument, separate from _configType,
        /// which the constructor sets to the same value.
        /// </summary>
        private WELVAVEX.Client.DataCenter.ConfigType configtypeForTitle =
            ConfigType.PB_MultCommandHK_LD;

        /// <summary>
        /// Backing field for StrategyParamModel, which is created in Init from _localConfig. Its
        /// lock and order-type events feed back into this class, and DoOK uses it for the arbitrage
        /// strategy check.
        /// </summary>
        private StrategyParamModel _StrategyParamModel;

        /// <summary>
        /// 单账户下单模型
        /// </summary>
        private MultiAccountViewModel _AccountViewModel;

        /// <summary>
        /// Does the per-account quantity sizing, parameter back-calculation, risk info building and
        /// command generation. GetCalcParam puts it into _calcParam only when _calcParam has no
        /// model yet. Init replaces this instance with a new one.
        /// </summary>
        private TradeBaseModel Model = new TradeBaseModel();

        /// <summary>
        /// Holds the risk check results. DoRiskCalc shows it in the MultiRiskCalcView dialog, and
        /// DoOrder passes the generated commands to its CommandrConfirm.
        /// </summary>
        private RiskModel RiskModel = new RiskModel(ConfigType.PB_WithdrawTheman);

        /// <summary>
        /// End time copied into _calcParam.CommandEndDate on every GetCalcParam. Init writes this
        /// field directly, so that first value raises no change notification.
        /// </summary>
        private DateTime commandEndDate;

        /// <summary>
        /// 备注信息
        /// </summary>
        private string _remarkInfo;

        /// <summary>
        /// Picker mode for the end-time input. Init sets it once from ConfigDataCenter.IsPBSystem.
        /// </summary>
        private InputMode timeInputMode;

        /// <summary>
        /// Strategy list filled by StrategyParamModel.CheckStrategy in DoOK when the arbitrage
        /// check runs, and set to null otherwise. DoOrder passes it unchanged to
        /// GenerationMutilCommand.
        /// </summary>
        private List<StrategyInfo> strategyInfos;

        #endregion

        #region 属性

        public StrategyParamModel StrategyParamModel
        {
            get { return _StrategyParamModel; }
            set { this.SetProperty(ref _StrategyParamModel, value, () => StrategyParamModel); }
        }

        /// <summary>
        /// 单账户下单模型
        /// </summary>
        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set { this.SetProperty(ref _AccountViewModel, value, () => AccountViewModel); }
        }

        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set { this.SetProperty(ref commandEndDate, value, () => CommandEndDate); }
        }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string RemarkInfo
        {
            get { return _remarkInfo; }
            set
            {
                // The warning is raised only when the value actually changed. A remark longer than
                // 50 characters is still stored and copied into _calcParam.RemarkInfo; the message
                // log only notes it.
                if (this.SetProperty(ref _remarkInfo, value, () => RemarkInfo))
                {
                    if (!string.IsNullOrWhiteSpace(value) && value.Length > 50)
                    {
                        MessageLogCenter.Instance.AddErrorMessage("备注字段已输入超过50个字符，请注意", 0, 0, null);
                    }
                }
            }
        }


        public InputMode TimeInputMode
        {
            get { return this.timeInputMode; }
            set
            {
                // The equality check means an unchanged mode skips SetProperty entirely, so no
                // notification is raised.
                if (this.timeInputMode != value)
                {
                    this.SetProperty(ref this.timeInputMode, value, () => this.TimeInputMode);
                }
            }
        }

        private HKMarketViewModel _HKMarketViewModel;
        /// <summary>
        /// Market selector for the Hong Kong trading channel. Init registers callbacks on it,
        /// DoUpdateBySelectedPosition and DookByCopySumComm switch it, and UnInit releases it.
        /// </summary>
        public HKMarketViewModel HKMarketViewModel
        {
            get => _HKMarketViewModel;
            set => SetProperty(ref _HKMarketViewModel, value);
        }

        Visibility _baseProdVisi;
        /// <summary>
        /// Shows the base-product selector. OnQtyTypeChanged makes it visible only for sizing types
        /// 31 and 32, the two "align to base product by net assets" types.
        /// </summary>
        public Visibility BaseProdVisi
        {
            get => _baseProdVisi;
            set => SetProperty(ref _baseProdVisi, value);
        }

        ObservableCollection<OrderQtyTypeInfo> _baseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// One entry per product in the current account group. The product number is stored as the
        /// entry's Qty_type and the product name as its label. The list is rebuilt in Init and
        /// whenever the account group changes.
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> BaseProdInfos
        {
            get => _baseProdInfos;
            set => SetProperty(ref _baseProdInfos, value);
        }

        OrderQtyTypeInfo _baseProdInfo;
        public OrderQtyTypeInfo BaseProdInfo
        {
            get => _baseProdInfo;
            // Maps the chosen base product to an account and triggers a recalculation. The entry's
            // Qty_type holds a product number, so the first account whose PdNo equals it becomes
            // _calcParam.BaseAcco, and null clears it. DoCalcQty runs even when _calcParam is
            // still null.
            set
            {
                SetProperty(ref _baseProdInfo, value);
                if (_calcParam != null)
                {
                    if (BaseProdInfo == null)
                        _calcParam.BaseAcco = null;
                    else
                    {
                        // Only the first matching account is used. When a product has several
                        // accounts in the group, the one listed first in Accounts becomes the
                        // base.
                        var acco = AccountViewModel.Accounts.FirstOrDefault(o => o.PdNo == BaseProdInfo.Qty_type);
                        if (acco != null)
                        {
                            _calcParam.BaseAcco = acco;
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
        #endregion

        
        /// <summary>
        /// 构造函数
        /// </summary>
        public MulitCommandHKViewModel()
        {
            // These must be set before Init, because Init passes _configType to the base Init and
            // _clientType to MultiAccountViewModel and StrategyParamModel.
            _clientType = ClientType.MulitCommandHK_WithDraw;
            _configType = ConfigType.PB_MultCommandHK_LD;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(RadGridView gridview)
        {
            // Builds the window state in a fixed order. The base Init must run before
            // MultiAccountViewModel is created, because the account view reads _localConfig, which
            // the base Init is expected to load. The account group and the base-product list must
            // exist before StrategyParamModel and the market callbacks are wired.
            Subscribe();

            SetGridName(@"MultiCommandHKInputViewAcc");

            gridView = gridview;

            string initDate = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();

            // InitDate is read as an eight-digit number: the first four digits give the year, the
            // next two the month and the last two the day. The end time is fixed at 17:00:00 that
            // day. A value shorter than eight digits makes Substring throw here.
            commandEndDate = new DateTime(int.Parse(initDate.Substring(0, 4)), int.Parse(initDate.Substring(4, 2)), int.Parse(initDate.Substring(6, 2)), 17, 0, 0);

            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DatePicker;
            }
            
            this.HKMarketViewModel = new HKMarketViewModel();
            // The HK market view model is created just before this call, and the AccountViewModel
            // is created only after it. An OnDirChanged raised during the base Init therefore
            // finds no account view, which is why that override checks for null.
            Init(_configType, true, true, configtypeForTitle);

            // Direction is passed as 1 for buy and 2 otherwise. The default group name falls back
            // to an empty string when no local config exists, although _localConfig is
            // dereferenced without a check further down in Init.
            AccountViewModel = new MultiAccountViewModel(new AccountViewParam()
            {
                Config = _localConfig,
                ClientType = _clientType,
                Direction = IsSelectBuy ? 1 : 2,
                AccountTypeList = new List<int> { 1 },
                AccountGroupTypeList = new List<int> { 1 },
                GridName = GridName,
                GridView = gridView,
                SubCapital = true,
                SubExchGroup = true,
                SubAccount = true,
                SubPosi = true,
                SubPd = true,
                IsCommand = true,
                IsHK = true,
                DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : ""
            });

            // Requires the account view to have selected a group during construction, since
            // AccountGroupInfo is dereferenced here without a check.
            GroupID = AccountViewModel.AccountGroupInfo.GroupID;

            PriceMode = ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true);
            //价格类型初始化
            InitPriceType();

            Model = new TradeBaseModel();

            // Each handler subscribed here is removed again in UnInit and ForceToSave, except
            // ControlFocusEvent.
            AccountViewModel.OnAccountGroupsInfoChanged += OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged += OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged += OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged += OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged += OnPosiOrCapitalChanged;
            AccountViewModel.ControlFocusEvent += NotifyControlFocusHandler;

            AccountViewModel.SetGridName(GridName, gridview);

            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            // One OrderQtyTypeInfo per distinct PdNo, named after the first account of that
            // product. Setting BaseProdInfo below then picks the first product and triggers
            // DoCalcQty through its setter.
            var temp1 = AccountViewModel.Accounts.GroupBy(o => o.PdNo);
            var temp2 = from c in temp1 select (new OrderQtyTypeInfo(c.First().ProductName, c.First().PdNo));
            foreach(var t in temp2)
                BaseProdInfos.Add(t);
            BaseProdInfo = BaseProdInfos.FirstOrDefault();

            SetDefaultDir(_localConfig.Dir);

            // The numeric menu argument is passed as it stands to StrategyParamModel. The model is
            // created after the account view, so an early recalculation sees a null
            // StrategyParamModel and GetCalcParam leaves _calcParam.StrategyParamModel unset.
            StrategyParamModel = new StrategyParamModel(_localConfig, false, 10110011, _clientType);

            StrategyParamModel.OnLockParamChanged += OnStrategyParamLockChanged;
            StrategyParamModel.OnOrderTypeChanged += OnOrderTypeChanged;

            //指令界面的备注信息默认隐藏
            StrategyParamModel.IsInveRemarkInfoVisibility = false;
            //指令界面的投研监控手动单参数为只读属性
            StrategyParamModel.CanDoArithmeticCommand();

            // Two callbacks are registered. The first receives a market value and looks up the
            // current contract's code again in that market, so the selection follows a market
            // switch and becomes null if the code is not found there. The second, given buy and
            // sell rates, only sets IsHKNonLG on an existing _calcParam.
            HKMarketViewModel.Init(_localConfig).Register(o =>
            {
                if (SelectedContractCode != null)
                    SelectedContractCode = WELVAVEX.Client.DataCenter.DC.CodeDC.Ins
                        .FastFindFirst(o, SelectedContractCode.Code)?.CodeInfo;
            }, (buy_rate, sell_rate) =>
            {
                if(_calcParam != null)  _calcParam.IsHKNonLG = true;
            });
        }

        /// <summary>
        /// Builds the sizing-type list for the current direction. Target-ratio mode offers ratio,
        /// absolute and target-value types, with type 21 added only when _isHK is set. Otherwise
        /// the list depends on buy or sell: code 6 means reserved amount for buys and reserved
        /// quantity for sells, and sells also get code 12.
        /// </summary>
        protected override void QtyTypeInfosInit()
        {
            List<OrderQtyTypeInfo> temp1 = new List<OrderQtyTypeInfo>();

            if (IsAimRatio)
            {
                
                temp1.Add(new OrderQtyTypeInfo("交易组昨日净值比例", 8));
                temp1.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
                temp1.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));
                temp1.Add(new OrderQtyTypeInfo("产品净值比例", 11));
                temp1.Add(new OrderQtyTypeInfo("目标市值", 13));
                temp1.Add(new OrderQtyTypeInfo("交易组净值比例", 3));

                temp1.Add(new OrderQtyTypeInfo("绝对数量", 1));
                temp1.Add(new OrderQtyTypeInfo("绝对金额", 2));

                temp1.Add(new OrderQtyTypeInfo("期初资产比例", 15));
                temp1.Add(new OrderQtyTypeInfo("产品期初资产比例", 16));
                temp1.Add(new OrderQtyTypeInfo("交易组总资产比例", 17));
                temp1.Add(new OrderQtyTypeInfo("产品总资产比例", 19));
                temp1.Add(new OrderQtyTypeInfo("产品持仓市值占比", 22));
                if (_isHK)
                    temp1.Add(new OrderQtyTypeInfo("产品净值比例（港股通）", 21));
                temp1.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
            }
            else
            {
                //这个顺序不能随意修改，接口没有key，后台按照这个顺序保存的数组，然后从数据库out出来数组，客户端按照对应顺序获取的!!! 
                temp1.Add(new OrderQtyTypeInfo("绝对数量", 1));
                temp1.Add(new OrderQtyTypeInfo("绝对金额", 2));
                temp1.Add(new OrderQtyTypeInfo("交易组昨日净值比例", 8));
                temp1.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
                temp1.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));
                temp1.Add(new OrderQtyTypeInfo("持仓比例", 4));
                temp1.Add(new OrderQtyTypeInfo("可用比例", 5));
                if (IsSelectBuy)
                {
                    temp1.Add(new OrderQtyTypeInfo("预留金额", 6));
                }

                if (IsSelectSell)
                {
                    temp1.Add(new OrderQtyTypeInfo("预留数量", 6));
                    temp1.Add(new OrderQtyTypeInfo("期初持仓预留比例", 12));
                }
                temp1.Add(new OrderQtyTypeInfo("期初数量比例", 7));
                temp1.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
                temp1.Add(new OrderQtyTypeInfo("产品净值比例", 11));
                temp1.Add(new OrderQtyTypeInfo("期初资产比例", 15));
                temp1.Add(new OrderQtyTypeInfo("产品期初资产比例", 16));
                temp1.Add(new OrderQtyTypeInfo("交易组总资产比例", 17));
                temp1.Add(new OrderQtyTypeInfo("产品总资产比例", 19));
                temp1.Add(new OrderQtyTypeInfo("期初可用比例", 23));
                temp1.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
                temp1.Add(new OrderQtyTypeInfo("输入数量按产品净资产向基准产品对齐", 31));
                temp1.Add(new OrderQtyTypeInfo("输入金额按产品净资产向基准产品对齐", 32));
            }

            // The filtered list from SystemFunctionCenter replaces the built one, so a type listed
            // above may not appear in QtyTypeInfos.
            temp1 = SystemFunctionCenter.Instance.GetVaildList(temp1);
          
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(temp1);
        }

        private void OnStrategyParamLockChanged(SetupTemplateModel strategyConfig, int menuNo)
        {
            // Only this menu number replaces _localConfig with the strategy template's config.
            // Other menu numbers are ignored.
            if (menuNo == 11002020)
            {
                _localConfig = strategyConfig;
            }
        }

        /// <summary>
        /// Any switch between normal and strategy order types resizes the accounts, since the flag
        /// itself is not used.
        /// </summary>
        private void OnOrderTypeChanged(bool isNomalTrade)
        {
            //是否可以下单
            DoCalcQty();
        }

        public override void OnPriceChanged(bool isChanged, double value)
        {
            // The base handler runs first, then the new price is forwarded to StrategyParamModel,
            // which may not exist yet during Init.
            base.OnPriceChanged(isChanged, value);

            StrategyParamModel?.CommandPriceChanged(value);
        }

        /// <summary>
        /// Subscribes to three events: a position selection, a copied summary command and a
        /// stop-work event. UnSubscribe removes the same three, and UnInit calls it.
        /// </summary>
        protected override void Subscribe()
        {
            base.EventAggregator.GetEvent<PubSubEvent<SelectedMutilStockPositionArgs>>().Subscribe(DoUpdateBySelectedPosition);
            base.EventAggregator.GetEvent<PubSubEvent<CopyStockSumCommToDoOrderArgs>>().Subscribe(DookByCopySumComm);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);

        }
        protected override void UnSubscribe()
        {
            base.EventAggregator.GetEvent<PubSubEvent<SelectedMutilStockPositionArgs>>().Unsubscribe(DoUpdateBySelectedPosition);
            base.EventAggregator.GetEvent<PubSubEvent<CopyStockSumCommToDoOrderArgs>>().Unsubscribe(DookByCopySumComm);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);

        }
        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            // Pushes the new code number (0 for no code) and the current sizing type to the
            // account view before the base handler runs. QtyTypeInfo must already be set here,
            // because its Qty_type is read without a check.
            if (isChanged)
            {
                AccountViewModel.SetCodeInfo(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);
            }

            base.OnStockCodeChanged(isChanged, code);

            // The default strategy time is updated only for a real code, after the base handler.
            if (isChanged && code != null)
            {
                StrategyParamModel.SetStrategyDefaultTime(code);
            }
        }

        protected override void OnDirChanged(int dir)
        {
            // The base handler runs first, then the direction is copied to the account view when
            // the view exists.
            base.OnDirChanged(dir);

            if (AccountViewModel != null)
            {
                AccountViewModel.Dir = dir;
            }
        }

        /// <summary>
        /// 当下拉选择的报价方式发生变化时的响应函数
        /// </summary>
        /// <param name="value"></param>
        public override void OnPriceTypeChanged(bool isChanged, OrderPriceTypeInfo value)
        {
            // Adds nothing to the base behaviour.
            base.OnPriceTypeChanged(isChanged, value);
        }

        /// <summary>
        /// 将到的行情通知到相关联的背景的下拉框
        /// </summary>
        /// <param name="marketData"></param>
        /// <param name="StockCode"></param>
        /// <param name="ExchangeNo"></param>
        /// <param name="AutoPrice"></param>
        public override void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice)
        {
            // Quotes with null market data are passed to the base but otherwise ignored. A real
            // quote updates the cached realtime data used for price-limit capping in
            // DoCalcQtyInSqr, the strike quantity, and every account's last price, then re-derives
            // Price.
            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);

            if (marketData != null)
            {
                if (_calcParam != null)
                {
                    _calcParam.RealTimeData = marketData;
                }

                AccountViewModel.SetStrikeQty(marketData.Volumes);

                foreach (var t in AccountViewModel.Accounts)
                {
                    t.StockPositionInfo.SetLastPrice(marketData.LastPrice);
                }
                // When PriceMode is off, GetPriceByGearSelected rewrites Price from the selected
                // price level and float ratio. Otherwise it returns Price as it is.
                Price = GetPriceByGearSelected();
            }
        }

        /// <summary>
        /// Refreshes the shared _calcParam before every calculation. Risk model, model, local
        /// config and strategy model are filled only when missing, so existing references survive.
        /// Every other field is overwritten on each call from the window's current state, and the
        /// method ends with GetAggregateData for the account totals.
        /// </summary>
        public override void GetCalcParam()
        {
            base.GetCalcParam();
            _calcParam.IsHKNonLG = true;
            _calcParam.ClientType = _clientType;
            _calcParam.ConfigType = _configType;
            if (_calcParam.RiskModel == null)
            {
                _calcParam.RiskModel = this.RiskModel;
            }

            if (_calcParam.Model == null)
            {
                _calcParam.Model = Model;
            }

            if (_calcParam.LocalConfig == null)
            {
                _calcParam.LocalConfig = _localConfig;
            }

            if (_calcParam.StrategyParamModel == null)
            {
                _calcParam.StrategyParamModel = StrategyParamModel;
            }

            _calcParam.RemarkInfo = RemarkInfo;

            _calcParam.IsCommand = true;
            _calcParam.IsHK = true;

            _calcParam.NeedPrice = NeedPrice();
            _calcParam.SmallChange = PriceStepValue;
            _calcParam.NumberDecimalDigits = PriceDecimal;

            // With no account view this yields an empty list, so GetAccountCalcParam still runs,
            // with no accounts.
            var tempAccounts = AccountViewModel == null ? new List<AccountItem>() : AccountViewModel.Accounts.Where(p => p.IsSelect);
            if (tempAccounts != null)
            {
                GetAccountCalcParam(tempAccounts.ToList());
            }

            if (AccountViewModel != null)
            {
                // The minimum-amount warning is cleared before each calculation. DoCalcQty copies
                // any warning the model writes into _calcParam back to the account view
                // afterwards.
                AccountViewModel.MaxUseMinAmtVisible = Visibility.Collapsed;
                AccountViewModel.MaxUseMinAmtClashStr = "";
            }

            _calcParam.MaxUseMinAmtClashStr = "";
            _calcParam.MaxUseMinAmtVisible = Visibility.Collapsed;
            _calcParam.MaxUseMinAmtWarn = _localConfig.MaxUseMinAmtWarn;

            _calcParam.CommandOperWay = "71";
            _calcParam.CommandEndDate = CommandEndDate;
            _calcParam.IsArithmeticTrade = StrategyParamModel != null && StrategyParamModel.IsArithmeticTrade;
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
                // The copy info is rebuilt on every GetCalcParam, so it always reflects the
                // current group, direction, sizing type, volume, allotment and price.
                _calcParam.AccoConcatInfo = GetAccoConcatInfo();  
            }
            GetAggregateData();
        }

        /// <summary>
        /// Copies group-level totals from the account view into _calcParam and works out the total
        /// available quantity. It creates a fresh _calcParam with IsHKNonLG set if none exists, and
        /// returns before the totals when there is no account view.
        /// </summary>
        public void GetAggregateData()
        {
            if (_calcParam == null)
            {
                _calcParam = new CalcParam();
                _calcParam.IsHKNonLG = true;
            }
            if (AccountViewModel == null)
            {
                return;
            }    

            #region 聚合数据处理

            // The lot size falls back to 100 when no contract is selected or its MinUnit is 0, so
            // the rounding below never divides by zero.
            var minunit = (SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit);    //获取交易单位

            minunit = (minunit == 0 ? 100 : minunit);    //特殊情况判断
            _calcParam.TotalAccountCount = AccountViewModel.GetTotalAccountCount();
            _calcParam.TotalWeightRatio = AccountViewModel.TotalWeightRatio;
            _calcParam.TotalNAV = AccountViewModel.TotalNAV;
            _calcParam.TotalProductNAV = AccountViewModel.TotalProductNAV;
            AvailableAmtTotal = _calcParam.TotalAvailableAmt = AccountViewModel.TotalAvailableAmt;
            _calcParam.TotalBeginPosiQty = AccountViewModel.TotalBeginPosiQty;
            _calcParam.TotalPosiQty = AccountViewModel.TotalPosiQty;
            _calcParam.TotalBeginAmt = AccountViewModel.TotalBeginAmt;

            if (IsSelectBuy || IsAimRatio)
            {
                // When the price type needs a price but none is entered, no buy quantity can be
                // derived, so the total is set to 0.
                if (NeedPrice() && Price <= 0)
                {
                    _calcParam.TotalAvailableQty = 0;
                }
                else
                {
                    // The available amount is divided by _calcParam.AllAMT and rounded down to
                    // whole lots. For example, 1,000,000 / 3.3 = 303030.3, the cast gives 303030,
                    // and 303030 / 100 * 100 = 303000 with a lot of 100.
                    _calcParam.TotalAvailableQty = (long)(AccountViewModel.RMBTotalAvailableAmt(_calcParam.Dir) / _calcParam.AllAMT) / minunit * minunit;
                }
            }
            else if (IsSelectSell)
            {
                // In sell mode the total is the account view's sellable quantity. With no
                // direction flag set, TotalAvailableQty keeps its previous value.
                _calcParam.TotalAvailableQty = AccountViewModel.TotalAvailableSellQty;
            }
            #endregion
        }

        /// <summary>
        /// Publishes the total computed in GetAggregateData to the bound AvailableQtyTotal. Callers
        /// run GetCalcParam first, because _calcParam is dereferenced without a check.
        /// </summary>
        private void UpdateTotalAvailable()
        {
            AvailableQtyTotal = _calcParam.TotalAvailableQty;
        }

        /// <summary>
        /// Opens the parameter dialog. Only a true result reloads the config, re-reads the price
        /// mode, rebuilds target types and shortcut keys, announces the change with this client
        /// type, and recalculates. A cancelled dialog changes nothing.
        /// </summary>
        public override void DoSetParam()
        {
            StockMultCommandHKParamDlgViewModel setParamDlg = new StockMultCommandHKParamDlgViewModel();
            if (ShowDialog<StockMultCommandHKParamDlgView>(setParamDlg, null) == true)
            {
                LoadConfig(_configType);

                PriceMode = ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true);

                TargetTypeInit();
                EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs()
                {
                    ClientType = _clientType,
                });
                ShortCutKeyInit();
                ChangeKJQ();
                DoCalcQty();
            }
        }

        /// <summary>
        /// 内容验证
        /// </summary>
        /// <returns></returns>
        public override bool ValidateControl()
        {
            // A true result blocks the order in DoOK. Without an account group or an account list
            // the order is blocked here before the base checks run.
            if (AccountViewModel.AccountGroupInfo == null)
            {
                return true;
            }

            if (AccountViewModel.Accounts == null)
            {
                return true;
            }
            return base.ValidateControl();
        }

        /// <summary>
        /// Only the allotment setting named "账户分配-指定顺序" (specified-order allotment) causes a
        /// recalculation. Other order types are ignored.
        /// </summary>
        private void OnAccountSetChanged(SysParamAccountSetArg e)
        {
            if (e.OrderType == "账户分配-指定顺序")     //表示需要重新计算
            {
                DoCalcQty();
            }
        }

        /// <summary>
        /// 策略试算
        /// </summary>
        public override void DoCalcQty()
        {
            // The three flags suppress recalculation while several inputs are set one after
            // another. The code that raises them clears them and then calls DoCalcQty itself.
            if (_notCalc || _dirNotCalc)
            {
                return;
            }
            if (_copyNotCalc)
            {
                return;
            }
            
            // The sizing runs as a job on the plugin's work dispatcher, not inline. Values read by
            // the job, such as the inputs and the account selection, are those current when the
            // job runs, not when it was queued.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // IsBusy is set before the null check and is cleared on every exit from this job.
                // While it is true, DoOK refuses to send.
                IsBusy = true;
                try
                {
                if (AccountViewModel == null || AccountViewModel.Accounts == null)
                {
                    return;
                }
                //搜索框值勾选的账户通过订单数量进行排序
                AccountViewModel.ReSetAllCheckBox();

                // GetCalcParam must run before UpdateTotalAvailable and before the per-account
                // sizing, because both read the _calcParam it refreshes.
                GetCalcParam();
                UpdateTotalAvailable();
                var selectedAccounts = AccountViewModel.Accounts.Where(p => p.IsSelect);

                if (selectedAccounts != null && selectedAccounts.Count() > 0)
                {
                    // The buy-capacity total covers selected accounts only. Each selected account
                    // also gets its stock account set for the contract's exchange number, or null
                    // when no code is selected.
                    _calcParam.AvailableBuyQtyTotal = selectedAccounts.Sum(o => _calcParam.GetAvailableBuyQmt(o));

                    foreach (var t in AccountViewModel.Accounts.Where(p => p.IsSelect))
                    {
                        t.SetStockAcco(_calcParam?.Stockcode?.ExchangeNo);
                    }
                }

                // Allotment type 10 is the "指定顺序" (specified order) entry that
                // AccountsInitAllotTypes adds. It sizes accounts in their assigned order groups.
                // Any other allotment sizes every account on its own, selected or not.
                if ((_calcParam.AllotTypeInfo == null ? 0 : _calcParam.AllotTypeInfo.Qty_type) == 10)
                {
                    DoCalcQtyInSqr();
                }
                else
                {
                    foreach (var t in AccountViewModel.Accounts)
                    {
                        Model.TradeCalculateQty(t, _calcParam);
                    }
                }

                AccountViewModel.MaxUseMinAmtVisible = _calcParam.MaxUseMinAmtVisible;
                AccountViewModel.MaxUseMinAmtClashStr = _calcParam.MaxUseMinAmtClashStr;

                //剩余自动剔除
                var sumOrderQty = AccountViewModel.SumOrderQty();
                // With remaining-quantity auto-removal configured, CalcEnable gets the summed
                // order quantity and the selected accounts, and the sum is taken again only when
                // it returns true.
                if (_localConfig.RemainAutoDel)
                {
                    var curr = Model.CalcEnable(sumOrderQty, AccountViewModel.Accounts.Where(p => p.IsSelect), _calcParam);
                    if (curr)
                    {
                        AccountViewModel.SumOrderQty();
                    }
                }

                // After sizing, the view quantities and the derived per-account parameters are
                // refreshed, and the grid aggregates are updated last so the totals match the
                // final quantities.
                AccountViewModel.SetViewQty();

                Model.MultiTradeCalculateParam(AccountViewModel.Accounts, _calcParam);

                gridView.UpdateAggregates(PluginID, AccountViewModel);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 按指定顺序分配账户数量试算
        /// </summary>
        private void DoCalcQtyInSqr()
        {
            // Sizes accounts in the order groups built by _calcParam.SetSqrAccountsInfo. Each
            // account's calculated fields are first reset, then each group is walked so that a
            // member is sized against the quantities of the other members of its group.
            if (_calcParam == null || AccountViewModel == null)
            {
                return;
            }

            try
            {
                var unassigned = _calcParam.SetSqrAccountsInfo(AccountViewModel.Accounts, Dir);
                if (unassigned != null && unassigned.Length > 0)
                {
                    // This job runs on the work dispatcher, so the message about accounts without
                    // an assigned order is posted to the account view's UI dispatcher. Sizing
                    // still goes on for the accounts that do have an order.
                    AccountViewModel.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageLogCenter.Instance.AddErrorMessage(string.Join(",", unassigned) + "账户未完成分配顺序,请分配后再进行操作", 0, 0, null);
                    }));
                }

                if (AccountViewModel.Accounts == null || AccountViewModel.Accounts.Count <= 0)
                {
                    return;
                }

                foreach (var account in AccountViewModel.Accounts)
                {
                    account.CalcOrderQty = 0;
                    account.CalcRemarkInfo = string.Empty;
                    // Direction 3 is stored on the account as 1, while other directions are kept
                    // as they are.
                    account.Direction = _calcParam.Dir == 3 ? 1 : _calcParam.Dir;
                    account.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    account.OtherExchQty = 0;
                    // The flag is cleared while QtyParameter is zeroed and set again at once, so
                    // the reset itself runs with the flag off.
                    account.m_IsNeedChangeQtyParameter = false;
                    account.QtyParameter = 0;
                    account.m_IsNeedChangeQtyParameter = true;
                    account.OrderPrice = _calcParam.Price;

                    //未录入价格时按最新价及不限价比例估算指令限价
                    double limitPrice = _calcParam.Price;
                    // Without an entered price, the command's limit price is estimated from the
                    // last price. Target mode uses the last price, buys add the account's no-limit
                    // ratio and sells subtract it. For example, last price 10 and ratio 0.1 give
                    // 11 for a buy and 9 for a sell.
                    if (_calcParam.IsCommand && _calcParam.Price <= 0)
                    {
                        if (_calcParam.Dir == Direction.TARGET)
                        {
                            limitPrice = _calcParam.LastPrice;
                        }
                        else if (_calcParam.Dir == Direction.BUY)
                        {
                            limitPrice = (1 + account.CommNoLimitPriceRatio) * _calcParam.LastPrice;
                        }
                        else
                        {
                            limitPrice = (1 - account.CommNoLimitPriceRatio) * _calcParam.LastPrice;
                        }

                        var stockCode = _calcParam.Stockcode;
                        var realTime = _calcParam.RealTimeData;
                        // The cap applies when there is no code, when the stock type is outside
                        // 21–49, or when it is exactly 27, and only if realtime data exists. A buy
                        // estimate of 11 with an upper limit of 10.5 becomes 10.5. A zero limit
                        // leaves the estimate unchanged.
                        if ((stockCode == null || stockCode.StockType < 21 || stockCode.StockType > 49 || stockCode.StockType == 27) && realTime != null)
                        {
                            if (_calcParam.Dir == Direction.BUY && realTime.UpperLimitPrice != 0)
                            {
                                limitPrice = Math.Min(limitPrice, realTime.UpperLimitPrice);
                            }
                            else if (_calcParam.Dir == Direction.SELL && realTime.LowerLimitPrice != 0)
                            {
                                limitPrice = Math.Max(limitPrice, realTime.LowerLimitPrice);
                            }
                        }
                    }

                    account.CommActualLimitPrice = limitPrice;
                    account.AllAMT = _calcParam.AllAMT;
                    account.OrderAmt = 0;
                    account.OtherExchOrderAmt = 0;
                    // Without a selected code the exchange number defaults to 3. The remark is
                    // preset to say the computed quantity is 0 for selected accounts and left
                    // empty for the others.
                    account.ExchangeNo = _calcParam.Stockcode == null ? 3 : _calcParam.Stockcode.ExchangeNo;
                    account.OrderOtyMinUnit = _calcParam.MinUnit;
                    account.CalcRemarkInfo = account.IsSelect ? account.ProductName + "-" + account.ExchGroupName + "计算订单数量为0" : "";
                }

                // No order groups means nothing more to size. Accounts then keep the zeroed values
                // set above.
                if (_calcParam.SqrAcco == null || _calcParam.SqrAcco.Count <= 0)
                {
                    return;
                }

                foreach (var pair in _calcParam.SqrAcco)
                {
                    var group = pair.Value;
                    if (group == null || group.Length == 0)
                    {
                        continue;
                    }

                    foreach (var current in group)
                    {
                        // The other members are those differing in asset account or exchange
                        // group. Their CalcOrderQty (plus OtherExchQty when the sizing type is 21)
                        // is summed, and the sign comes from the first of them: dir 1 is positive,
                        // anything else negative. Others with 300 and 200 and dir 1 give an offset
                        // of 500; with dir 2 it is -500.
                        var others = group.Where(p => p.AssetAccoNo != current.AssetAccoNo || p.ExchGroupNo != current.ExchGroupNo);
                        long? offsetQty = 0;
                        if (others.Any())
                        {
                            int sign = others.First().dir == 1 ? 1 : -1;
                            offsetQty = others.Sum(o => o.CalcOrderQty + (long)(QtyTypeInfo != null && QtyTypeInfo.Qty_type == 21 ? o.OtherExchQty : 0)) * sign;
                        }
                        // The offset uses the others' quantities as they stand at this moment, so
                        // the result depends on the order of members in the group array.
                        Model.TradeCalculateQty(current, _calcParam, offsetQty.Value, group);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 试算调入下单试算菜单
        /// </summary>
        public override void DoRiskCalc()
        {
            // When a trader is required but none is chosen, a non-PB system always refuses. A PB
            // system refuses only if some selected account with a non-zero order quantity belongs
            // to a product whose workflow type is not 4.
            if (AccountViewModel.OperatorInfo == null && ConfigDataCenter.IsCommandNeedTrader)
            {
                if (!ConfigDataCenter.IsPBSystem)
                {
                    Alert("请选择交易员！");
                    return;
                }

                foreach (var x in AccountViewModel.Accounts.Where(p => p.IsSelect && Math.Abs(p.OrderQty.Value) > 0))
                {
                    if (x.IsSelect && DataToNoMap.Instance.GetProductWorkFlowByNo(x.AccountInfo.ProductNo).workflow_type !=
                        4)
                    {
                        Alert("请选择交易员！");
                        return;
                    }
                }

            }

            // The risk preview needs at least one selected account with a positive calculated
            // quantity.
            if (AccountViewModel.Accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0).Count() <= 0)
            {
                Alert("试算数量为0！");
                return;
            }

            // A fresh batch number is drawn for the preview, so the risk infos shown are tied to
            // that batch.
            int batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.MulitCommand);
            var infos = Model.GetMultiRiskInfos(AccountViewModel.Accounts, batchNo, _calcParam);

            RiskModel.ShowCommandInfoRsps(infos, batchNo, 1);

            var confirm = ShowDialog<MultiRiskCalcView>(RiskModel, null);
            // FromRisk is true only for the duration of the DoOK call. DoOK then skips the
            // pre-order risk step and passes FromRisk to the strategy check.
            if (confirm == true)
            {
                FromRisk = true;
                DoOK(); // 调用试算窗口后  检查指令 FromRisk决定 id否强检风控
                FromRisk = false;
            }
        }


        /// <summary>
        /// Places the command after several gates, in this order: busy check, arbitrage strategy
        /// check, optional risk preview, order-group check, then account and control validation.
        /// IsOrderEnable is false while these run and is set back to true on each return path.
        /// </summary>
        public override void DoOK()
        {
            if (IsBusy)
            {
                Alert("数据正在计算中，请稍后下单！");
                return;
            }
            IsOrderEnable = false;

            //套利需要强校验策略组
            if (StrategyParamModel != null && StrategyParamModel.IsCanDoArithmeticTrade && StrategyParamModel.IsArithmeticTrade)
            {
                // The strategy check runs only when arbitrage is both allowed and chosen. A failed
                // check with an empty error message does not stop the order.
                string errorMsg = string.Empty;
                strategyInfos = new List<StrategyInfo>();
                if (!StrategyParamModel.CheckStrategy(FromRisk, AccountViewModel.Accounts.ToList(), _calcParam, ref errorMsg
                    , ref strategyInfos))
                {
                    if (!string.IsNullOrWhiteSpace(errorMsg))
                    {
                        // The alert is marshalled to the UI dispatcher and waited for before the
                        // button is re-enabled.
                        Dispatcher.Invoke(() =>
                        {
                            Alert(errorMsg);
                        });
                        IsOrderEnable = true;
                        return;
                    }
                }
            }
            else
            {
                //其他的不调用后台校验
                strategyInfos = null;
            }

            // When risk-before-order is configured and this call did not come from the risk
            // dialog, control goes to DoRiskCalc. That method calls DoOK again with FromRisk set
            // only if the dialog is confirmed, so the order is placed there.
            if (!FromRisk && _localConfig.BeforOrderDoRisk)//如果没有进行风控 && 配置参数要进行试算试算后下单
            {
                DoRiskCalc();
                IsOrderEnable = true;
                return;
            }

            CheckUnSqrAcco();

            // ValidateAcco runs first. ValidateControl runs only if the accounts pass, and either
            // one returning true stops the order.
            if (ValidateAcco() || ValidateControl())
            {
                IsOrderEnable = true;
                return;
            }
           
            DoOrder();
            IsOrderEnable = true;
        }
         
        /// <summary>
        /// Generates one batch of commands for all accounts in the view from the current _calcParam
        /// and the strategy list set by DoOK. The batch number actually used comes back through
        /// batchNo1 and is passed to RiskModel.CommandrConfirm together with FromRisk.
        /// </summary>
        public override void DoOrder()
        {
            base.DoOrder();

            var infos = new List<StockCommandInfoRsp>();

            long batchNo1 = 0;
            int smallCountWarn = 0;
            var temp = Model.GenerationMutilCommand(ref batchNo1, ref smallCountWarn, CommomDC.Ins.GetBizBatchNo(BizNoType.MulitCommand),
                this.AccountViewModel.Accounts.ToList(), _calcParam, _configType, "", strategyInfos);

            infos.AddRange(temp);
            RiskModel.CommandrConfirm(infos, this.AccountViewModel.Accounts, _calcParam, batchNo1, FromRisk, _configType);

            DoAfterOrder();
        }

        /// <summary>
        /// 用于记录撤单时从指令窗口复制指令的信息，由于复制回来的账户信息跟现在用的账户关联不一匹配导致计算有问题，故删除使用配置参数
        /// </summary>
        /// <returns></returns>
        public string GetAccoConcatInfo()
        {
            string temp = "";

            // Copy info is built only when "enable_command_copy" is on and an account group is
            // selected. Otherwise an empty string is returned. It records the group, direction,
            // sizing type, volume, allotment and price, so a withdrawn command can be copied back.
            if (ConfigCenter.Instance.GetConfigBool(_configType, "enable_command_copy", true)
                && AccountViewModel.AccountGroupInfo != null)
                return JSONHelper.CommandParamToJSONStringForCopyCommInfo(AccountViewModel.AccountGroupInfo.GroupID.ToString(),
                                                                           _calcParam.DirName,
                                                                           QtyTypeInfo.Name_type, (double)Volume,
                                                                           AllotTypeInfo.Name_type, (double)Price);

            else
                return temp;
        }

        /// <summary>
        /// Loads the five quick-quantity buttons. When isdiffdir is true, shortcut values 1–5 serve
        /// buys, 6–10 sells and 11–15 target ratio. Otherwise values 1–5 are used for every
        /// direction. The buttons are then all unselected.
        /// </summary>
        protected override void ChangeKJQ()
        {
            if (isdiffdir == true)
            {
                base.ChangeKJQ();
                if (IsSelectBuy == true)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue1, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue2, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue3, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue4, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue5, _quickQtyDec);
                }
                else if (IsSelectSell == true)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue6, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue7, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue8, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue9, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue10, _quickQtyDec);
                }
                else if (IsAimRatio == true)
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
            // A button label shows the rounded value followed by "%" unless its ShortCutType flag
            // is true. A value of 5 shows as "5%" or as "5".
            KJQty1_Content = Math.Round(KJQty1, _quickQtyDec) + ((_localConfig.ShortCutType1 == true) ? "" : "%");
            KJQty2_Content = Math.Round(KJQty2, _quickQtyDec) + ((_localConfig.ShortCutType2 == true) ? "" : "%");
            KJQty3_Content = Math.Round(KJQty3, _quickQtyDec) + ((_localConfig.ShortCutType3 == true) ? "" : "%");
            KJQty4_Content = Math.Round(KJQty4, _quickQtyDec) + ((_localConfig.ShortCutType4 == true) ? "" : "%");
            KJQty5_Content = Math.Round(KJQty5, _quickQtyDec) + ((_localConfig.ShortCutType5 == true) ? "" : "%");
        }

        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            // Any allotment change, even one the base reports as unchanged, triggers a
            // recalculation.
            base.OnAllotTypeChanged(isChanged, value);

            DoCalcQty();
        }

        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            base.OnQtyTypeChanged(isChanged, qtytype);

            // Types 31 and 32 size against a base product, so only they show the base-product
            // selector.
            if (QtyTypeInfo != null && (QtyTypeInfo.Qty_type == 31 || QtyTypeInfo.Qty_type == 32))
            {
                BaseProdVisi = Visibility.Visible;
            }
            else
            {
                BaseProdVisi = Visibility.Collapsed;
            }
            // The account view gets the current code number (0 when none) with the new sizing
            // type. This reads QtyTypeInfo without a check, so a sizing type must be selected by
            // now.
            AccountViewModel.SetCodeInfo(this.SelectedContractCode == null ? 0 : this.SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);

            if (qtytype != null)
            {
                // Types 10 and 11 mark a product-NAV sizing and type 27 an adjusted-asset sizing
                // on the account view. Both flags keep their old values when qtytype is null.
                AccountViewModel.IsPdNavTypeSelected = qtytype.Qty_type == 10 || qtytype.Qty_type == 11;
                AccountViewModel.IsAssetChange = qtytype?.Qty_type == 27;
            }
        }

        /// <summary>
        /// 校验所有勾选账户的调整配置
        /// </summary>
        public override void VerifyChangeConfig()
        {
            // Only sizing type 27 needs the adjustment-config check. The product numbers of the
            // selected accounts are sent on the UI dispatcher, one entry per selected account, so
            // a product can appear more than once.
            if (QtyTypeInfo == null || QtyTypeInfo.Qty_type != 27 || AccountViewModel.Accounts == null)
            {
                return;
            }

            Dispatcher.BeginInvoke(new Action(() => {
                ProductAssetChangeDC.Ins.VerifyChangeConfig(AccountViewModel.Accounts.Where(o => o.IsSelect).Select(o => o.PdNo));
            }));
        }

        /// <summary>
        /// After checking or unchecking all accounts, the quantities are recalculated and the
        /// adjustment config is checked for the new selection.
        /// </summary>
        public void SetAllCheck(bool? isChecked)
        {
            AccountViewModel.SetAllCheck(isChecked);
            DoCalcQty();
            VerifyChangeConfig();
        }

        protected override List<OrderQtyTypeInfo> AccountsInitAllotTypes()
        {
            // The "指定顺序" (specified order) allotment, Qty_type 10, is offered only for sizing
            // types 1, 2, 10, 11, 16, 19, 21 and 27. DoCalcQty sends that allotment to
            // DoCalcQtyInSqr.
            var infos = base.AccountsInitAllotTypes();
            switch (QtyTypeInfo?.Qty_type)
            {
                case 1:
                case 2:
                case 10:
                case 11:
                case 16:
                case 19:
                case 21:
                case 27:
                    infos.Add(new OrderQtyTypeInfo("指定顺序", 10));
                    break;
                default:
                    break;
            }
            return infos;
        }

        /// <summary>
        /// Sets the volume input's step, decimals, maximum and unit for the sizing type. A null
        /// type leaves them unchanged.
        /// </summary>
        protected override void SetVolumeLimitValue(OrderQtyTypeInfo qtytype, CodeInfo code)
        {
            if (qtytype == null)
            {
                return;
            }
            //绝对数量根据选择股票自动确定数值大小，数值精度和单位
            if (1 == qtytype.Qty_type || 31 == qtytype.Qty_type ||
                //指定产品数量按照产品净值向比例股票卖出时，数量是按绝对数量录入
                6 == qtytype.Qty_type && Dir == Direction.SELL)
            {
                VolumeStepValue = code == null ? 100 : code.MinUnit;
                VolumeDecimal = 0;
                VolumeMaxnum = Int64.MaxValue;
                VolumeUnit = StockUnit;
            }
            else
            {
                VolumeStepValue = 1;
                VolumeDecimal = 2;
                //绝对金额 或者 指定产品数量按照产品净值向比例股票卖出 或 目标市值
                if (2 == qtytype.Qty_type || qtytype.Qty_type == 32 || 6 == qtytype.Qty_type || 13 == qtytype.Qty_type || 14 == qtytype.Qty_type)
                {
                    VolumeMaxnum = Int64.MaxValue;
                    VolumeUnit = "万元";
                }
                else
                {
                    VolumeMaxnum = 100;
                    VolumeUnit = "%";
                }
            }

            if (QtyTypeInfo != null && QtyTypeInfo.Qty_type == 1)
            {
                // The available-quantity unit depends on the current QtyTypeInfo, not on the
                // qtytype argument. Only type 1 with a lot step of 10 shows "张"; every other case
                // shows "股".
                AvailableVolumeUnit = VolumeStepValue == 10 ? "张" : "股";
            }
            else
                AvailableVolumeUnit = "股";
        }


        /// <summary>
        /// 下单验证
        /// </summary>
        /// <returns></returns>
        private bool ValidateAcco()
        {
            //如果交易员为空的情况下，不允许下单
            if (AccountViewModel.OperatorInfo == null && ConfigDataCenter.IsCommandNeedTrader)
            {
                // Returns true to block the order. The trader rule matches DoRiskCalc, except that
                // an account also counts as ordering when sizing type 21 gives it a positive
                // OtherExchQty.
                if (!ConfigDataCenter.IsPBSystem)
                {
                    Alert("请选择交易员！");
                    return true;
                }

                foreach (var x in AccountViewModel.Accounts.Where(p => p.IsSelect && (Math.Abs(p.OrderQty.Value) > 0 || (QtyTypeInfo != null && QtyTypeInfo.Qty_type == 21 && p.OtherExchQty > 0))))
                {
                    if (x.IsSelect && DataToNoMap.Instance.GetProductWorkFlowByNo(x.AccountInfo.ProductNo).workflow_type != 4)
                    {
                        Alert("请选择交易员！");
                        return true;
                    }
                }
            }

            //如果计算数量为0，不允许下单
            if (AccountViewModel.Accounts.Where(p => p.IsSelect && ((p.OrderQty > 0) || (QtyTypeInfo != null && QtyTypeInfo.Qty_type == 21 && p.OtherExchQty > 0))).Count() <= 0)
            {
                Alert("指令下单数量为0！");
                return true;
            }

            return false;
        }

        /// <summary>
        /// 持仓选中事件处理
        /// </summary>
        /// <param name="obj"></param>
        void DoUpdateBySelectedPosition(SelectedMutilStockPositionArgs obj)
        {
            // Only position selections for the Hong Kong exchange in command mode are handled, and
            // only once an account group is chosen.
            if (!obj.IsHK_Exch || !obj.IsCommand)
                return;

            //检查是否选择交易组
            if (AccountViewModel.AccountGroupInfo == null)
            {
                return;
            }

            // An unknown code number makes SelectedContractCode null. The rest of the handler then
            // does nothing.
            SelectedContractCode = CodeDC.Ins.FastFindFirst(obj.StockCodeNo)?.CodeInfo;

            if (SelectedContractCode != null)
            {
                 HKMarketViewModel.SetMarketByMarketId(SelectedContractCode.ExchangeNo);

                // Picking a position switches to sell unless the direction is locked.
                if (!IsLockDir)
                {
                    IsSelectSell = true;
                }

                // For combo positions, an account stays selected only if the combo position data
                // holds an entry for its asset account, exchange group, product, this code and the
                // current combo code. For non-combo positions the account selection is left as it
                // is.
                if (obj.Is_Combo)
                {
                    foreach (AccountItem item in AccountViewModel.Accounts)
                    {
                        if (TraderDataCenterManager.Instance.InStockTradingDataCenter.GetComboPositionInfo().FirstOrDefault(p => p.asset_acco_no == item.AccountInfo.AssetAccoNo
                                && p.exch_group_no == item.AccountInfo.ExchGroupNo
                                && p.stock_code_no == SelectedContractCode.CodeNo
                                && p.pd_no == item.AccountInfo.ProductNo
                                && p.combo_code == SelectComboInfo.ComboCode) != null)     //股票组合名称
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
        }

        void DookByCopySumComm(CopyStockSumCommToDoOrderArgs args)
        {
            // Recalculation is held off while the copied fields are applied one by one, and runs
            // once at the end. Other menu numbers are ignored. The code is looked up first, so an
            // unknown code throws before recalculation is held off.
            if (args.MenuNo == 10011000)
            {
                // FastFindFirst's result is dereferenced without a null check.
                var codeInfo = CodeDC.Ins.FastFindFirst(args.StockCodeNo).CodeInfo;
                _copyNotCalc = true;
                HKMarketViewModel.MarketID = args.ExchNo;

                SelectedContractCode = codeInfo;
                // Command direction 1 selects buy and 2 selects sell. 3 and any other value select
                // target ratio.
                switch (args.CommDir)
                {
                    case 1:
                        IsSelectSell = IsAimRatio = false;
                        IsSelectBuy = true;
                        break;
                    case 2:
                        IsSelectBuy = IsAimRatio = false;
                        IsSelectSell = true;
                        break;
                    case 3:
                        IsSelectSell = IsSelectBuy = false;
                        IsAimRatio = true;
                        break;
                    default:
                        IsSelectSell = IsSelectBuy = false;
                        IsAimRatio = true;
                        break;
                }

                // Price mode is forced on so that GetPriceByGearSelected does not overwrite the
                // copied limit price from a quote.
                if (!PriceMode)
                {
                    PriceMode = true;
                }
                Price = args.LimitPrice;

                // The group is set before the sizing type and the account selection, since
                // changing the group rebuilds the account list that the selection loop walks.
                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);

                // An account is selected when some command in the copied batch matches its
                // product, exchange group and asset account, and deselected otherwise. With no
                // commands in the batch, every selection is left as it was.
                var commandInfos = CommandDC.Secu.FindAll(p => p.BatchNo == args.CommBatchNo);
                foreach (var t in AccountViewModel.Accounts)
                {
                    foreach (var c in commandInfos)
                    {
                        if (c.ProductNo == t.AccountInfo.ProductNo && c.ExchGroupNo == t.AccountInfo.ExchGroupNo && c.AssetAccoNo == t.AccountInfo.AssetAccoNo)
                        {
                            t.IsSelect = true;
                            break;
                        }
                        else
                        {
                            t.IsSelect = false;
                        }
                    }
                }
                Volume = args.Voluem;
                // Sizing type and allotment are matched by display name, so a name absent from the
                // current lists sets them to null.
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);

                _copyNotCalc = false;
                DoCalcQty();
            }
        }

        private void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            // Changing groups rebuilds the base-product list for the new accounts, which resets
            // BaseProdInfo to the first product. The allotment list is rebuilt and the previous
            // allotment reselected by its Qty_type, then everything is recalculated.
            GroupID = accountGroup.GroupID;

            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            var temp1 = AccountViewModel.Accounts.GroupBy(o => o.PdNo);
            var temp2 = from c in temp1 select (new OrderQtyTypeInfo(c.First().ProductName, c.First().PdNo));
            foreach (var t in temp2)
                BaseProdInfos.Add(t);
            BaseProdInfo = BaseProdInfos.FirstOrDefault();

            int lastAllotType = AllotTypeInfo.Qty_type;

            AllotTypeInfosInit();

            SetAllotType(lastAllotType);
            DoCalcQty();
        }

        /// <summary>
        /// A quantity typed into an account row is turned back into that account's parameters. Only
        /// the edited account is recomputed, after _calcParam is refreshed.
        /// </summary>
        private void OnAccountOrderQtyChanged(AccountItem account, long qty)
        {
            GetCalcParam();

            Model.TradeCalculateParam(account, _calcParam);
        }

        /// <summary>
        /// A parameter typed into an account row is turned into that account's quantity and shown.
        /// Other accounts and the grid aggregates are not recalculated here.
        /// </summary>
        private void OnAccountParamChanged(AccountItem account)
        {
            GetCalcParam();

            Model.ParamCalculateQty(account, _calcParam);

            account.SetViewQty();
        }

        private void OnAccountsSelectedChanged(List<AccountItem> accounts)
        {
            DoCalcQty();

            VerifyChangeConfig();
        }

        /// <summary>
        /// Position or capital updates refresh only the totals and the available quantity, without
        /// resizing accounts.
        /// </summary>
        private void OnPosiOrCapitalChanged()
        {
            GetCalcParam();

            UpdateTotalAvailable();
        }

        void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            // Handles a double-click on a position row for this client type. With IsCheckByCode
            // and no direction or sizing lock, it switches to sell, sizing type 5 and volume 100
            // while _notCalc suppresses recalculation.
            if (args == null || !(args.ClientType == _clientType))
            {
                return;
            }

            //检查是否选择交易组
            if (AccountViewModel.AccountGroupInfo == null)
            {
                return;
            }
            if (args.IsCheckByCode)
            {
                _notCalc = true;
                if (!IsLockDir && !IsLockQtyType)
                {
                    IsSelectSell = true;

                    QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == 5);

                    Volume = 100;
                }
                _notCalc = false;
            }

            var codeData = CodeDC.Ins.FastFindFirst(args.StockCodeNo);

            if (codeData != null)
            {
                SelectedContractCode = codeData.CodeInfo;
            }

            // Each account is selected only if it holds the picked code. Combo clicks match on the
            // combo position with the current combo code, and plain clicks match on a stock
            // position with invest type 1.
            if (SelectedContractCode != null)
            {
                foreach (AccountItem item in AccountViewModel.Accounts)
                {
                    if (args.IsCombo)
                    {
                        if (PosiDC.Ins.CombPosi.AllData().FirstOrDefault(p => p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo
                                    && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo
                                    && p.codeNo == SelectedContractCode.CodeNo
                                    && p.Account.Product.No == item.AccountInfo.ProductNo
                                    && p.CombCode == SelectComboInfo.ComboCode) != null)     //股票组合名称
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
                        if (PosiDC.Ins.StockPosi.AllData().FirstOrDefault(p => p.Account != null && p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo
                               && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo
                               && p.codeNo == SelectedContractCode.CodeNo
                               && p.Account.Product.No == item.AccountInfo.ProductNo
                               && p.InvestType == 1) != null)
                        {
                            item.SetIsSelect(true);
                        }
                        else
                        {
                            item.SetIsSelect(false);
                        }
                    }
                }
                // When already selling, a recalculation is started here. Otherwise only the
                // direction is switched, and this method makes no DoCalcQty call itself.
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

        private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
        {
            // Only events for this client type are handled, and only once the account view exists.
            if (args == null || !(args.ClientType == _clientType) || AccountViewModel == null)
            {
                return;
            }

            AccountViewModel.HoldLinkDisplay();
        }

        /// <summary>
        /// Used only when PriceMode is off, a price type is chosen, and both a quote and a contract
        /// exist. It takes the quote at the chosen price level, or the last price if that is not
        /// positive, and applies the float ratio in the trade's direction.
        /// </summary>
        protected override double GetPriceByGearSelected()
        {
            if (RealTimeData != null && SelectedContractCode != null)
            {
                if (!PriceMode && PriceType != null)
                {
                    double m_FloatRatio = FloatRatio == null ? 0 : (double)FloatRatio;
                    double m_Price = RealTimeData.GetPrice(false, true, PriceType.ParamTag, PriceType.ParamTag);

                    foreach (AccountItem item in AccountViewModel.Accounts)
                    {
                        item.StockPositionInfo.SetLastPrice(RealTimeData.LastPrice);
                    }

                    if (m_Price <= 0)
                    {
                        m_Price = RealTimeData.LastPrice;
                    }

                    // The ratio is a percentage: a price of 10 with ratio 2 gives 10.2 for a buy
                    // and 9.8 otherwise. The result is rounded to the contract's price precision.
                    double tempPrice = m_Price * (1 + (IsSelectBuy ? 1 : -1) * m_FloatRatio / 100);

                    Price = SetPriceDecimal(SelectedContractCode, tempPrice);
                }
            }
            // In every other case the current Price is returned as it is.
            return (double)Price;
        }

        #region 重构保存功能
        /// <summary>
        /// On a stop-work event, saves view and window settings and detaches the account-view
        /// handlers. Unlike UnInit, it leaves the event subscriptions, the price type setting, the
        /// HK market view and the strategy handlers in place.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            this.AccountViewModel.UnInit();

            SaveViewConfig(_viewConfigType);

            SaveConfig(_configType);

            AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged -= OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged -= OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged -= OnPosiOrCapitalChanged;

        }
        #endregion


        #region Dispose
        /// <summary>
        /// Releases the window. It unsubscribes the pub/sub events first, releases the account
        /// view, saves the view layout, the chosen price type and the window config, releases the
        /// market view, then detaches the account and strategy handlers. PriceType must be set here
        /// because its ParamTag is read without a check.
        /// </summary>
        public override void UnInit()
        {
            UnSubscribe();

            AccountViewModel.UnInit();

            SaveViewConfig(_viewConfigType);

            ConfigCenter.Instance.SetConfigInt(_configType, "InputPriceType", PriceType.ParamTag);
            SaveConfig(_configType);
            HKMarketViewModel.UnInit();

            AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged -= OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged -= OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged -= OnPosiOrCapitalChanged;
            StrategyParamModel.OnLockParamChanged -= OnStrategyParamLockChanged;
            StrategyParamModel.OnOrderTypeChanged -= OnOrderTypeChanged;
        }
        #endregion
    }
}
