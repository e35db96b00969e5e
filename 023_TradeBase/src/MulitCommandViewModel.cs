/*
 * Runs a multi-account command entry form: the user picks a contract, a direction, a quantity type
 * and an allotment type, and the view model works out an order quantity for each account and
 * submits commands for the selected ones. Init creates the MultiAccountViewModel and
 * StrategyParamModel, and most other members use both without a null check. Account events (group,
 * selection, per-account edits, position or capital updates) and form changes lead to DoCalcQty,
 * which fills the shared _calcParam through GetCalcParam and passes each account to the
 * TradeBaseModel. Ordering goes DoOK, then an optional strategy check and risk dialog, then
 * ValidateControl, then DoOrder, which generates the commands and hands the responses to the
 * RiskModel for confirmation. Aggregator events let a double-clicked position or a copied summary
 * command refill the form, and UnInit or ForceToSave detach the handlers and save the
 * configuration.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extend;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Resources;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GroupTrade;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace TradeBase
{
    /// <summary>
    /// 多账户命令下单ViewModel
    /// </summary>
    public class MulitCommandViewModel : TradeBaseViewModel
    {
        /// <summary>
        /// Passed as the title config type to the base Init. It holds the same value the
        /// constructor gives _configType.
        /// </summary>
        private ConfigType configtypeForTitle = ConfigType.MultiCommandInputParams;

        /// <summary>
        /// Computes quantities and builds commands for every recalculation and order path. Init
        /// replaces this instance before it attaches any handler that uses it.
        /// </summary>
        private TradeBaseModel Model = new TradeBaseModel();
        /// <summary>
        /// Becomes _calcParam.RiskModel when the base parameters leave it null. DoRiskCalc uses it
        /// for the pre-order risk dialog, and DoOrder uses it for the post-order confirmation.
        /// </summary>
        private RiskModel RiskModel = new RiskModel(ConfigType.MarketSortSetting);

        /// <summary>
        /// DoOK fills this through the strategy check when arithmetic trading applies and clears it
        /// to null otherwise. DoOrder passes it unchanged to command generation.
        /// </summary>
        private List<StrategyInfo> strategyInfos;

        private MultiAccountViewModel _AccountViewModel;
        /// <summary>
        /// The account grid's view model, assigned in Init. Its events drive most recalculations in
        /// this class.
        /// </summary>
        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set { SetProperty(ref _AccountViewModel, value); }
        }

        private StrategyParamModel _StrategyParamModel;
        /// <summary>
        /// GetCalcParam copies this into _calcParam on every call. OnPriceChanged forwards new
        /// prices to it, and its order-type and lock events are handled below.
        /// </summary>
        public StrategyParamModel StrategyParamModel
        {
            get { return _StrategyParamModel; }
            set
            {
                SetProperty(ref _StrategyParamModel, value);
            }
        }

        private DateTime commandEndDate;
        /// <summary>
        /// Init defaults this to 15:00 on the operator's init date. GetCalcParam copies it into
        /// _calcParam.CommandEndDate for each command.
        /// </summary>
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set
            {
                SetProperty(ref commandEndDate, value);
            }
        }

        private string _remarkInfo;
        public string RemarkInfo
        {
            get { return _remarkInfo; }
            set
            {
                // The warning fires only when the value actually changes and is longer than 50
                // characters. The text is still stored, so a 51-character remark is kept and goes
                // to _calcParam.RemarkInfo. Null or whitespace-only values never warn.
                if (SetProperty(ref _remarkInfo, value))
                {
                    if (!string.IsNullOrWhiteSpace(value) && value.Length > 50)
                    {
                        MessageLogCenter.Instance.AddErrorMessage("备注字段已输入超过50个字符，请注意");
                    }
                }
            }
        }

        private InputMode timeInputMode;
        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set
            {
                SetProperty(ref timeInputMode, value);
            }
        }

        private Visibility _baseProdVisi;
        /// <summary>
        /// OnQtyTypeChanged sets this to Visible only for the two divergence quantity modes, which
        /// align quantities to a base product. Every other type, or no type, collapses it.
        /// </summary>
        public Visibility BaseProdVisi
        {
            get { return _baseProdVisi; }
            set { SetProperty(ref _baseProdVisi, value); }
        }

        /// <summary>
        /// Holds one entry per distinct product number among the accounts, named after that
        /// product. Init and OnAccountGroupInfoChanged rebuild it.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _baseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
        public ObservableCollection<OrderQtyTypeInfo> BaseProdInfos
        {
            get { return _baseProdInfos; }
            set { SetProperty(ref _baseProdInfos, value); }
        }

        private OrderQtyTypeInfo _baseProdInfo;
        public OrderQtyTypeInfo BaseProdInfo
        {
            get { return _baseProdInfo; }
            // The Qty_type of these entries carries a product number, as built in Init. The setter
            // resolves that number to the first account with the same PdNo and stores it as
            // _calcParam.BaseAcco. A cleared selection or a number with no account stores null.
            // When _calcParam is still null, BaseAcco is not touched, but a recalculation is
            // requested either way.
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
                        var account = AccountViewModel.Accounts.FirstOrDefault(o => o.PdNo == BaseProdInfo.Qty_type);
                        if (account != null)
                        {
                            _calcParam.BaseAcco = account;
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

        /// <summary>
        /// The client and config types must be set here, before Init reads them to load settings
        /// and to build the account view.
        /// </summary>
        public MulitCommandViewModel()
            : base()
        {
            _clientType = ClientType.MultipleCommandInput;
            _configType = ConfigType.MultiCommandInputParams;
        }

        public void Init(RadGridView gridview)
        {
            // Attaches the five aggregator handlers. UnInit removes them again through
            // UnSubscribe.
            Subscribe();

            SetGridName("MultiCommandInputViewAcc");
            gridView = gridview;

            //默认截至日期为当前日期下午三点
            string curTradeDate = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            // The init date's text is read as fixed-position digits: four for the year, then two
            // for the month and two for the day. The default end time is 15:00 on that day. A
            // value shorter than eight digits makes Substring throw.
            CommandEndDate = new DateTime(
                int.Parse(curTradeDate.Substring(0, 4)),
                int.Parse(curTradeDate.Substring(4, 2)),
                int.Parse(curTradeDate.Substring(6, 2)),
                15, 0, 0);

            //窗口初次加载初始化参数
            Init(_configType, false, true,configtypeForTitle);

            //初始化分组和账户
            //调整账户组为可配置
            AccountViewModel = new MultiAccountViewModel(new AccountViewParam()
            {
                Config = _localConfig,
                ClientType = _clientType,
                Direction = IsSelectBuy ? (int)Direction.BUY : (int)Direction.SELL,

                AccountTypeList = new List<int> { (int)AccountType.FUTURE, (int)AccountType.COMB },
                AccountGroupTypeList = new List<int> { (int)AccountGroupType.TradeGroup, (int)AccountGroupType.COMB },

                GridName = GridName,
                GridView = gridView,
                SubCapital = true,
                SubExchGroup = true,
                SubAccount = true,
                SubPosi = true,
                SubPd = true,
                IsCommand = true,
                DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : ""
            });

            //获取账户组ID
            GroupID = AccountViewModel.AccountGroupInfo.GroupID; //所有账户的交易组ID一样

            // Reads the fixed-price flag from the "price_model" setting. GetPriceByGearSelected
            // uses it to choose between a gear-derived price and the typed price.
            PriceMode = ConfigCenter.Instance.GetConfigBool(ConfigType.MultiCommandInputParams, "price_model");

            InitPriceType();

            // Replaces the field initializer's model before any handler below can call into it.
            Model = new TradeBaseModel();
            // These five handlers are detached again in both UnInit and ForceToSave.
            AccountViewModel.OnAccountGroupsInfoChanged += OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged += OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged += OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged += OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged += OnPosiOrCapitalChanged;
            AccountViewModel.ControlFocusEvent += NotifyControlFocusHandler;
            AccountViewModel.SetGridName(GridName, gridview);

            // Builds the base-product choices from the accounts of the initial group, one per
            // PdNo, using the first account's product name. Selecting the first entry runs the
            // BaseProdInfo setter, which requests a calculation.
            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            foreach (var item in AccountViewModel.Accounts.GroupBy(o => o.PdNo))
            {
                BaseProdInfos.Add(new OrderQtyTypeInfo(item.First().ProductName, item.First().PdNo));
            }
            BaseProdInfo = BaseProdInfos.FirstOrDefault();

            // Applies the saved default direction from the loaded local configuration.
            SetDefaultDir(_localConfig.Dir);

            StrategyParamModel = new StrategyParamModel(_localConfig, false, 11003020, ClientType.MultipleCommandInput);
            StrategyParamModel.OnOrderTypeChanged += OnOrderTypeChanged;
            StrategyParamModel.OnLockParamChanged += OnStrategyParamLockChanged;
            // Hides the investment remark field for this form. The next call then updates the
            // model's arithmetic-command state.
            StrategyParamModel.IsInveRemarkInfoVisibility = false;

            StrategyParamModel.CanDoArithmeticCommand();


        }

        protected override void QtyTypeInfosInit()
        {
            var list = new List<OrderQtyTypeInfo>();
            if (IsAimRatio)
            {
                list.Add(new OrderQtyTypeInfo("交易组昨日净值比例", (int)QtyType.TradeGrpYdNavQtyMode));
                list.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", (int)QtyType.TradeGrpYdNavEstQtyMode));
                list.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", (int)QtyType.ProductYdNavEstQtyMode));
                list.Add(new OrderQtyTypeInfo("产品净值比例", (int)QtyType.ProductNavQtyMode));
                list.Add(new OrderQtyTypeInfo("目标市值", (int)QtyType.AimMarketQtyMode));
                list.Add(new OrderQtyTypeInfo("交易组净值比例", (int)QtyType.NavQtyMode));
                list.Add(new OrderQtyTypeInfo("绝对数量", (int)QtyType.AbsoluteQtyMode));
                list.Add(new OrderQtyTypeInfo("绝对金额", (int)QtyType.AbolutAmtMode));

                list.Add(new OrderQtyTypeInfo("期初资产比例", (int)QtyType.AssetQtyMode));
                list.Add(new OrderQtyTypeInfo("产品期初资产比例", (int)QtyType.ProdAssetQtyMode));
                list.Add(new OrderQtyTypeInfo("交易组总资产比例", (int)QtyType.TotalAssetQtyMode));
                list.Add(new OrderQtyTypeInfo("产品总资产比例", (int)QtyType.ProdTotalAssetQtyMode));
                list.Add(new OrderQtyTypeInfo("产品持仓市值占比", (int)QtyType.ProdHoldingMktMode));

                if (_isHK)
                {
                    list.Add(new OrderQtyTypeInfo("产品净值比例（港股通）", (int)QtyType.ProdNavHKQtyMode));
                }
                list.Add(new OrderQtyTypeInfo("产品调整资产比例", (int)QtyType.ProdAdjustAssetQtyMode));

            }
            else
            {
                list.Add(new OrderQtyTypeInfo("绝对数量", (int)QtyType.AbsoluteQtyMode));
                list.Add(new OrderQtyTypeInfo("绝对金额", (int)QtyType.AbolutAmtMode));
                list.Add(new OrderQtyTypeInfo("交易组昨日净值比例", (int)QtyType.TradeGrpYdNavQtyMode));
                list.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", (int)QtyType.TradeGrpYdNavEstQtyMode));
                list.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", (int)QtyType.ProductYdNavEstQtyMode));

                list.Add(new OrderQtyTypeInfo("持仓比例", (int)QtyType.HoldQtyMode));
                list.Add(new OrderQtyTypeInfo("可用比例", (int)QtyType.AvalQtyMode));
                if (IsSelectBuy)
                {
                    list.Add(new OrderQtyTypeInfo("预留金额", (int)QtyType.PreserveAmtMode));
                }
                if (IsSelectSell)
                {
                    list.Add(new OrderQtyTypeInfo("预留数量", (int)QtyType.PreservePosiMode));
                    list.Add(new OrderQtyTypeInfo("期初持仓预留比例", (int)QtyType.PreserveBeginPosiMode));
                }

                list.Add(new OrderQtyTypeInfo("期初数量比例", (int)QtyType.BeginPosiMode));
                list.Add(new OrderQtyTypeInfo("交易组净值比例", (int)QtyType.NavQtyMode));
                list.Add(new OrderQtyTypeInfo("产品净值比例", (int)QtyType.ProductNavQtyMode));
                list.Add(new OrderQtyTypeInfo("期初资产比例", (int)QtyType.AssetQtyMode));
                list.Add(new OrderQtyTypeInfo("产品期初资产比例", (int)QtyType.ProdAssetQtyMode));
                list.Add(new OrderQtyTypeInfo("交易组总资产比例", (int)QtyType.TotalAssetQtyMode));
                list.Add(new OrderQtyTypeInfo("产品总资产比例", (int)QtyType.ProdTotalAssetQtyMode));
                list.Add(new OrderQtyTypeInfo("期初可用比例", (int)QtyType.BeginAvalQtyMode));
                list.Add(new OrderQtyTypeInfo("产品调整资产比例", (int)QtyType.ProdAdjustAssetQtyMode));
                list.Add(new OrderQtyTypeInfo("输入数量按产品净资产向基准产品对齐", (int)(QtyType.DivergenceQtyMode)));
                list.Add(new OrderQtyTypeInfo("输入金额按产品净资产向基准产品对齐", (int)(QtyType.DivergenceAmountQtyMode)));
            }

            // The system function filter may drop entries before the list is shown.
            list = SystemFunctionCenter.Instance.GetVaildList(list);

            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
        }

        public void DoSyncCapit()
        {
            if (AccountViewModel.Accounts.Count(p => p.IsSelect) == 0)
            {
                Alert("请勾选需同步的账户！");
                return;
            }

            List<CapitSyncInfo> capitSyncInfos = new List<CapitSyncInfo>();
            foreach (var account in AccountViewModel.Accounts.Where(p => p.IsSelect))
            {
                if (capitSyncInfos.FirstOrDefault(o => o.AssetAccoNo == account.AssetAccoNo) == null)
                {
                    var capitSyncInfo = new CapitSyncInfo(account.AccountInfo);
                    capitSyncInfos.Add(capitSyncInfo);
                }
            }

            CapitSyncConfirmDlgViewModel viewModel = new CapitSyncConfirmDlgViewModel();
            viewModel.ShowConfirm(capitSyncInfos);
            ShowDialog<CapitSyncConfirmDlgView>(viewModel);
        }

        public void DoSyncPosi()
        {
            if (AccountViewModel.Accounts.Count(p => p.IsSelect) == 0)
            {
                Alert("请勾选需同步的账户！");
                return;
            }

            List<PosiSyncInfo> posiSyncInfos = new List<PosiSyncInfo>();
            foreach (var account in AccountViewModel.Accounts.Where(p => p.IsSelect))
            {
                if (posiSyncInfos.FirstOrDefault(o => o.AssetAccoNo == account.AssetAccoNo) == null)
                {
                    var posiSyncInfo = new PosiSyncInfo(account.AccountInfo);
                    posiSyncInfos.Add(posiSyncInfo);
                }
            }

            PosiSyncConfirmDlgViewModel viewModel = new PosiSyncConfirmDlgViewModel();
            viewModel.ShowConfirm(posiSyncInfos);
            ShowDialog<PosiSyncConfirmDlgView>(viewModel);
        }

        private void OnOrderTypeChanged(bool isNomalTrade)
        {
            if (!isNomalTrade)
            {
                IsPriceTypeVisiable = false;
                PriceTypeInfo = PriceTypeInfos.FirstOrDefault();
            }
        }

        private void OnStrategyParamLockChanged(SetupTemplateModel strategyConfig, int menuNo)
        {
            // Only lock changes reported under this menu number replace _localConfig. Every other
            // menu number is ignored.
            if (menuNo == 11002020)
            {
                _localConfig = strategyConfig;
            }
        }

        #region 事件响应

        protected override void Subscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Subscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Subscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<CopyStockSumCommToDoOrderArgs>>().Subscribe(DookByCopySumComm);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>().Subscribe(OnAccountSetChanged);
        }

        protected override void UnSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Unsubscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Unsubscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<CopyStockSumCommToDoOrderArgs>>().Unsubscribe(DookByCopySumComm);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>().Unsubscribe(OnAccountSetChanged);
        }

        #endregion


        protected override List<OrderQtyTypeInfo> AccountsInitAllotTypes()
        {
            var list = base.AccountsInitAllotTypes();

            switch (QtyTypeInfo?.Qty_type)
            {
                case (int)QtyType.AbsoluteQtyMode:
                case (int)QtyType.AbolutAmtMode:
                case (int)QtyType.ProductYdNavEstQtyMode:
                case (int)QtyType.ProductNavQtyMode:
                case (int)QtyType.ProdAssetQtyMode:
                case (int)QtyType.ProdTotalAssetQtyMode:
                case (int)QtyType.ProdNavHKQtyMode:
                case (int)QtyType.ProdAdjustAssetQtyMode:
                    list.Add(new OrderQtyTypeInfo("指定顺序", (int)QtyType.DesignatedSequence));
                    break;
            }
            return list;
        }

        #region 重载方法

        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            // The account view gets the new code number, or 0 when the code is cleared, together
            // with the current quantity type, before the base class handles the change.
            if (isChanged)
            {
                AccountViewModel.SetCodeInfo(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);
            }
            base.OnStockCodeChanged(isChanged, code);
        }

        protected override void OnDirChanged(int dir)
        {
            // The base class handles the direction change first, and then the account view gets
            // the same direction once it exists.
            base.OnDirChanged(dir);
            if (AccountViewModel != null)
            {
                AccountViewModel.Dir = dir;
            }
        }

        public override void OnPriceTypeChanged(bool isChanged, OrderPriceTypeInfo value)
        {
            base.OnPriceTypeChanged(isChanged, value);
        }

        public override void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice)
        {
            // Records whether no last price was known before this quote arrived. Only in that case
            // does the quote trigger a full recalculation. Later quotes refresh the last prices
            // and strike quantity but leave the computed quantities as they are.
            var _oldPrice = false;
            if (_calcParam.LastPrice == 0)
            {
                _oldPrice = true;
            }

            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);

            if (marketData != null)
            {
                if (_calcParam != null)
                {
                    _calcParam.RealTimeData = marketData;
                }

                // Pushes the traded volume and the new last price into each account's position
                // info, so that price-based displays follow the market.
                AccountViewModel.SetStrikeQty(marketData.Volumes);
                foreach (var item in AccountViewModel.Accounts)
                {
                    item.StockPositionInfo.SetLastPrice(marketData.LastPrice);
                }

                if (_oldPrice)
                {
                    DoCalcQty();
                }

            }
        }

        public override void GetCalcParam()
        {
            base.GetCalcParam();
            _calcParam.ClientType = ClientType.MultipleCommandInput;

            if (_calcParam.RiskModel == null)
            {
                _calcParam.RiskModel = RiskModel;
            }

            if (_calcParam.Model == null)
            {
                _calcParam.Model = Model;
            }

            if (_calcParam.LocalConfig == null)
            {
                _calcParam.LocalConfig = _localConfig;
            }

            _calcParam.StrategyParamModel = StrategyParamModel;
            _calcParam.RemarkInfo = RemarkInfo;
            _calcParam.IsCommand = true;
            // Stock Connect quantities are not computed here; they are split only when the ratio
            // allotment runs.
            _calcParam.IsHK = false; //港股通不用计算，港股通是在量比分配时才自动分配
            _calcParam.NeedPrice = NeedPrice();

            _calcParam.SmallChange = PriceStepValue;
            _calcParam.NumberDecimalDigits = PriceDecimal;

            // Only selected accounts feed the per-account parameters. With no account view, an
            // empty list is used.
            var list = AccountViewModel == null ? new List<AccountItem>() : AccountViewModel.Accounts.Where(p => p.IsSelect);
            if (list != null)
            {
                GetAccountCalcParam(list.ToList());
            }


            // Clears the max-use-min-amount warning on both the account view and _calcParam before
            // each pass. DoCalcQty copies whatever the calculation sets back to the account view.
            if (AccountViewModel != null)
            {
                AccountViewModel.MaxUseMinAmtVisible = Visibility.Collapsed;
                AccountViewModel.MaxUseMinAmtClashStr = "";
            }
            _calcParam.MaxUseMinAmtClashStr = "";
            _calcParam.MaxUseMinAmtVisible = Visibility.Collapsed;
            _calcParam.MaxUseMinAmtWarn = _localConfig.MaxUseMinAmtWarn;

            _calcParam.CommandOperWay = "13";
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
                // Stores the command-copy payload, which is empty unless copying is enabled (see
                // GetAccoConcatInfo).
                _calcParam.AccoConcatInfo = GetAccoConcatInfo();
            }

            // Runs last so the totals it reads from the account view sit beside the parameters
            // just set.
            GetAggregateData();
        }

         public void GetAggregateData()
        {
            if (_calcParam == null)
                _calcParam = new CalcParam();
            if (AccountViewModel == null)
                return;

            int minUnit = this.SelectedContractCode == null ? 100 : this.SelectedContractCode.MinUnit;
            minUnit = minUnit == 0 ? 100 : minUnit;

            _calcParam.TotalAccountCount = AccountViewModel.GetTotalAccountCount();
            _calcParam.TotalWeightRatio = AccountViewModel.TotalWeightRatio;
            _calcParam.TotalNAV = AccountViewModel.TotalNAV;
            _calcParam.TotalProductNAV = AccountViewModel.TotalProductNAV;
            _calcParam.TotalAvailableAmt = AvailableAmtTotal = AccountViewModel.TotalAvailableAmt;
            _calcParam.TotalBeginPosiQty = AccountViewModel.TotalBeginPosiQty;
            _calcParam.TotalPosiQty = AccountViewModel.TotalPosiQty;
            _calcParam.TotalBeginAmt = AccountViewModel.TotalBeginAmt;
            // 这里交易组可用数量不能用分组后的值
            if (this.IsSelectBuy||IsAimRatio)
            {
                if (NeedPrice())
                {
                    if (this.Price <= 0)
                    {
                        _calcParam.TotalAvailableQty = 0;
                        return;
                    }
                    // Integer division by minUnit followed by multiplication drops any partial
                    // lot.
                    long totalAvailableQty = (long)(AccountViewModel.TotalAvailableAmt / _calcParam.Price) / minUnit * minUnit;
                    _calcParam.TotalAvailableQty = totalAvailableQty;
                    return;
                }
                if (RealTimeData != null)
                {
                    long totalAvailableQty = RealTimeData.UpperLimitPrice > 0 ? (long)(_calcParam.TotalAvailableAmt / RealTimeData.UpperLimitPrice) / minUnit * minUnit : 0;
                    _calcParam.TotalAvailableQty = totalAvailableQty;
                    return;
                }
            }
            else if (this.IsSelectSell)
            {
                _calcParam.TotalAvailableQty = AccountViewModel.TotalAvailableSellQty;
            }
        }

        public override void OnPriceChanged(bool isChanged, double value)
        {
            base.OnPriceChanged(isChanged, value);

            StrategyParamModel?.CommandPriceChanged(value);
        }

        private void UpdateTotalAvailable()
        {
            AvailableQtyTotal = _calcParam.TotalAvailableQty;
        }
        #endregion

        public override void DoSetParam()
        {
            StockMultCommandParamDlgViewModel viewModel = new StockMultCommandParamDlgViewModel();
            var result = ShowDialog<StockMultCommandParamDlgView>(viewModel);
            if (result.HasValue && result.Value)
            {
                LoadConfig(_configType);

                PriceMode = ConfigCenter.Instance.GetConfigBool(ConfigType.MultiCommandInputParams, "price_model");

                TargetTypeInit();

                EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs { ClientType = _clientType });

                ShortCutKeyInit();
                ChangeKJQ();

                DoCalcQty();
            }
        }

        public override bool ValidateControl()
        {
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

        private void OnAccountSetChanged(SysParamAccountSetArg e)
        {
            // Recalculates only when the designated-order allotment settings change, since only
            // that allotment depends on them.
            if (e.OrderType == "账户分配-指定顺序")
            {
                DoCalcQty();
            }
        }

        public override void DoCalcQty()
        {
            if (_notCalc || _dirNotCalc)
            {
                return;
            }
            if (_copyNotCalc)
            {
                return;
            }

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                IsBusy = true;
                // The finally clears IsBusy when the pass throws, and the early return clears it
                // too, so DoOK is not left refusing every order.
                try
                {
                if (AccountViewModel == null || AccountViewModel.Accounts == null)
                {
                    IsBusy = false;
                    return;
                }

                // Each pass starts by resetting the account checkboxes, then rebuilds the
                // parameters and the displayed totals.
                AccountViewModel.ReSetAllCheckBox();

                GetCalcParam();
                UpdateTotalAvailable();

                // The designated-sequence allotment computes each account with knowledge of the
                // others in its group. Every other allotment computes each account on its own.
                if (_calcParam.AllotTypeInfo?.Qty_type == (int)QtyType.DesignatedSequence)
                {
                    //加载指定顺序数量
                    DoCalcQtyInSqr();
                }
                else
                {
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        Model.TradeCalculateQty(item, _calcParam);
                    }
                }
                AccountViewModel.MaxUseMinAmtVisible = _calcParam.MaxUseMinAmtVisible;
                AccountViewModel.MaxUseMinAmtClashStr = _calcParam.MaxUseMinAmtClashStr;
                var sumOrderQty = AccountViewModel.SumOrderQty();

                // With auto-delete of remainders enabled, the sum is recomputed when CalcEnable
                // returns true for the selected accounts.
                if (_localConfig.RemainAutoDel)
                {
                    if (Model.CalcEnable(sumOrderQty, AccountViewModel.Accounts.Where(p => p.IsSelect), _calcParam))
                    {
                        AccountViewModel.SumOrderQty();
                    }
                }
                AccountViewModel.SetViewQty();

                // After each account has its own quantity, the group-level parameters are computed
                // across all accounts, and then the grid's aggregate rows are refreshed.
                Model.MultiTradeCalculateParam(AccountViewModel.Accounts, _calcParam);

                WELVAVEX.ClientPlugin.ViewModelBase.UpdateAggregates(gridView, PluginID, AccountViewModel);
                }
                finally
                {
                    IsBusy = false;
                }
            });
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
                string[] tiplist = _calcParam.SetSqrAccountsInfo(AccountViewModel.Accounts, Dir);
                if (tiplist != null && tiplist.Length > 0)
                {
                    AccountViewModel.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageLogCenter.Instance.AddErrorMessage(string.Join(",", tiplist) + "账户未完成分配顺序,请分配后再进行操作");
                    }));

                }
                if (AccountViewModel.Accounts == null || AccountViewModel.Accounts.Count <= 0)
                {
                    return;
                }
                // Clears every account's previous result and stamps the current direction,
                // quantity type, price, exchange and lot size. For an account, target direction
                // becomes buy.
                foreach (var account_item in AccountViewModel.Accounts)
                {
                    account_item.CalcOrderQty = 0;
                    account_item.CalcRemarkInfo = string.Empty;
                    account_item.Direction = _calcParam.Dir == (int)Direction.TARGET ? (int)Direction.BUY : _calcParam.Dir;
                    account_item.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    account_item.OtherExchQty = 0;
                    account_item.m_IsNeedChangeQtyParameter = false;
                    account_item.QtyParameter = 0;
                    account_item.m_IsNeedChangeQtyParameter = true;
                    account_item.OrderPrice = _calcParam.Price;
                    double orderPrice = _calcParam.Price;

                    // With no limit price entered, the command price comes from the last price.
                    // Target uses it as is, buy raises it by the account's ratio, and sell lowers
                    // it. With a last price of 10 and a ratio of 0.02, buy gives 10.2 and sell
                    // gives 9.8. For the stock types that pass the check below, buy is capped at a
                    // non-zero upper limit (10.1 if that is the limit) and sell is floored at a
                    // non-zero lower limit.
                    if (_calcParam.IsCommand)
                    {
                        if (_calcParam.Price <= 0)
                        {
                            orderPrice = _calcParam.Dir == Direction.TARGET ? _calcParam.LastPrice : _calcParam.Dir == Direction.BUY ? (1 + account_item.CommNoLimitPriceRatio) * _calcParam.LastPrice : (1 - account_item.CommNoLimitPriceRatio) * _calcParam.LastPrice;
                            if (_calcParam.Stockcode == null || (_calcParam.Stockcode.StockType < 21 || _calcParam.Stockcode.StockType > 49 || _calcParam.Stockcode.StockType == 27))
                            {
                                if (_calcParam.Dir == Direction.BUY && _calcParam.RealTimeData != null && _calcParam.RealTimeData.UpperLimitPrice != 0)
                                {
                                    orderPrice = Math.Min(orderPrice, _calcParam.RealTimeData.UpperLimitPrice);
                                }
                                else if (_calcParam.Dir == Direction.SELL && _calcParam.RealTimeData != null && _calcParam.RealTimeData.LowerLimitPrice != 0)
                                {
                                    orderPrice = Math.Max(orderPrice, _calcParam.RealTimeData.LowerLimitPrice);
                                }
                            }
                        }
                    }

                    account_item.CommActualLimitPrice = orderPrice;
                    account_item.AllAMT = _calcParam.AllAMT;
                    account_item.OrderAmt = 0;
                    account_item.OtherExchOrderAmt = 0;
                    account_item.ExchangeNo = _calcParam.Stockcode == null ? 1 : _calcParam.Stockcode.ExchangeNo;
                    account_item.OrderOtyMinUnit = _calcParam.MinUnit;
                    account_item.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    account_item.CalcRemarkInfo = "";
                    // Selected accounts get a default remark naming the product and exchange group
                    // and reporting a calculated quantity of 0.
                    if (account_item.IsSelect)
                    {
                        account_item.CalcRemarkInfo = account_item.ProductName + "-" + account_item.ExchGroupName + "计算订单数量为0";
                    }
                }

                // Each group from SqrAcco is computed one account at a time. The current account
                // gets the summed CalcOrderQty of every other account in its group, matched by
                // asset account and exchange group. That sum is multiplied by the BUY value as a
                // long when the first of those accounts buys, and by -1 otherwise. For a group of
                // A, B and C, B receives the signed total of A and C.
                if (_calcParam.SqrAcco != null && _calcParam.SqrAcco.Count > 0)//按顺序优先计算数量
                {
                    foreach (KeyValuePair<string, AccountItem[]> pair in _calcParam.SqrAcco)
                    {
                        AccountItem[] accountItems = pair.Value;
                        if (accountItems != null && accountItems.Count() > 0)
                        {
                            foreach (AccountItem account_item in accountItems)
                            {
                                var preAccts = accountItems.Where(p => !(p.AssetAccoNo == account_item.AssetAccoNo && p.ExchGroupNo == account_item.ExchGroupNo));
                                long? prevOrderQty = 0;
                                if (preAccts != null && preAccts.Count() > 0)
                                {
                                    var dir = preAccts.FirstOrDefault().dir == (int)Direction.BUY ? (long)Direction.BUY : -1;
                                    prevOrderQty = preAccts.Sum(o => o.CalcOrderQty) * dir;
                                }
                                Model.TradeCalculateQty(account_item, _calcParam, prevOrderQty.Value, accountItems);
                            }
                        }
                    }
                }
            }
            catch
            {
                ;
            }
        }

        public override void DoRiskCalc()
        {
            if (AccountViewModel.Accounts.Where(p => p.IsSelect && p.CalcOrderQty != null && p.CalcOrderQty > 0).Count() <= 0)
            {
                Alert("试算数量为0！");
                return;
            }
            int nBatch = CommomDC.Ins.GetBizBatchNo(BizNoType.CommandTrading);
            List<RiskCalcModel> riskCalcModels = Model.GetMultiRiskInfos(AccountViewModel.Accounts, nBatch, _calcParam);
            RiskModel.ShowCommandInfoRsps(riskCalcModels, nBatch, 1, true, true, false);
            var result = ShowDialog<MultiRiskCalcView>(RiskModel);
            if (result.HasValue && result.Value)
            {
                FromRisk = true;
                DoOK();
                FromRisk = false;
            }
        }

        public override void DoOK()
        {
            if (this.IsBusy == true)
            {
                Alert("数据正在计算中，请稍后下单！");
                return;
            }

            IsOrderEnable = false;

            GetCalcParam();

            // The strategy check runs only when arithmetic trading is both allowed and chosen. A
            // failure with a message blocks the order, while a failure with an empty message lets
            // it continue.
            if (StrategyParamModel != null && StrategyParamModel.IsCanDoArithmeticTrade && StrategyParamModel.IsArithmeticTrade)
            {
                string errorMsg = string.Empty;
                strategyInfos = new List<StrategyInfo>();
                if (!StrategyParamModel.CheckStrategy(FromRisk, AccountViewModel.Accounts.ToList(), _calcParam, ref errorMsg, ref strategyInfos))
                {
                    if (!string.IsNullOrWhiteSpace(errorMsg))
                    {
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
                strategyInfos = null;
            }

            // When the config asks for a risk check before ordering, the order is placed only from
            // the risk dialog's confirm path, through DoRiskCalc, and never from here directly.
            if (!FromRisk && _localConfig.BeforOrderDoRisk)
            {
                DoRiskCalc();
                IsOrderEnable = true;
                return;
            }
            CheckUnSqrAcco();
            // A true result re-enables the order button and places no order.
            if (ValidateControl())
            {
                IsOrderEnable = true;
                return;
            }

            DoOrder();
            IsOrderEnable = true;
        }



        public override void DoOrder()
        {
            base.DoOrder();

            List<StockCommandInfoRsp> errorRsps = new List<StockCommandInfoRsp>();

            long nErrBatch = 0;
            int nErrMenu = 0;
            var rsps = Model.GenerationMutilCommand(ref nErrBatch, ref nErrMenu, CommomDC.Ins.GetBizBatchNo(BizNoType.CommandTrading), AccountViewModel.Accounts.ToList(), _calcParam, ConfigType.MultiCommandInputParams, "", strategyInfos, 0, 0);

            errorRsps.AddRange(rsps);

            RiskModel.CommandrConfirm(errorRsps, AccountViewModel.Accounts, _calcParam, nErrBatch, FromRisk, ConfigType.MultiCommandInputParams, false);

            DoAfterOrder();
        }

        public string GetAccoConcatInfo()
        {
            string result = "";
            // The copy payload is built only when command copy is enabled and an account group is
            // selected. Otherwise an empty string is stored.
            if (!ConfigCenter.Instance.GetConfigBool(ConfigType.MultiCommandInputParams, "enable_command_copy") || this.AccountViewModel.AccountGroupInfo == null)//命令下单--命令复制勾选才生效
            {
                return result;
            }

            // The payload holds the group ID, direction name, quantity type and allotment names,
            // volume and price. QtyTypeInfo and AllotTypeInfo must be set, and Volume and Price
            // must have values, because Value on an empty nullable throws.
            return JSONHelper.CommandParamToJSONStringForCopyCommInfo(this.AccountViewModel.AccountGroupInfo.GroupID.ToString(), _calcParam.DirName,
                   QtyTypeInfo.Name_type, Volume.Value, AllotTypeInfo.Name_type, Price.Value);

        }

        private void DookByCopySumComm(CopyStockSumCommToDoOrderArgs args)
        {
            // Automatic recalculation is blocked while the copied command fills the form, then
            // allowed again just before the single DoCalcQty. Other menu numbers are ignored. The
            // code is looked up first, so an unknown code throws before recalculation is blocked.
            if (args.MenuNo == 10002000)
            {
                var codeInfo = CodeDC.Ins.FastFindFirst(args.StockCodeNo).CodeInfo;
                _copyNotCalc = true;
                this.SelectedContractCode = codeInfo;

                // Buy, sell and target set the matching direction flag, and any other direction
                // falls back to target. Fixed-price mode is switched on before the copied limit
                // price is applied.
                switch (args.CommDir)
                {
                    case (int)Direction.BUY:
                        this.IsSelectSell = false;
                        this.IsAimRatio = false;
                        this.IsSelectBuy = true;
                        break;
                    case (int)Direction.SELL:
                        this.IsSelectBuy = false;
                        this.IsAimRatio = false;
                        this.IsSelectSell = true;
                        break;
                    case (int)Direction.TARGET:
                        this.IsSelectSell = false;
                        this.IsSelectBuy = false;
                        this.IsAimRatio = true;
                        break;
                    default:
                        this.IsSelectSell = false;
                        this.IsSelectBuy = false;
                        this.IsAimRatio = true;
                        break;
                }

                if (!this.PriceMode)
                {
                    this.PriceMode = true;
                }
                this.Price = args.LimitPrice;

                // The group is chosen before the quantity type. A group ID that is not found
                // leaves the group null, and a quantity type name that is not found leaves
                // QtyTypeInfo null.
                this.AccountViewModel.AccountGroupInfo = this.AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);
                this.QtyTypeInfo = this.QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);

                // An account is selected only when a command in the copied batch matches its
                // product, exchange group and asset account. When the batch has no commands, the
                // inner loop never runs and the current selections are left as they are.
                var commandDatas = CommandDC.Secu.FindAll(p => p.BatchNo == args.CommBatchNo);
                foreach (var item in this.AccountViewModel.Accounts)
                {
                    foreach (var commandData in commandDatas)
                    {
                        if (commandData.ProductNo == item.AccountInfo.ProductNo && commandData.ExchGroupNo == item.AccountInfo.ExchGroupNo && commandData.AssetAccoNo == item.AccountInfo.AssetAccoNo)
                        {
                            item.IsSelect = true;
                            break;
                        }
                        item.IsSelect = false;
                    }
                }
                this.Volume = args.Voluem;
                this.AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);
                _copyNotCalc = false;

                DoCalcQty();
            }

        }

        private void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            GroupID = accountGroup.GroupID;

            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            foreach (var item in AccountViewModel.Accounts.GroupBy(o => o.PdNo))
            {
                BaseProdInfos.Add(new OrderQtyTypeInfo(item.First().ProductName, item.First().PdNo));
            }
            BaseProdInfo = BaseProdInfos.FirstOrDefault();
            var qtyType = AllotTypeInfo.Qty_type;
            AllotTypeInfosInit();
            SetAllotType(qtyType);
            DoCalcQty();
        }

        private void OnAccountOrderQtyChanged(AccountItem account, long qty)
        {
            GetCalcParam();
            Model.TradeCalculateParam(account, _calcParam);
        }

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

        private void OnPosiOrCapitalChanged()
        {
            GetCalcParam();
            UpdateTotalAvailable();
        }

        private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            if (args == null || args.ClientType != _clientType)
            {
                return;
            }

            if (AccountViewModel.AccountGroupInfo == null)
            {
                return;
            }
            // With IsCheckByCode set and neither direction nor quantity type locked, the form
            // switches to sell, available-ratio quantity and a volume of 100. _notCalc stops these
            // setters from each starting a calculation.
            if (args.IsCheckByCode)
            {
                _notCalc = true;
                if (!IsLockDir && !IsLockQtyType)
                {
                    IsSelectSell = true;
                    QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == (int)QtyType.AvalQtyMode);
                    Volume = 100;
                }
                _notCalc = false;
            }

            // An unknown code leaves the previous contract in place, and the account selection
            // below then uses that contract.
            var code = CodeDC.Ins.FastFindFirst(args.StockCodeNo);
            if (code != null)
            {
                SelectedContractCode = code.CodeInfo;
            }
            if (SelectedContractCode != null)
            {
                // Selects the accounts that hold the contract. For a combo, the position must also
                // carry the chosen combo code. Otherwise only positions with investment type 1
                // count.
                foreach (var item in AccountViewModel.Accounts)
                {
                    if (args.IsCombo)
                    {
                        if (PosiDC.Ins.CombPosi.AllData().FirstOrDefault(p => p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo && p.codeNo == SelectedContractCode.CodeNo && p.Account.Product.No == item.AccountInfo.ProductNo && p.CombCode == SelectComboInfo.ComboCode) != null)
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
                        if (PosiDC.Ins.StockPosi.AllData().FirstOrDefault(p => p.Account != null && (p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo && p.codeNo == SelectedContractCode.CodeNo && p.Account.Product.No == item.AccountInfo.ProductNo && p.InvestType == 1)) != null)
                        {
                            item.SetIsSelect(true);
                        }
                        else
                        {
                            item.SetIsSelect(false);
                        }
                    }
                }
                // Unless the direction is locked, the form switches to sell. It recalculates
                // directly only when sell was already selected.
                if (!IsLockDir)
                {
                    if (IsSelectSell == false)
                    {
                        IsSelectSell = true;
                    }
                    else
                    {
                        DoCalcQty();
                    }
                }
            }
        }

        private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
        {
            if (args == null || args.ClientType != _clientType || AccountViewModel == null)
            {
                return;
            }

            AccountViewModel.HoldLinkDisplay();
        }

        protected override double GetPriceByGearSelected()
        {
            if (RealTimeData != null && SelectedContractCode != null && !PriceMode && PriceType != null)
            {
                var floatRatio = !FloatRatio.HasValue ? 0 : FloatRatio.Value;
                var _Price = RealTimeData.GetPrice(false, true, PriceType.ParamTag, PriceType.ParamTag);
                foreach (var item in AccountViewModel.Accounts)
                {
                    item.StockPositionInfo.SetLastPrice(RealTimeData.LastPrice);
                }
                if (_Price <= 0)
                {
                    _Price = RealTimeData.LastPrice;
                }
                return Math.Round(_Price * (1 + (IsSelectBuy ? 1 : -1) * floatRatio / 100), SelectedContractCode.Precision);
            }
            return Price.Value;
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            //强制退出停守卫调用此方法
            AccountViewModel.UnInit();
            SaveViewConfig(_viewConfigType);
            SaveConfig(_configType);
            this.AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            this.AccountViewModel.OnAccountOrderQtyChanged -= OnAccountOrderQtyChanged;
            this.AccountViewModel.OnAccountParamChanged -= OnAccountParamChanged;
            this.AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
            this.AccountViewModel.OnPosiOrCapitalChanged -= OnPosiOrCapitalChanged;
        }
        public override void UnInit()
        {
            UnSubscribe();
            AccountViewModel.UnInit();

            SaveViewConfig(_viewConfigType);
            SaveConfig(_configType);
            //注意：此处必须注销事件监听，否则UnInit会被多次调用导致多次触发事件。
            this.AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            this.AccountViewModel.OnAccountOrderQtyChanged -= OnAccountOrderQtyChanged;
            this.AccountViewModel.OnAccountParamChanged -= OnAccountParamChanged;
            this.AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
            this.AccountViewModel.OnPosiOrCapitalChanged -= OnPosiOrCapitalChanged;
            StrategyParamModel.OnLockParamChanged -= OnStrategyParamLockChanged;
        }

        protected override void ChangeKJQ()
        {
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
            KJQty1_Content = $"{Math.Round(KJQty1, _quickQtyDec)}{(_localConfig.ShortCutType1 ? "" : "%")}";
            KJQty2_Content = $"{Math.Round(KJQty2, _quickQtyDec)}{(_localConfig.ShortCutType2 ? "" : "%")}";
            KJQty3_Content = $"{Math.Round(KJQty3, _quickQtyDec)}{(_localConfig.ShortCutType3 ? "" : "%")}";
            KJQty4_Content = $"{Math.Round(KJQty4, _quickQtyDec)}{(_localConfig.ShortCutType4 ? "" : "%")}";
            KJQty5_Content = $"{Math.Round(KJQty5, _quickQtyDec)}{(_localConfig.ShortCutType5 ? "" : "%")}";
        }

        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            base.OnAllotTypeChanged(isChanged, value);
            DoCalcQty();
        }

        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            base.OnQtyTypeChanged(isChanged, qtytype);

            if (QtyTypeInfo != null)
            {
                if (QtyTypeInfo.Qty_type == (int)QtyType.DivergenceQtyMode ||
                    QtyTypeInfo.Qty_type == (int)QtyType.DivergenceAmountQtyMode)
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

            AccountViewModel.SetCodeInfo(SelectedContractCode == null ? 0 : SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);

            // Flags product-NAV types and the adjusted-asset type on the account view. Both flags
            // are left unchanged when qtytype is null.
            if (qtytype != null)
            {
                AccountViewModel.IsPdNavTypeSelected = qtytype.Qty_type == (int)QtyType.ProductYdNavEstQtyMode || qtytype.Qty_type == (int)QtyType.ProductNavQtyMode;
                AccountViewModel.IsAssetChange = qtytype?.Qty_type == (int)QtyType.ProdAdjustAssetQtyMode;
            }

        }

        public override void VerifyChangeConfig()
        {
            if (QtyTypeInfo == null || QtyTypeInfo.Qty_type != (int)QtyType.ProdAdjustAssetQtyMode)
                return;
            if (AccountViewModel.Accounts == null)
                return;
            Dispatcher.BeginInvoke(new Action(() => ProductAssetChangeDC.Ins.VerifyChangeConfig(AccountViewModel.Accounts.Where(o => o.IsSelect).Select(o => o.PdNo))));
        }

        public void SetAllCheck(bool? isChecked)
        {
            AccountViewModel.SetAllCheck(isChecked);
            DoCalcQty();
            VerifyChangeConfig();
        }
    }
}
