/*
 * Builds multi-account stock commands for accounts of the InComeSwap account type, with an
 * optional algorithm layer (TWAP, VWAP, POV or ICEBERG, a time window, a price type, and a follow
 * ratio or display quantity). Init must run first. It subscribes to aggregator events, derives the
 * default dates, creates AccountViewModel and hooks its events. Most later members use that
 * account view directly. Every recalculation goes through DoCalcQty, which refills the shared
 * _calcParam in GetCalcParam and lets TradeBaseModel allocate quantities, either per account or by
 * a specified sequence. DoOK validates and hands the generated commands to RiskModel.
 * DoExportCommand writes an xlsx summary with one sheet per channel name and can also send the
 * commands directly. UnInit and ForceToSave unhook the events and save the config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin.Core;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.DC;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;

using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GroupTrade;
using WELVAVEX.Client.Contract.Enums;
using WELVAVEX.Client.MessageManager;
using Telerik.Windows.Controls;
using WELVAVEX.Client.SetParamDlg;
using System.IO;
using System.Diagnostics;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.PanKou;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using WELVAVEX.Client.Util;
using Spire.Xls;
using System.Drawing;

namespace TradeBase
{
    public class IncomeSwapCommandInputViewModel : TradeBaseViewModel
    {
        /// <summary>
        /// Config type handed to the base Init as the title configuration; otherwise it has the
        /// same value as _configType.
        /// </summary>
        ConfigType configtypeForTitle = ConfigType.IncomeSwapCommandInputView;
        /// <summary>
        /// Quantity and command engine shared by every calculation path. Init replaces this
        /// instance, and GetCalcParam copies it into _calcParam only while _calcParam.Model is
        /// still null.
        /// </summary>
        TradeBaseModel Model = new TradeBaseModel();
        /// <summary>
        /// Built for the Risk_Command configuration and used only by DoOrder, to confirm commands
        /// before they go out.
        /// </summary>
        RiskModel RiskModel = new RiskModel(ConfigType.Risk_Command);
        #region 属性

        private Visibility _isAPanKou = Visibility.Collapsed;
        /// <summary>
        /// Setting Visible or Collapsed also sets IsNotAPanKou to the opposite value, so the two
        /// bound panels never show together. Any other Visibility value leaves IsNotAPanKou as it
        /// was.
        /// </summary>
        public Visibility IsAPanKou
        {
            get
            {
                return _isAPanKou;
            }
            set
            {
                SetProperty(ref _isAPanKou, value);
                if (value == Visibility.Collapsed)
                {
                    IsNotAPanKou = Visibility.Visible;
                }
                else if (value == Visibility.Visible)
                {
                    IsNotAPanKou = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// No initializer, so this starts at Visibility.Visible, the enum's zero value. That
        /// matches the Collapsed start of _isAPanKou.
        /// </summary>
        private Visibility _isNotAPanKou;
        public Visibility IsNotAPanKou
        {
            get { return _isNotAPanKou; }
            set
            {
                SetProperty(ref _isNotAPanKou, value);
            }
        }
        /// <summary>
        /// Created in Init. ValidateControl, DoOrder, the event handlers and the export all use it
        /// without a null check, so they rely on Init having run.
        /// </summary>
        private MultiAccountViewModel _AccountViewModel;
        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set { SetProperty(ref _AccountViewModel, value); }
        }


        /// <summary>
        /// 指令有效期
        /// </summary>
        private DateTime commandEndDate;
        /// <summary>
        /// Command validity time, copied into _calcParam on each GetCalcParam. In strategy mode
        /// ValidateControl rejects a StartDate or EndDate later than this value.
        /// </summary>
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set { SetProperty(ref commandEndDate, value); }
        }

        private bool _isHighTouch;
        /// <summary>
        /// 是否高触
        /// </summary>
        public bool IsHighTouch
        {
            get { return _isHighTouch; }
            set { SetProperty(ref _isHighTouch, value); }
        }

        private bool _isBeforeOrder;
        /// <summary>
        /// 是否凌晨
        /// </summary>
        public bool IsBeforeOrder
        {
            get { return _isBeforeOrder; }
            set { SetProperty(ref _isBeforeOrder, value); }
        }


        private bool _IsNomal = true;
        /// <summary>
        /// 是否常规
        /// </summary>
        public bool IsNomal
        {
            get { return _IsNomal; }
            set { SetProperty(ref _IsNomal, value); }
        }


        private bool _IsStrategy;
        /// <summary>
        /// 是否算法
        /// </summary>
        public bool IsStrategy
        {
            get { return _IsStrategy; }
            // Switching the algorithm mode also flips IsNomal and recomputes all three dependent
            // visibilities. Example: with POV already true, setting this to true shows the
            // follow-ratio field, and setting it to false hides that field again.
            set
            {
                SetProperty(ref _IsStrategy, value);
                IsNomal = !value;
                IsStrategyVisibility = IsStrategy ? Visibility.Visible : Visibility.Collapsed;
                IsFollowRatioVisibility = IsStrategy && POV ? Visibility.Visible : Visibility.Collapsed;
                IsShowValueVisibility = IsStrategy && ICEBERG ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        private Visibility _IsStrategyVisibility = Visibility.Collapsed;
        /// <summary>
        /// 下单类型视图
        /// </summary>
        public Visibility IsStrategyVisibility
        {
            get { return _IsStrategyVisibility; }
            set
            {
                SetProperty(ref _IsStrategyVisibility, value);
            }
        }

        /// <summary>
        /// DoOrder and DoSend also read this visibility, not the POV flag, to decide whether each
        /// command gets a FollowRatio entry in its remark.
        /// </summary>
        private Visibility _IsFollowRatioVisibility = Visibility.Collapsed;
        public Visibility IsFollowRatioVisibility
        {
            get { return _IsFollowRatioVisibility; }
            set
            {
                SetProperty(ref _IsFollowRatioVisibility, value);
            }
        }

        /// <summary>
        /// GetCommRemarkInfo reads this visibility to decide whether DisplayQty is written, so only
        /// strategy mode with ICEBERG adds it.
        /// </summary>
        private Visibility _IsShowValueVisibility = Visibility.Collapsed;
        public Visibility IsShowValueVisibility
        {
            get { return _IsShowValueVisibility; }
            set
            {
                SetProperty(ref _IsShowValueVisibility, value);
            }
        }

        /// <summary>
        /// Twap算法
        /// </summary>
        private bool _TWAP = true;
        /// <summary>
        /// Defaults to true. Wherever the algorithm name is produced, TWAP wins, then VWAP, then
        /// POV, and ICEBERG is used only when the other three are false. Nothing in this class
        /// clears the other flags when one is set.
        /// </summary>
        public bool TWAP
        {
            get { return _TWAP; }
            set { SetProperty(ref _TWAP, value); }
        }

        /// <summary>
        /// Vwap算法
        /// </summary>
        private bool _VWAP;
        public bool VWAP
        {
            get { return _VWAP; }
            set { SetProperty(ref _VWAP, value); }
        }

        /// <summary>
        /// POV算法
        /// </summary>
        private bool _POV;
        public bool POV
        {
            get { return _POV; }
            // The follow-ratio field needs both strategy mode and POV, so changing either setter
            // re-evaluates the pair.
            set
            {
                SetProperty(ref _POV, value);
                IsFollowRatioVisibility = IsStrategy && POV ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// ICEBERG算法
        /// </summary>
        private bool _ICEBERG;
        public bool ICEBERG
        {
            get { return _ICEBERG; }
            // Same pairing as POV, but for the display-quantity field, which needs strategy mode
            // and ICEBERG.
            set
            {
                SetProperty(ref _ICEBERG, value);
                IsShowValueVisibility = IsStrategy && ICEBERG ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime startDate;

        /// <summary>
        /// Init sets this to the operator's initialization date with the current time of day.
        /// GetCommRemarkInfo writes it shifted back eight hours.
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                SetProperty(ref startDate, value);
            }
        }
        /// <summary>
        /// 结束时间
        /// </summary>

        private DateTime endDate;

        /// <summary>
        /// Init defaults this to 17:00:00 on the operator's initialization date. ValidateControl
        /// requires it not to be before StartDate in strategy mode.
        /// </summary>
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                SetProperty(ref endDate, value);
            }
        }
        /// <summary>
        /// FollowRatio
        /// </summary>
        public double _FollowRatio = 20;
        /// <summary>
        /// Total follow ratio, 20 by default. DoOrder, DoSend and the export split it over the
        /// commands in proportion to quantity. Example: a command of 300 out of 1,000 in total gets
        /// 20 * 300 / 1000 = 6. A tiny share that rounds below 0.01 is raised to 0.01.
        /// </summary>
        public double FollowRatio
        {
            get { return _FollowRatio; }
            set
            {
                SetProperty(ref _FollowRatio, value);
            }
        }
        /// <summary>
        /// 显示量
        /// </summary>
        public int _ShowValue;

        /// <summary>
        /// Display quantity for each command, written as DisplayQty. The export's total rows
        /// multiply it by the number of selected accounts in that direction.
        /// </summary>
        public int ShowValue
        {
            get { return _ShowValue; }
            set
            {
                SetProperty(ref _ShowValue, value);
            }
        }


        private ObservableCollection<OrderQtyTypeInfo> _strategyPriceTypes = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// 算法价格类型
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> StrategyPriceTypes
        {
            get { return _strategyPriceTypes; }
            set
            {
                SetProperty(ref _strategyPriceTypes, value);
            }
        }
        /// <summary>
        /// Its Qty_type is written to the remark as StrategyPriceType, and its Name_type fills the
        /// export's price-type column. When it is null the export prints the market-price label.
        /// </summary>
        private OrderQtyTypeInfo _strategyPriceType;
        /// <summary>
        /// 算法价格类型
        /// </summary>
        public OrderQtyTypeInfo StrategyPriceType
        {
            get { return _strategyPriceType; }
            set
            {
                SetProperty(ref _strategyPriceType, value);
            }
        }


        private String _remarkInfo;
        public String RemarkInfo
        {
            get { return _remarkInfo; }
            set
            {
                // Warns only when the stored value actually changed and is not blank. A remark
                // longer than 50 characters is still kept; only an error message is logged.
                // Example: a 51-character remark is stored and produces the warning.
                if (SetProperty(ref _remarkInfo, value) && (!string.IsNullOrWhiteSpace(value)))
                {
                    // 如果输入的备注长度大于50，则提示
                    if (value.Length > 50)
                    {
                        MessageLogCenter.Instance.AddErrorMessage("备注字段已输入超过50个字符，请注意");
                    }
                }
            }
        }

        private Telerik.Windows.Controls.InputMode timeInputMode;
        /// <summary>
        /// 时间控件显示格式
        /// </summary>
        public Telerik.Windows.Controls.InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set
            {
                SetProperty(ref timeInputMode, value);
            }
        }
        #endregion

        /// <summary>
        /// Client type and config type are set here because the base Init, Subscribe and the config
        /// lookups read them later.
        /// </summary>
        public IncomeSwapCommandInputViewModel()
        {
            _clientType = ClientType.InComeSwapCommand;
            _configType = ConfigType.IncomeSwapCommandInputView;
        }

        /// <summary>
        /// The order of steps matters. Events are subscribed and the grid is stored before the base
        /// Init loads the configuration. AccountViewModel is built after that, because its
        /// parameters read _localConfig and IsSelectBuy. Its events are hooked only after Model has
        /// been replaced.
        /// </summary>
        public void Init(RadGridView gridview)
        {
            Subscribe();
            SetGridName("IncomeSwapCommandInputView");
            gridView = gridview;

            // InitDate is read as eight digits: the year in the first four, the month in the next
            // two, the day in the last two. Any shorter value makes Substring throw.
            var d = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            var time = DateTime.Now;
            StartDate = new DateTime(int.Parse(d.Substring(0, 4)), int.Parse(d.Substring(4, 2)), int.Parse(d.Substring(6, 2)), time.Hour, time.Minute, time.Second);
            EndDate = new DateTime(int.Parse(d.Substring(0, 4)), int.Parse(d.Substring(4, 2)), int.Parse(d.Substring(6, 2)), 17, 0, 0);
            // 指令有效期默认为结束时间+1day
            CommandEndDate = new DateTime(int.Parse(d.Substring(0, 4)), int.Parse(d.Substring(4, 2)), int.Parse(d.Substring(6, 2)), 17, 0, 0).AddDays(1);

            Init(_configType, false, true, configtypeForTitle);

            // Restricts the account view to the InComeSwap account type and the IncomeSwap group
            // type. It also turns on capital, exchange-group, position and product subscriptions,
            // and falls back to an empty default group name when no local config exists.
            AccountViewModel = new MultiAccountViewModel(new AccountViewParam()
            {
                Config = _localConfig,
                ClientType = _clientType,
                Direction = IsSelectBuy ? (int)DirectionEnum.BUY : (int)DirectionEnum.SELL,
                AccountTypeList = new List<int>() { (int)AccountType.InComeSwap },
                AccountGroupTypeList = new List<int>() { (int)AccountGroupType.IncomeSwap },
                GridName = GridName,
                GridView = gridView,
                SubCapital = true,
                SubExchGroup = true,
                SubPosi = true,
                SubPd = true,
                IsCommand = true,
                DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : ""
            });


            PriceMode = true;
            // Reads AccountGroupInfo right after construction, so the account view must have
            // chosen a group here or this line throws.
            GroupID = AccountViewModel.AccountGroupInfo.GroupID;
            InitPriceType();
            InitStrategyPriceType();

            Model = new TradeBaseModel();
            // These five handlers are removed again in both UnInit and ForceToSave. Adding a
            // handler here means adding its removal in both places.
            AccountViewModel.OnAccountGroupsInfoChanged += OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged += OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged += OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged += OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged += OnPosiOrCapitalChanged;

            AccountViewModel.SetGridName(GridName, gridview);

            SetDefaultDir(_localConfig.Dir);

            // PriceMode was forced to true above; here it is replaced by the stored price_model
            // setting before the price types are initialized again.
            PriceModeChange();
            InitPriceType();

        }
        /// <summary>
        /// Adds the limit-price entry and then the market-price entry, and selects the first, so a
        /// new screen starts with limit price.
        /// </summary>
        private void InitStrategyPriceType()
        {
            StrategyPriceTypes.Add(new OrderQtyTypeInfo("限价", (int)OrderPriceType.LimitPrice));
            StrategyPriceTypes.Add(new OrderQtyTypeInfo("市价", (int)OrderPriceType.MarketPrice));
            StrategyPriceType = StrategyPriceTypes.FirstOrDefault();
        }
        /// <summary>
        /// Handlers must be the same method groups that UnSubscribe removes, or the aggregator
        /// keeps calling this view model after it closes.
        /// </summary>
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

        /// <summary>
        /// 价格模式变化
        /// </summary>
        public void PriceModeChange()
        {
            // Reads price_model, true when unset. When PriceMode is false, GetPriceByGearSelected
            // derives the price from the quote gear and the float ratio.
            PriceMode = ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true);
        }

        /// <summary>
        /// Adds the specified-sequence allocation only for the listed volume, amount,
        /// net-asset-value and bond quantity types. DoCalcQty routes to DoCalcQtyInSqr only when
        /// that allocation is selected, so other quantity types never reach it.
        /// </summary>
        protected override List<OrderQtyTypeInfo> AccountsInitAllotTypes()
        {
            List<OrderQtyTypeInfo> types;
            types = base.AccountsInitAllotTypes();

            if (QtyTypeInfo != null)
            {
                switch (QtyTypeInfo.Qty_type)
                {
                    case (int)OrderQtyType.Volume:
                    case (int)OrderQtyType.Amount:
                    case (int)OrderQtyType.ProductNetAssetValuePercent:
                    case (int)OrderQtyType.ProductNetAssetValueAmount:
                    case (int)OrderQtyType.ConvertibleBondAmount:
                    case (int)OrderQtyType.Bond_PriceAmount:
                    case (int)OrderQtyType.Bond_ConvertAmount:
                        types.Add(new OrderQtyTypeInfo("指定顺序", (int)AccountAabContractAllotMethod.BySqr));
                        break;
                }
            }
            return types;
        }

        /// <summary>
        /// The account view receives the new code number first, or 0 when the code is null,
        /// together with the current quantity type. QtyTypeInfo must therefore be set before a code
        /// change.
        /// </summary>
        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            if (isChanged)
            {
                AccountViewModel.SetCodeInfo(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);
            }
            base.OnStockCodeChanged(isChanged, code);

            if (code != null)
            {
                // Exchange numbers 1, 2 and 6 show the panel bound to IsAPanKou. Any other
                // exchange, or no code at all, collapses it, which through the IsAPanKou setter
                // shows the alternate panel.
                if (code.ExchangeNo == 1 || code.ExchangeNo == 2 || code.ExchangeNo == 6)
                {
                    IsAPanKou = System.Windows.Visibility.Visible;
                }
                else
                {
                    IsAPanKou = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {
                IsAPanKou = System.Windows.Visibility.Collapsed;
            }

        }
        protected override void OnDirChanged(int dir)
        {
            base.OnDirChanged(dir);
            // Guarded because AccountViewModel stays null until Init builds it.
            if (AccountViewModel != null)
            {
                AccountViewModel.Dir = dir;
            }
        }

        public override void OnPriceTypeChanged(bool isChanged, OrderPriceTypeInfo value)
        {
            base.OnPriceTypeChanged(isChanged, value);
            // The price type can change what price mode applies, so the stored setting is read
            // again after the base handling.
            PriceModeChange();
        }


        /// <summary>
        /// 接收行情
        /// </summary>
        /// <param name="marketData"></param>
        /// <param name="AutoPrice">自动设置价格</param>
        public override void OnReceivedQuotation(WELVAVEX.Client.DataCenter.StockRealTime marketData, String StockCode, int ExchangeNo, bool AutoPrice)
        {
            bool needcalc = false;
            // Taken before the base call, so the quote that arrives while LastPrice is still 0
            // triggers one full DoCalcQty. Later quotes only refresh price, strike quantity and
            // last prices.
            if (_calcParam.LastPrice == 0)
            {
                needcalc = true;
            }

            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
            if (marketData != null)
            {
                if (_calcParam != null)
                {
                    _calcParam.RealTimeData = marketData;
                }
                // Price is recomputed from the selected gear on every quote. It changes only when
                // PriceMode is false; otherwise the current Price is returned.
                Price = GetPriceByGearSelected();
                AccountViewModel.SetStrikeQty(marketData.Volumes);
                foreach (AccountItem item in AccountViewModel.Accounts)
                {
                    item.StockPositionInfo.SetLastPrice(marketData.LastPrice);
                }
                if (needcalc)
                {
                    DoCalcQty();
                }
            }
        }
        /// <summary>
        /// Refills the shared _calcParam that every calculation reads: command flags, price step
        /// and decimals, selected accounts, validity, executor, group name and copy info. It ends
        /// with the aggregate totals. Callers must run it before any TradeBaseModel call so the
        /// model sees the current screen state.
        /// </summary>
        public override void GetCalcParam()
        {
            base.GetCalcParam();

            _calcParam.ClientType = ClientType.InComeSwapCommand;
            if (_calcParam.Model == null)
            {
                _calcParam.Model = Model;
            }
            if (_calcParam.LocalConfig == null)
            {
                _calcParam.LocalConfig = _localConfig;
            }
            _calcParam.RemarkInfo = RemarkInfo;

            _calcParam.IsCommand = true;
            _calcParam.IsHK = false;
            _calcParam.NeedPrice = NeedPrice();
            _calcParam.SmallChange = PriceStepValue;
            _calcParam.NumberDecimalDigits = PriceDecimal;

            // When no account view exists this becomes an empty list; otherwise it holds only the
            // ticked accounts. It is never null, so the check below always passes.
            var selected_acCounts = this.AccountViewModel == null ? new List<AccountItem>() : AccountViewModel.Accounts.Where(p => p.IsSelect);
            if (selected_acCounts != null)
            {
                GetAccountCalcParam(selected_acCounts.ToList());
            }

            // The min-amount warning is cleared on both objects here. DoCalcQty copies it back
            // from _calcParam after the allocation, so only a warning raised by the current
            // calculation is shown.
            if (this.AccountViewModel != null)
            {
                AccountViewModel.MaxUseMinAmtVisible = Visibility.Collapsed;
                AccountViewModel.MaxUseMinAmtClashStr = "";
            }
            _calcParam.MaxUseMinAmtClashStr = "";
            _calcParam.MaxUseMinAmtVisible = Visibility.Collapsed;
            _calcParam.MaxUseMinAmtWarn = _localConfig.MaxUseMinAmtWarn;

            // Fixed operation-way code sent with every command built from this screen.
            _calcParam.CommandOperWay = "89";

            _calcParam.CommandEndDate = CommandEndDate;

            // The executor is always the logged-in operator, found by operator number.
            _calcParam.Command_executor = new OperatorInfoModel() { OperatorNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no };

            if (this.AccountViewModel != null)
            {
                // The group name is only copied when a group is selected; otherwise _calcParam
                // keeps whatever name it held before.
                if (this.AccountViewModel.AccountGroupInfo != null)
                    _calcParam.AccountGroupName = this.AccountViewModel.AccountGroupInfo.AccountGroupName;
                // GetAccoConcatInfo leaves the copy info empty while no account group is selected.
                _calcParam.AccoConcatInfo = GetAccoConcatInfo();
            }

            GetAggregateData();
        }

        /// <summary>
        /// 获取账户聚合数据信息
        /// </summary>
        public void GetAggregateData()
        {
            // Fills the totals in _calcParam from the account view and derives TotalAvailableQty
            // rounded down to whole lots. minUnit is 100 when no code is selected or the code
            // reports 0. Returns early without an account view, leaving the totals unchanged.
            if (_calcParam == null)
                _calcParam = new CalcParam();
            if (this.AccountViewModel == null)
                return;

            int minUnit = SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit;
            minUnit = (minUnit == 0 ? 100 : minUnit);

            _calcParam.TotalAccountCount = AccountViewModel.GetTotalAccountCount();
            _calcParam.TotalWeightRatio = AccountViewModel.TotalWeightRatio;
            _calcParam.TotalNAV = AccountViewModel.TotalNAV;
            _calcParam.TotalProductNAV = AccountViewModel.TotalProductNAV;
            _calcParam.TotalAvailableAmt = AvailableAmtTotal = AccountViewModel.TotalAvailableAmt;
            _calcParam.TotalBeginPosiQty = AccountViewModel.TotalBeginPosiQty;
            _calcParam.TotalPosiQty = AccountViewModel.TotalPosiQty;
            _calcParam.TotalBeginAmt = AccountViewModel.TotalBeginAmt;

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
                        // Example: 50,000 available at price 12 gives 4,166.67. The cast to long
                        // makes that 4,166, and integer division then multiplication by 100 give
                        // 4,100. A Price of 0 or below yields 0 instead.
                        _calcParam.TotalAvailableQty = (long)(AccountViewModel.TotalAvailableAmt / _calcParam.Price) / minUnit * minUnit;
                    }
                }
                else
                {
                    if (RealTimeData != null)
                        _calcParam.TotalAvailableQty = RealTimeData.UpperLimitPrice > 0 ? (long)(_calcParam.TotalAvailableAmt / RealTimeData.UpperLimitPrice) / minUnit * minUnit : 0;
                }
            }
            else if (IsSelectSell)
            {
                // For a sell, the available quantity is the account view's sellable total. When no
                // direction flag is set, TotalAvailableQty is left as it was.
                _calcParam.TotalAvailableQty = AccountViewModel.TotalAvailableSellQty;
            }

        }

        /// <summary>
        /// Copies the figure into the bound property, so it must run after GetCalcParam has
        /// refreshed _calcParam.
        /// </summary>
        private void UpdateTotalAvailable()
        {
            AvailableQtyTotal = _calcParam.TotalAvailableQty;
        }

        /// <summary>
        /// Opens the parameter dialog. Only an OK result reloads the config, rebuilds targets,
        /// price mode and shortcut buttons, publishes OnParamChangedEventArgs for this client type
        /// and recalculates. Cancel leaves everything as it was.
        /// </summary>
        public override void DoSetParam()
        {
            IncomeSwapCommandParamDlgViewModel dlgViewModel = new IncomeSwapCommandParamDlgViewModel();

            bool? dlgResult = ShowDialog<IncomeSwapCommandParamDlgView>(dlgViewModel);

            if ((dlgResult == true))
            {
                LoadConfig(_configType);
                TargetTypeInit();
                PriceModeChange();

                EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs() { ClientType = _clientType });

                ShortCutKeyInit();
                ChangeKJQ();
                DoCalcQty();
            }
        }

        /// <summary>
        /// Returns true when the order must not go ahead, which is how DoOK reads it. A missing
        /// group or account list blocks silently. The time-window alerts are queued on the
        /// dispatcher and appear after this method has returned.
        /// </summary>
        public override bool ValidateControl()
        {
            if (AccountViewModel.AccountGroupInfo == null)
                return true;
            if (AccountViewModel.Accounts == null)
                return true;

            if (base.ValidateControl())
            {
                return true;
            }

            // Only strategy mode checks times. Example: start 09:30, end 14:00 and validity the
            // next day at 17:00 pass. An end earlier than the start is rejected first, then any
            // start or end later than the validity.
            if (IsStrategy && StartDate > EndDate)
            {
                Dispatcher.BeginInvoke(new Action(() => { Alert("结束时间必须大于开始时间！"); }), "ValidateControl");
                return true;
            }

            if (IsStrategy)
            {
                if (StartDate > CommandEndDate)
                {
                    Dispatcher.BeginInvoke(new Action(() => { Alert("有效时间必须大于开始时间！"); }), "ValidateControl");
                    return true;
                }
                if (EndDate > CommandEndDate)
                {
                    Dispatcher.BeginInvoke(new Action(() => { Alert("有效时间必须大于结束时间！"); }), "ValidateControl");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only a change to the specified-sequence account setting triggers a recalculation; every
        /// other setting change is ignored here.
        /// </summary>
        private void OnAccountSetChanged(SysParamAccountSetArg e)
        {
            if (e.OrderType == "账户分配-指定顺序")
            {
                DoCalcQty();//在指定顺序计算算法下需立马重新计算分配结果
            }
        }

        /// <summary>
        /// Recalculation is skipped while any of the three suppress flags is set. The work runs on
        /// the plugin's work dispatcher with IsBusy true, and DoOK refuses to order until it
        /// clears. Inside, checkboxes are reset and _calcParam is rebuilt before allocation;
        /// totals, view quantities, derived parameters and grid aggregates follow.
        /// </summary>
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

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, (Action)(() =>
            {

                IsBusy = true;

                if (this.AccountViewModel == null || this.AccountViewModel.Accounts == null)
                {
                    IsBusy = false;
                    return;
                }

                this.AccountViewModel.ReSetAllCheckBox();
                GetCalcParam();
                UpdateTotalAvailable();

                // The sequence method is chosen by the allocation type stored in _calcParam. Every
                // other allocation computes each account independently.
                if (_calcParam.AllotTypeInfo != null && _calcParam.AllotTypeInfo.Qty_type == (int)AccountAabContractAllotMethod.BySqr)
                {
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

                double sumQty = AccountViewModel.SumOrderQty();

                if (_localConfig.RemainAutoDel)
                {
                    // With RemainAutoDel on, CalcEnable receives the summed quantity and the
                    // ticked accounts. When it reports true, the sum is taken again so the view
                    // reflects any change it made.
                    if (Model.CalcEnable(sumQty,
                        AccountViewModel.Accounts.Where(p => p.IsSelect), _calcParam))
                    {
                        AccountViewModel.SumOrderQty();
                    }
                }

                AccountViewModel.SetViewQty();
                Model.MultiTradeCalculateParam(AccountViewModel.Accounts, _calcParam);

                WELVAVEX.ClientPlugin.ViewModelBase.UpdateAggregates(gridView, PluginID, AccountViewModel);

                IsBusy = false;
            }));
        }

        /// <summary>
        /// 按指定顺序计算账户订单数量
        /// </summary>
        private void DoCalcQtyInSqr()
        {
            if (_calcParam == null)
                return;
            if (this.AccountViewModel == null)
                return;

            try
            {
                string[] tiplist = _calcParam.SetSqrAccountsInfo(AccountViewModel.Accounts, this.Dir);

                if (tiplist != null && tiplist.Length > 0)
                {
                    this.AccountViewModel.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageLogCenter.Instance.AddErrorMessage(string.Join(",", tiplist) + "账户未完成分配顺序,请分配后再进行操作");
                    }), "DoCalcQtyInSqr");
                }

                if (this.AccountViewModel.Accounts == null || this.AccountViewModel.Accounts.Count <= 0)
                    return;

                foreach (var item in this.AccountViewModel.Accounts)
                {
                    item.CalcOrderQty = 0;
                    item.CalcRemarkInfo = string.Empty;
                    // A target-ratio direction is stored as BUY on each account; buy and sell pass
                    // through unchanged.
                    item.Direction = _calcParam.Dir == (int)Direction.TARGET ? (int)Direction.BUY : _calcParam.Dir;
                    item.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    item.OtherExchQty = 0;
                    
                    item.m_IsNeedChangeQtyParameter = false;
                    item.QtyParameter = 0;
                    item.m_IsNeedChangeQtyParameter = true;
                    item.OrderPrice = _calcParam.Price;
                    double originamt = _calcParam.Price;
                    // For a command with no price, each account gets a reference price from the
                    // last price and its own no-limit ratio. Example: last price 10.00, ratio 0.02
                    // gives 10.20 for a buy, 9.80 for a sell, and 10.00 for a target. With an
                    // upper limit of 10.10, the buy price becomes 10.10.
                    if (_calcParam.IsCommand && _calcParam.Price <= 0)
                    {
                        originamt = (_calcParam.Dir == (int)Direction.TARGET)
                        ? _calcParam.LastPrice
                        : (_calcParam.Dir == (int)Direction.BUY
                            ? (1 + item.CommNoLimitPriceRatio) * _calcParam.LastPrice
                            : (1 - item.CommNoLimitPriceRatio) * _calcParam.LastPrice);

                        // 按限价下单
                        //商品，商品期货，外汇，期转现委托价格设为市价
                        if (_calcParam.Stockcode == null || _calcParam.Stockcode.StockType < 21 || _calcParam.Stockcode.StockType > 49 || _calcParam.Stockcode.StockType == 27)
                        {
                            if (_calcParam.Dir == (int)Direction.BUY && _calcParam.RealTimeData != null && _calcParam.RealTimeData.UpperLimitPrice != 0)
                            {
                                originamt = Math.Min(originamt, _calcParam.RealTimeData.UpperLimitPrice);
                            }
                            else if (_calcParam.Dir == (int)Direction.SELL && _calcParam.RealTimeData != null && _calcParam.RealTimeData.LowerLimitPrice != 0)
                            {
                                originamt = Math.Max(originamt, _calcParam.RealTimeData.LowerLimitPrice);
                            }
                        }
                    }

                    item.CommActualLimitPrice = originamt;
                    item.AllAMT = _calcParam.AllAMT;

                    item.OrderAmt = 0;
                    item.OtherExchOrderAmt = 0;
                    item.ExchangeNo = _calcParam.Stockcode == null ? (int)ExchangeEnum.SSE : _calcParam.Stockcode.ExchangeNo;
                    item.OrderOtyMinUnit = _calcParam.MinUnit;
                    item.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    item.CalcRemarkInfo = "";
                    // Selected accounts start with a zero-quantity remark naming product and
                    // exchange group. Unselected ones keep an empty remark.
                    if (item.IsSelect)
                    {
                        item.CalcRemarkInfo = item.ProductName + "-" + item.ExchGroupName + "计算订单数量为0";
                    }
                }


                // SqrAcco is filled by SetSqrAccountsInfo above. An empty map means no account is
                // computed, so all quantities stay at the zero set in the reset loop.
                if (_calcParam.SqrAcco != null && _calcParam.SqrAcco.Count > 0)
                {
                    foreach (var sqracco in _calcParam.SqrAcco)
                    {
                        var sqr_accounts = sqracco.Value;
                        if (sqr_accounts == null || sqr_accounts.Count() == 0)
                        {
                            continue;
                        }

                        foreach (var set_acco in sqr_accounts)
                        {
                            // The others are all group members except the one with the same asset
                            // account and exchange group. Example: computing C in a group A (buy
                            // 300), B (buy 200), C gives sumQty 500. The sign comes from the first
                            // other account alone, so a sell there makes it -500.
                            var other_acos = sqr_accounts.Where(p => p.AssetAccoNo != set_acco.AssetAccoNo
                                || p.ExchGroupNo != set_acco.ExchGroupNo);

                            long? sumQty = 0;
                            if (other_acos != null && other_acos.Count() > 0)
                            {
                                int dir = other_acos.FirstOrDefault().dir == (int)DirectionEnum.BUY ? 1 : -1;
                                sumQty = other_acos.Sum(o => o.CalcOrderQty) * dir;
                            }

                            // Accounts are processed in the group's order, so later accounts see
                            // any quantities already set on earlier ones in the same group.
                            Model.TradeCalculateQty(set_acco, _calcParam, sumQty.Value, sqr_accounts);

                        }
                    }
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Ordering is refused while a calculation is running. The order button is disabled for the
        /// whole attempt and enabled again on both the rejected and the completed path.
        /// </summary>
        public override void DoOK()
        {
            if (IsBusy)
            {
                Alert("数据正在计算中，请稍后下单！");
                return;
            }

            IsOrderEnable = false;

            // 检查账户组中是否有账户未完成分配顺序  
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
        /// Commands are generated from every account with a new aggregate-command batch number and
        /// a remark marked NeedSend 1. FollowRatio shares are appended when the POV field is
        /// visible. The list goes to RiskModel for confirmation rather than being sent here.
        /// </summary>
        public override void DoOrder()
        {
            base.DoOrder();
            //需要下单的账户原始指令
            List<StockCommandInfoRsp> needCommand = new List<StockCommandInfoRsp>();
            long uiRepeatOverNum = 0; //重复数量
            int SplitOrderType = 0; //拆单类型

            string commremark = GetCommRemarkInfo();
            List<StockCommandInfoRsp> orgCommand = Model.GenerationMutilCommand(ref uiRepeatOverNum, ref SplitOrderType, CommomDC.Ins.GetBizBatchNo(BizNoType.AggregateStockCommand), AccountViewModel.Accounts.ToList(), _calcParam, _configType, commremark);

            var sumQty = orgCommand.Sum(o => o.Command_qty);

            foreach (var command in orgCommand)
            {
                if (IsFollowRatioVisibility == System.Windows.Visibility.Visible)
                {
                    // Example: FollowRatio 20 with commands of 600 and 400 gives 12 and 8. A
                    // command of 1 out of 100,000 would round to 0 and is raised to 0.01.
                    double v = Math.Round(FollowRatio * command.Command_qty / sumQty, 2);
                    if (v < 0.01)
                        v = 0.01;
                    command.Comm_Remark_Info += "FollowRatio;" + v + "^";
                }
                needCommand.Add(command);
            }

            RiskModel.CommandrConfirm(needCommand, this.AccountViewModel.Accounts, _calcParam, uiRepeatOverNum, FromRisk, _configType);
            DoAfterOrder();
        }
        /// <summary>
        /// Builds the copy payload from group ID, direction name, quantity type, volume, allocation
        /// type and price, but only when enable_command_copy is on (true when unset) and a group is
        /// selected. Otherwise it returns an empty string. QtyTypeInfo and AllotTypeInfo must be
        /// set when a group exists.
        /// </summary>
        public string GetAccoConcatInfo()
        {
            string strAccoConcatInfo = "";
            bool iscopy = ConfigCenter.Instance.GetConfigBool(_configType, "enable_command_copy", true);
            if (iscopy && this.AccountViewModel.AccountGroupInfo != null)
            {
                strAccoConcatInfo = JSONHelper.CommandParamToJSONStringForCopyCommInfo(
                        this.AccountViewModel.AccountGroupInfo.GroupID.ToString(), _calcParam.DirName,
                        this.QtyTypeInfo.Name_type, (double)this.Volume, this.AllotTypeInfo.Name_type, (double)this.Price);
            }

            return strAccoConcatInfo;
        }
        /// <summary>
        /// 显示下单页面备注框输入内容
        /// </summary>
        /// <returns></returns>
        private string GetCommRemarkInfo(int needSend = 1)
        {
            string format = "{0};{1}^";

            string CommRemarkInfo = "";
            // 使用StringBuilder 拼接字符串备注
            StringBuilder commentSbuilder = new StringBuilder();

            commentSbuilder.AppendFormat(format, "NeedSend", needSend);

            // 高触			                            
            commentSbuilder.AppendFormat(format, "IsHighTouch", IsHighTouch);

            // 凌晨			                            
            commentSbuilder.AppendFormat(format, "IsBeforeOrder", IsBeforeOrder);

            // 算法			                            
            commentSbuilder.AppendFormat(format, "IsStrategy", IsStrategy);

            if (IsStrategy == false) return commentSbuilder.ToString();
            commentSbuilder.AppendFormat(format, "StrategyType", TWAP ? "TWAP" : VWAP ? "VWAP" : POV ? "POV" : "ICEBERG");

            string str;
            // Example: a 09:30:00 start is written as 01:30:00 of the same day, in the form
            // yyyyMMdd-HH:mm:ss with escaped separators.
            str = StartDate.AddHours(-8).ToString("yyyyMMdd\\-HH\\:mm\\:ss");
            commentSbuilder.AppendFormat(format, "StartTime", str);

            str = EndDate.AddHours(-8).ToString("yyyyMMdd\\-HH\\:mm\\:ss");
            commentSbuilder.AppendFormat(format, "EndTime", str);

            if (StrategyPriceType != null) commentSbuilder.AppendFormat(format, "StrategyPriceType", StrategyPriceType.Qty_type);

            if (IsShowValueVisibility == System.Windows.Visibility.Visible) commentSbuilder.AppendFormat(format, "DisplayQty", ShowValue);

            CommRemarkInfo = commentSbuilder.ToString();
            return CommRemarkInfo;
        }
        /// <summary>
        /// Applies a copied aggregate command: code, direction, price, group, quantity type,
        /// account selection, volume and allocation. Other menus are ignored. Each property set
        /// would normally trigger its own recalculation, so one recalculation runs at the end.
        /// </summary>
        private void DookByCopySumComm(CopyStockSumCommToDoOrderArgs args)
        {
            // Recalculation is held off while the copied fields are applied one by one. It is
            // released just before the single DoCalcQty at the end, and on every other exit.
            _copyNotCalc = true;

            try
            {
            if (args.MenuNo == (int)MenuNo.Aggregatecommand)
            {
                SelectedContractCode = CodeDC.Ins.FastFindFirst(args.StockCodeNo).CodeInfo;
                switch (args.CommDir)
                {
                    case (int)DirectionEnum.BUY:
                        IsSelectSell = IsAimRatio = false;
                        IsSelectBuy = true;
                        break;
                    case (int)DirectionEnum.SELL:
                        IsSelectBuy = IsAimRatio = false;
                        IsSelectSell = true;
                        break;
                    case (int)DirectionEnum.TARGET:
                        IsSelectSell = IsSelectBuy = false;
                        IsAimRatio = true;
                        break;
                    // An unknown direction code is treated like a target-ratio command.
                    default:
                        IsSelectSell = IsSelectBuy = false;
                        IsAimRatio = true;
                        break;
                }

                Price = args.LimitPrice;

                // Looks the group up among the loaded groups by ID; when none matches, null is
                // assigned.
                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);

                QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);

                //设置选中
                IList<CommandData> comd = CommandDC.Secu.FindAll(p => p.BatchNo == args.CommBatchNo);// 找到该批指令下所有账户指令
                // An account is ticked when any command in the batch matches its product, exchange
                // group and asset account; otherwise it is unticked. If the batch has no commands
                // at all, the inner loop never runs and every account keeps its previous
                // selection.
                foreach (var acco in AccountViewModel.Accounts)
                {
                    foreach (CommandData model in comd)
                    {
                        //根据（产品，交易组，资产账户）进行查找指令判断该账户有没有发送过指令
                        if (model.ProductNo == acco.AccountInfo.ProductNo && model.ExchGroupNo == acco.AccountInfo.ExchGroupNo &&
                            model.AssetAccoNo == acco.AccountInfo.AssetAccoNo)
                        {
                            acco.IsSelect = true;
                            break;
                        }
                        else
                        {
                            acco.IsSelect = false;
                        }
                    }
                }
                Volume = args.Voluem;
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);
                _copyNotCalc = false;

                DoCalcQty();
            }
            }
            finally
            {
                _copyNotCalc = false;
            }
        }
        /// <summary>
        /// 账户组信息变化
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="accountGroup"></param>
        private void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            GroupID = accountGroup.GroupID;

            var allocType = AllotTypeInfo.Qty_type;
            AllotTypeInfosInit();
            SetAllotType(allocType);
            DoCalcQty();
        }

        /// <summary>
        /// A manual quantity edit on one account refreshes _calcParam and recomputes only that
        /// account's derived parameters. The other accounts are not reallocated.
        /// </summary>
        private void OnAccountOrderQtyChanged(AccountItem account, long qty)
        {
            GetCalcParam();
            Model.TradeCalculateParam(account, _calcParam);
        }

        /// <summary>
        /// A parameter edit on one account turns the parameter back into a quantity for that
        /// account alone and refreshes its displayed quantity.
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
        }

        /// <summary>
        /// Position or capital updates refresh only the totals and available quantity; account
        /// quantities are not recalculated.
        /// </summary>
        private void OnPosiOrCapitalChanged()
        {
            GetCalcParam();
            UpdateTotalAvailable();
        }

        /// <summary>
        /// Handles a double-clicked position for this client type when a group is selected. It may
        /// switch to sell-all with volume 100, selects the clicked code, and ticks exactly the
        /// accounts that hold that code.
        /// </summary>
        private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            if (args == null || args.ClientType != _clientType)
            {
                return;
            }

            if (this.AccountViewModel.AccountGroupInfo == null)
            {
                return;
            }
            //如果点击的子账户Grid中的持仓信息,那么 就去掉合计账户Grid 中选中账户
            if (args.IsCheckByCode)
            {
                // _notCalc blocks DoCalcQty while direction, quantity type and volume are changed
                // one by one. Locked direction or quantity type leaves all three as they are.
                _notCalc = true;
                if (!IsLockDir && !IsLockQtyType)
                {
                    IsSelectSell = true;
                    QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == (int)OrderQtyType.StockSellAll);
                    Volume = 100;
                }
                _notCalc = false;
            }

            var code = CodeDC.Ins.FastFindFirst(args.StockCodeNo);
            if (code != null)
            {
                SelectedContractCode = code.CodeInfo;
            }

            //根据证券代码选中相关的账户,其他的账户设为不选中
            if (SelectedContractCode != null)
            {
                foreach (AccountItem item in this.AccountViewModel.Accounts)
                {
                    // Combination positions match on asset account, exchange group, code, product
                    // and the selected combination code. Plain positions additionally require the
                    // trade investment type.
                    if (args.IsCombo)
                    {
                        //组合中查找
                        CombPosiData combPosi = PosiDC.Ins.CombPosi.AllData().FirstOrDefault(p =>
                            p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo &&
                            p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo &&
                            p.codeNo == SelectedContractCode.CodeNo &&
                            p.Account.Product.No == item.AccountInfo.ProductNo &&
                            p.CombCode == SelectComboInfo.ComboCode);

                        if (combPosi != null)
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
                        //个股持仓查找
                        StockPosiData posi = PosiDC.Ins.StockPosi.AllData().FirstOrDefault(p =>
                            p.Account != null &&
                            p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo &&
                            p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo &&
                            p.codeNo == SelectedContractCode.CodeNo &&
                            p.Account.Product.No == item.AccountInfo.ProductNo &&
                            p.InvestType == InvestType.Trade);

                        if (posi != null)
                        {
                            item.SetIsSelect(true);
                        }
                        else
                        {
                            item.SetIsSelect(false);
                        }
                    }
                }

                // With the direction unlocked, an existing sell recalculates at once. Otherwise
                // only the switch to sell happens here.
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
            if (args == null || args.ClientType != _clientType || AccountViewModel == null)
            {
                return;
            }

            AccountViewModel.HoldLinkDisplay();
        }

        /// <summary>
        /// Only when a quote and a code exist, PriceMode is off and a price type is chosen. The
        /// gear price, falling back to the last price when 0 or below, is moved by the float ratio
        /// in percent: up for a buy, down for sell or target. Example: 10.00 with ratio 1 gives
        /// 10.10 or 9.90 before rounding to the code's decimals.
        /// </summary>
        protected override double GetPriceByGearSelected()
        {
            if (RealTimeData != null
                && SelectedContractCode != null
                && !PriceMode
                && PriceType != null)
            {
                double floatRatio = FloatRatio == null ? 0 : (double)FloatRatio;
                //浮动比率

                double limitPrice = RealTimeData.GetPrice(false, true, PriceType.ParamTag, PriceType.ParamTag);
                //限价

                foreach (AccountItem item in AccountViewModel.Accounts)
                {
                    item.StockPositionInfo.SetLastPrice(RealTimeData.LastPrice);
                }

                if (limitPrice <= 0)
                {
                    limitPrice = RealTimeData.LastPrice;
                }

                var price = limitPrice * (1 + ((IsSelectBuy ? 1 : -1) * floatRatio / 100));
                Price = SetPriceDecimal(SelectedContractCode, price);
            }
            return (double)Price;
        }

        /// <summary>
        /// Runs on stop-work. It shuts down the account view, saves both configs and unhooks the
        /// account-view events. Unlike UnInit, it leaves the aggregator subscriptions and the
        /// stored input price type as they are.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            AccountViewModel.UnInit();
            SaveViewConfig(_viewConfigType);
            SaveConfig(_configType);
            AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged -= OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged -= OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged -= OnPosiOrCapitalChanged;
            
        }

        /// <summary>
        /// Unsubscribes first, then stores the current price type tag in _localConfig before
        /// saving, so the saved config carries it.
        /// </summary>
        public override void UnInit()
        {
            UnSubscribe();
            AccountViewModel.UnInit();
            _localConfig.InputPriceType = PriceType.ParamTag;
            SaveViewConfig(_viewConfigType);
            SaveConfig(_configType);
            AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged -= OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged -= OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged -= OnPosiOrCapitalChanged;
            

        }

        /// <summary>
        /// With per-direction shortcuts on, buy reads shortcut values 1 to 5, sell 6 to 10 and
        /// target 11 to 15. Otherwise all directions read 1 to 5. The labels add a percent sign
        /// when the matching ShortCutType is false. Example: value 5 with 0 decimals and type false
        /// shows 5%.
        /// </summary>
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

            // Every shortcut selection is cleared whenever the values are reloaded.
            IsSelectKJQ4 = IsSelectKJQ5 = IsSelectKJQ3 = IsSelectKJQ2 = IsSelectKJQ1 = false;
            KJQty1_Content = Math.Round(KJQty1, _quickQtyDec) + (_localConfig.ShortCutType1 ? "" : "%");
            KJQty2_Content = Math.Round(KJQty2, _quickQtyDec) + (_localConfig.ShortCutType2 ? "" : "%");
            KJQty3_Content = Math.Round(KJQty3, _quickQtyDec) + (_localConfig.ShortCutType3 ? "" : "%");
            KJQty4_Content = Math.Round(KJQty4, _quickQtyDec) + (_localConfig.ShortCutType4 ? "" : "%");
            KJQty5_Content = Math.Round(KJQty5, _quickQtyDec) + (_localConfig.ShortCutType5 ? "" : "%");
        }

        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            base.OnAllotTypeChanged(isChanged, value);

            // Any allocation type change recalculates, which is also how switching to or from the
            // specified sequence takes effect.
            DoCalcQty();
        }

        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            base.OnQtyTypeChanged(isChanged, qtytype);
            // QtyTypeInfo is read after the base handling, so it must be non-null when this runs.
            AccountViewModel.SetCodeInfo(SelectedContractCode == null ? 0 : SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);
            if (qtytype != null)
            {
                // The product-NAV display is on only for the two product net-asset-value quantity
                // types. A null quantity type leaves the flag unchanged.
                AccountViewModel.IsPdNavTypeSelected = qtytype.Qty_type == (int)OrderQtyType.ProductNetAssetValuePercent
                    || qtytype.Qty_type == (int)OrderQtyType.ProductNetAssetValueAmount;
            }
        }
        /// <summary>
        /// Ticks or unticks all accounts and then recalculates once for the new selection.
        /// </summary>
        public void SetAllCheck(bool? isChecked)
        {
            AccountViewModel.SetAllCheck(isChecked);
            DoCalcQty();
        }
        #region 导出Excel

        private ICommand _exportCommand;
        public ICommand ExportCommand
        {
            get
            {
                if (_exportCommand == null)
                {
                    _exportCommand = new DelegateCommand(DoExportCommand);
                }
                return _exportCommand;
            }

        }
        /// <summary>
        /// Starts in the remembered export folder when it still exists, else on the desktop. After
        /// a save path is chosen, the user can first have system commands generated through DoSend;
        /// the workbook is written either way. The folder is remembered only when a template
        /// already existed.
        /// </summary>
        private void DoExportCommand()
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();

            string key = "IncomeSwapCommandView"; //导出模板KEY
            SetupTemplateModel model = SetupTemplateHelper.Load(key); //判断是否为第一次使用保存模板
            //  导出文件路径的初始化
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (model != null)
            {
                try
                {
                    if (Directory.Exists(model.InitialDirectory))
                        path = model.InitialDirectory;
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Info(ex.ToString());
                }
            }
            saveFileDialog.InitialDirectory = path;
            saveFileDialog.DefaultExt = "xlsx";
            saveFileDialog.FileName = saveFileDialog.InitialDirectory + @"\收益互换导出.xlsx";
            saveFileDialog.Filter = string.Format("{1} files (*.{0})|*.{0}", "xlsx", "Xlsx");
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var isSend = Confirm("是否生成系统内指令？", "生成指令确认");
                if (isSend == true)
                {
                    DoSend();
                }
                SaveCsv(saveFileDialog.FileName);
                //记忆导出路径
                if (model != null)
                {
                    model.InitialDirectory = Path.GetDirectoryName(saveFileDialog.FileName);

                    SetupTemplateHelper.Save(model, key);
                }
            }
        }

        /// <summary>
        /// Writes an xlsx workbook with a summary sheet and one sheet per channel name. It covers
        /// selected accounts whose calculated quantity is above 0.000001. sumQty is the OrderQty
        /// total of those accounts and is the base of every follow-ratio share in the file.
        /// </summary>
        private void SaveCsv(string path)
        {
            Dictionary<string, List<AccountItem>> pairs = new Dictionary<string, List<AccountItem>>();
            Dictionary<string, string> passtoppassname = new Dictionary<string, string>();
            long sumQty = AccountViewModel.Accounts.Where(p =>
            {
                if (p.IsSelect && p.CalcOrderQty!=null && p.CalcOrderQty>0.000001)
                    return true;
                return false;
            }).Sum(o => o.OrderQty.Value);
            Workbook workbook = new Workbook();
            String titlestr = "";
            Worksheet xlWorkbookSheetSum = workbook.Worksheets[0];
            // A new Spire workbook starts with three sheets. Index 2 is removed before index 1 so
            // the second removal still finds its sheet.
            workbook.Worksheets.RemoveAt(2);
            workbook.Worksheets.RemoveAt(1);
            xlWorkbookSheetSum.Name = "总";
            xlWorkbookSheetSum.Range["A1:K1"].Merge();
            xlWorkbookSheetSum.Range["A1:K1"].Style.Font.FontName = "黑体";
            xlWorkbookSheetSum.Range["A1:K1"].Style.Font.Size = 15;
            xlWorkbookSheetSum.Range["A1:K1"].Style.Font.IsBold = true;
            xlWorkbookSheetSum.Range["A1:K1"].Style.Font.Color = Color.Red;
            xlWorkbookSheetSum.Range["A1:K1"].HorizontalAlignment = HorizontalAlignType.Center;


            xlWorkbookSheetSum.Range["A2"].Text = "产品名称";
            xlWorkbookSheetSum.Range["B2"].Text = "资产账户名称";
            xlWorkbookSheetSum.Range["C2"].Text = "证券代码";
            xlWorkbookSheetSum.Range["D2"].Text = "证券名称";
            xlWorkbookSheetSum.Range["E2"].Text = "市场";
            xlWorkbookSheetSum.Range["F2"].Text = "指令数量";
            xlWorkbookSheetSum.Range["G2"].Text = "指令方向";
            xlWorkbookSheetSum.Range["H2"].Text = "订单价格";
            xlWorkbookSheetSum.Range["I2"].Text = "价格类型";
            xlWorkbookSheetSum.Range["J2"].Text = "算法类型";
            xlWorkbookSheetSum.Range["K2"].Text = IsStrategy && ICEBERG ? "显示量" : "跟量";

            String str = "";
            int i = 3;
            bool hasbuy = false;
            bool hassell = false;
            foreach (AccountItem acco in AccountViewModel.Accounts.Where(p =>
            {
                if (p.IsSelect && p.CalcOrderQty != null && p.CalcOrderQty > 0.000001)
                    return true;
                return false;
            }))
            {


                // The channel is looked up for the asset account on the selected code's exchange
                // first, then with exchange 0 as the account-wide fallback.
                AccountPassData pass = AccountPassDC.Ins.FastFindFirst(new AccountPassKey(acco.AssetAccoNo, SelectedContractCode.ExchangeNo));
                if(pass==null)//如果按证券的成交途径不存在，则按资产账户的成交途径查找一次
                {
                    pass = AccountPassDC.Ins.FastFindFirst(new AccountPassKey(acco.AssetAccoNo, 0));
                }

                string tpassname = "";
                // Channels numbered 1000 or more are grouped by their first four digits, and the
                // first PassName seen for a prefix names the group. Example: channels 100201 and
                // 100205 both fall under prefix 1002 and the first one's name. A lower number or a
                // missing channel sends the account to the unconfigured group.
                if (pass!=null && pass.PassNo >= 1000)
                {
                    string tmp = pass.PassNo.ToString().Substring(0, 4);
                    if (!passtoppassname.TryGetValue(tmp, out tpassname))
                    {
                        passtoppassname[tmp] = pass.PassName;
                        tpassname = pass.PassName;
                    }
                }

                List<AccountItem> tmpAccos = new List<AccountItem>();
                if (pass != null && !string.IsNullOrWhiteSpace(tpassname))
                {
                    if (pairs.TryGetValue(tpassname, out tmpAccos))//存在对应的路通,就从字典中获取,从字典中获取不到就新建一个
                    {
                        tmpAccos.Add(acco);
                    }
                    else
                    {
                        tmpAccos = new List<AccountItem>();
                        tmpAccos.Add(acco);
                        pairs[tpassname] = tmpAccos;
                    }
                }
                else//没有成交通道的相关信息的account 放在一起,做一个sheet
                {
                    if (pairs.TryGetValue("未配置通道", out tmpAccos))
                    {
                        tmpAccos.Add(acco);
                    }
                    else
                    {
                        tmpAccos = new List<AccountItem>();
                        tmpAccos.Add(acco);
                        pairs["未配置通道"] = tmpAccos;
                    }
                }


                xlWorkbookSheetSum.Range["A" + i].Text = acco.ProductName;
                xlWorkbookSheetSum.Range["B" + i].Text = acco.AssetAccountName;
                xlWorkbookSheetSum.Range["C" + i].Text = SelectedContractCode.Code;
                xlWorkbookSheetSum.Range["D" + i].Text = SelectedContractCode.Name;
                xlWorkbookSheetSum.Range["E" + i].Text = SelectedContractCode.ExchangeName;
                xlWorkbookSheetSum.Range["F" + i].Text = acco.OrderQty + "";
                if (acco.Direction == 1)
                {
                    hasbuy = true;
                    xlWorkbookSheetSum.Range["G" + i].Text = "买入";
                }
                else
                {
                    hassell = true;
                    xlWorkbookSheetSum.Range["G" + i].Text = "卖出";
                }
                xlWorkbookSheetSum.Range["H" + i].Text = Price + "";
                xlWorkbookSheetSum.Range["I" + i].Text = !IsStrategy ? "限价" : (StrategyPriceType == null) ? "市价" : StrategyPriceType.Name_type;
                xlWorkbookSheetSum.Range["J" + i].Text = !IsStrategy ? "" : TWAP ? "TWAP" : VWAP ? "VWAP" : POV ? "POV" : "ICEBERG";
                // Share of the follow ratio by quantity. Example: FollowRatio 20, an account with
                // 300 out of 1,000 gives 6, shown as 6%. The column shows the display quantity for
                // ICEBERG and 0 outside POV or ICEBERG.
                double v = Math.Round(FollowRatio * acco.OrderQty.Value / sumQty, 2);
                if (v < 0.01)
                    v = 0.01;
                xlWorkbookSheetSum.Range["K" + i].Text = IsStrategy && ICEBERG ? ShowValue + "" : IsStrategy && POV ? v + "%" : "0";
                i++;

            }
            // A buy total row follows the detail rows, in red with A:B merged. Its follow-ratio
            // share uses the selected buy quantity.
            if (hasbuy)
            {
                str = "买入" + SelectedContractCode.Name + AccountViewModel.Accounts.Where(p => p.IsSelect && p.Direction == 1).Sum(o => o.OrderQty) + "股，";
                xlWorkbookSheetSum.Range["A" + i + ":B"+i].Merge();
                xlWorkbookSheetSum.Range["A" + i + ":B" + i].Text = "总";
                xlWorkbookSheetSum.Range["A" + i + ":B" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["A" + i + ":B" + i].HorizontalAlignment = HorizontalAlignType.Center;


                xlWorkbookSheetSum.Range["C" + i].Style.Font.Color = Color.Red;

                xlWorkbookSheetSum.Range["D" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["E" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["F" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["G" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["H" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["I" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["J" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["K" + i].Style.Font.Color = Color.Red;

                xlWorkbookSheetSum.Range["C" + i].Text = SelectedContractCode.Code;
                xlWorkbookSheetSum.Range["D" + i].Text = SelectedContractCode.Name;
                xlWorkbookSheetSum.Range["E" + i].Text = SelectedContractCode.ExchangeName;
                xlWorkbookSheetSum.Range["F" + i].Text = AccountViewModel.Accounts.Where(p => p.Direction == 1).Sum(o => o.OrderQty) + "";
                xlWorkbookSheetSum.Range["G" + i].Text = "买入";
                xlWorkbookSheetSum.Range["H" + i].Text = Price + "";
                xlWorkbookSheetSum.Range["I" + i].Text = !IsStrategy ? "限价" : (StrategyPriceType == null) ? "市价" : StrategyPriceType.Name_type;
                xlWorkbookSheetSum.Range["J" + i].Text = !IsStrategy ? "" : TWAP ? "TWAP" : VWAP ? "VWAP" : POV ? "POV" : "ICEBERG";
                double v = Math.Round(FollowRatio * AccountViewModel.Accounts.Where(p => p.IsSelect && p.Direction == 1).Sum(o => o.OrderQty).Value / sumQty, 2);
                if (v < 0.01)
                    v = 0.01;
                // For ICEBERG the total display quantity is ShowValue multiplied by the number of
                // selected buy accounts.
                xlWorkbookSheetSum.Range["K" + i].Text = IsStrategy && ICEBERG ? (ShowValue * AccountViewModel.Accounts.Count(p => p.IsSelect && p.Direction == 1)) + "" : IsStrategy && POV ? v + "%" : "0";
                i++;

            }
            if (hassell)
            {
                str = str + "卖出" + SelectedContractCode.Name + AccountViewModel.Accounts.Where(p => p.IsSelect && p.Direction == 2).Sum(o => o.OrderQty) + "股，";

                xlWorkbookSheetSum.Range["A" + i + ":B" + i].Merge();
                xlWorkbookSheetSum.Range["A" + i + ":B" + i].Text = "总";
                xlWorkbookSheetSum.Range["A" + i + ":B" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["A" + i + ":B" + i].HorizontalAlignment = HorizontalAlignType.Center;
                xlWorkbookSheetSum.Range["C" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["D" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["E" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["F" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["G" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["H" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["I" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["J" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["K" + i].Style.Font.Color = Color.Red;
                xlWorkbookSheetSum.Range["C" + i].Text = SelectedContractCode.Code;
                xlWorkbookSheetSum.Range["D" + i].Text = SelectedContractCode.Name;
                xlWorkbookSheetSum.Range["E" + i].Text = SelectedContractCode.ExchangeName;
                xlWorkbookSheetSum.Range["F" + i].Text = AccountViewModel.Accounts.Where(p => p.IsSelect && p.Direction == 2).Sum(o => o.OrderQty) + "";
                xlWorkbookSheetSum.Range["G" + i].Text = "卖出";
                xlWorkbookSheetSum.Range["H" + i].Text = Price + "";
                xlWorkbookSheetSum.Range["I" + i].Text = !IsStrategy ? "限价" : (StrategyPriceType == null) ? "市价" : StrategyPriceType.Name_type;
                xlWorkbookSheetSum.Range["J" + i].Text = !IsStrategy ? "" : TWAP ? "TWAP" : VWAP ? "VWAP" : POV ? "POV" : "ICEBERG";
                double v = Math.Round(FollowRatio * AccountViewModel.Accounts.Where(p => p.IsSelect && p.Direction == 2).Sum(o => o.OrderQty).Value / sumQty, 2);
                if (v < 0.01)
                    v = 0.01;
                xlWorkbookSheetSum.Range["K" + i].Text = IsStrategy && ICEBERG ? (ShowValue * AccountViewModel.Accounts.Count(p => p.IsSelect && p.Direction == 2)) + "" : IsStrategy && POV ? v + "%" : "0";
                i++;
            }
            // The title row holds the buy and sell totals, the price, and the whole-sheet display
            // quantity or follow ratio. Example: ShowValue 500 with 4 selected accounts gives
            // 2000.
            str = str + "限价" + Price + "(市价)" + (IsStrategy && ICEBERG ? "显示量" : "跟量") +
                (IsStrategy && ICEBERG ? (ShowValue * AccountViewModel.Accounts.Count(p => p.IsSelect)) + "" : IsStrategy && POV ?
                (FollowRatio + "%") : "0");

            titlestr = str;

            xlWorkbookSheetSum.Range["A1:K1"].Text = titlestr;

            xlWorkbookSheetSum.AllocatedRange["A1:K1"].AutoFitColumns();
            xlWorkbookSheetSum.AllocatedRange["A1:K1"].AutoFitRows();

            // i points one row past the last written row, so i - 1 is the last row that gets
            // auto-fitted.
            xlWorkbookSheetSum.AllocatedRange["A2:K" + (i - 1)].AutoFitColumns();
            xlWorkbookSheetSum.AllocatedRange["A2:K" + (i - 1)].AutoFitRows();
            //根据成交通道保存对应的sheet
            foreach (KeyValuePair<string, List<AccountItem>> pair in pairs)
            {
                titlestr = "";
                // Each channel group gets a sheet named by its key with the same layout. Row
                // numbering and the direction flags restart for every sheet.
                Worksheet xlWorkbookSheet = workbook.Worksheets.Add(pair.Key);
                xlWorkbookSheet.Name = pair.Key;
                xlWorkbookSheet.Range["A1:K1"].Merge();
                xlWorkbookSheet.Range["A1:K1"].Style.Font.FontName = "黑体";
                xlWorkbookSheet.Range["A1:K1"].Style.Font.Size = 15;
                xlWorkbookSheet.Range["A1:K1"].Style.Font.IsBold = true;
                xlWorkbookSheet.Range["A1:K1"].Style.Font.Color = Color.Red;
                xlWorkbookSheet.Range["A1:K1"].HorizontalAlignment = HorizontalAlignType.Center;


                xlWorkbookSheet.Range["A2"].Text = "产品名称";
                xlWorkbookSheet.Range["B2"].Text = "资产账户名称";
                xlWorkbookSheet.Range["C2"].Text = "证券代码";
                xlWorkbookSheet.Range["D2"].Text = "证券名称";
                xlWorkbookSheet.Range["E2"].Text = "市场";
                xlWorkbookSheet.Range["F2"].Text = "指令数量";
                xlWorkbookSheet.Range["G2"].Text = "指令方向";
                xlWorkbookSheet.Range["H2"].Text = "订单价格";
                xlWorkbookSheet.Range["I2"].Text = "价格类型";
                xlWorkbookSheet.Range["J2"].Text = "算法类型";
                xlWorkbookSheet.Range["K2"].Text = IsStrategy && ICEBERG ? "显示量" : "跟量";
                hasbuy = false;
                hassell = false;
                i = 3;
                foreach (AccountItem acco in pair.Value)
                {
                    xlWorkbookSheet.Range["A" + i].Text = acco.ProductName;
                    xlWorkbookSheet.Range["B" + i].Text = acco.AssetAccountName;
                    xlWorkbookSheet.Range["C" + i].Text = SelectedContractCode.Code;
                    xlWorkbookSheet.Range["D" + i].Text = SelectedContractCode.Name;
                    xlWorkbookSheet.Range["E" + i].Text = SelectedContractCode.ExchangeName;
                    xlWorkbookSheet.Range["F" + i].Text = acco.OrderQty + "";
                    if (acco.Direction == 1)
                    {
                        hasbuy = true;
                        xlWorkbookSheet.Range["G" + i].Text = "买入";
                    }
                    else
                    {
                        hassell = true;
                        xlWorkbookSheet.Range["G" + i].Text = "卖出";
                    }
                    xlWorkbookSheet.Range["H" + i].Text = Price + "";
                    xlWorkbookSheet.Range["I" + i].Text = !IsStrategy ? "限价" : (StrategyPriceType == null) ? "市价" : StrategyPriceType.Name_type;
                    xlWorkbookSheet.Range["J" + i].Text = !IsStrategy ? "" : TWAP ? "TWAP" : VWAP ? "VWAP" : POV ? "POV" : "ICEBERG";
                    double v = Math.Round(FollowRatio * acco.OrderQty.Value / sumQty, 2);
                    if (v < 0.01)
                        v = 0.01;
                    xlWorkbookSheet.Range["K" + i].Text = IsStrategy && ICEBERG ? ShowValue + "" : IsStrategy && POV ? v + "%" : "0";
                    i++;

                }

                if (hasbuy)
                {
                    str = "买入" + SelectedContractCode.Name + pair.Value.Where(p => p.IsSelect && p.Direction == 1).Sum(o => o.OrderQty) + "股，";
                    xlWorkbookSheet.Range["A" + i + ":B" + i].Merge();
                    xlWorkbookSheet.Range["A" + i + ":B" + i].Text = "总";
                    xlWorkbookSheet.Range["A" + i + ":B" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["A" + i + ":B" + i].HorizontalAlignment = HorizontalAlignType.Center;
                    xlWorkbookSheet.Range["C" + i].Style.Font.Color = Color.Red;

                    xlWorkbookSheet.Range["D" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["E" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["F" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["G" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["H" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["I" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["J" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["K" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["C" + i].Text = SelectedContractCode.Code;
                    xlWorkbookSheet.Range["D" + i].Text = SelectedContractCode.Name;
                    xlWorkbookSheet.Range["E" + i].Text = SelectedContractCode.ExchangeName;
                    xlWorkbookSheet.Range["F" + i].Text = pair.Value.Where(p => p.Direction == 1).Sum(o => o.OrderQty) + "";
                    xlWorkbookSheet.Range["G" + i].Text = "买入";
                    xlWorkbookSheet.Range["H" + i].Text = Price + "";
                    xlWorkbookSheet.Range["I" + i].Text = !IsStrategy ? "限价" : (StrategyPriceType == null) ? "市价" : StrategyPriceType.Name_type;
                    xlWorkbookSheet.Range["J" + i].Text = !IsStrategy ? "" : TWAP ? "TWAP" : VWAP ? "VWAP" : POV ? "POV" : "ICEBERG";
                    double v = Math.Round(FollowRatio * pair.Value.Where(p => p.IsSelect && p.Direction == 1).Sum(o => o.OrderQty).Value / sumQty, 2);
                    if (v < 0.01)
                        v = 0.01;
                    xlWorkbookSheet.Range["K" + i].Text = IsStrategy && ICEBERG ? (ShowValue * pair.Value.Count(p => p.IsSelect && p.Direction == 1)) + "" : IsStrategy && POV ? v + "%" : "0";
                    i++;

                }
                if (hassell)
                {
                    str = str + "卖出" + SelectedContractCode.Name + pair.Value.Where(p => p.IsSelect && p.Direction == 2).Sum(o => o.OrderQty) + "股，";

                    xlWorkbookSheet.Range["A" + i + ":B" + i].Merge();
                    xlWorkbookSheet.Range["A" + i + ":B" + i].Text = "总";
                    xlWorkbookSheet.Range["A" + i + ":B" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["A" + i + ":B" + i].HorizontalAlignment = HorizontalAlignType.Center;
                    xlWorkbookSheet.Range["C" + i].Style.Font.Color = Color.Red;

                    xlWorkbookSheet.Range["D" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["E" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["F" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["G" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["H" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["I" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["J" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["K" + i].Style.Font.Color = Color.Red;
                    xlWorkbookSheet.Range["C" + i].Text = SelectedContractCode.Code;
                    xlWorkbookSheet.Range["D" + i].Text = SelectedContractCode.Name;
                    xlWorkbookSheet.Range["E" + i].Text = SelectedContractCode.ExchangeName;
                    xlWorkbookSheet.Range["F" + i].Text = pair.Value.Where(p => p.Direction == 2).Sum(o => o.OrderQty) + "";
                    xlWorkbookSheet.Range["G" + i].Text = "卖出";
                    xlWorkbookSheet.Range["H" + i].Text = Price + "";
                    xlWorkbookSheet.Range["I" + i].Text = !IsStrategy ? "限价" : (StrategyPriceType == null) ? "市价" : StrategyPriceType.Name_type;
                    xlWorkbookSheet.Range["J" + i].Text = !IsStrategy ? "" : TWAP ? "TWAP" : VWAP ? "VWAP" : POV ? "POV" : "ICEBERG";
                    double v = Math.Round(FollowRatio * pair.Value.Where(p => p.IsSelect && p.Direction == 2).Sum(o => o.OrderQty).Value / sumQty, 2);
                    if (v < 0.01)
                        v = 0.01;
                    xlWorkbookSheet.Range["K" + i].Text = IsStrategy && ICEBERG ? (ShowValue * pair.Value.Count(p => p.IsSelect && p.Direction == 2)) + "" : IsStrategy && POV ? v + "%" : "0";
                    i++;
                }
                str = str + "限价" + Price + "(市价)" + (IsStrategy && ICEBERG ? "显示量" : "跟量") +
                    (IsStrategy && ICEBERG ? (ShowValue * pair.Value.Count()) + "" : IsStrategy && POV ?
                    (Math.Round(FollowRatio * pair.Value.Sum(o => o.OrderQty).Value / sumQty, 2) + "%") : "0");

                titlestr = str;

                xlWorkbookSheet.Range["A1:K1"].Text = titlestr;

                xlWorkbookSheet.AllocatedRange["A1:K1"].AutoFitColumns();
                xlWorkbookSheet.AllocatedRange["A1:K1"].AutoFitRows();

                xlWorkbookSheet.AllocatedRange["A2:K" + (i - 1)].AutoFitColumns();
                xlWorkbookSheet.AllocatedRange["A2:K" + (i - 1)].AutoFitRows();
            }


            //保存
            workbook.SaveToFile(path, ExcelVersion.Version2010);
            OpenCsvFile(path);
        }
        /// <summary>
        /// Opens the saved file through the process start when the user confirms. If the error text
        /// says the file is in use by another process, the user may retry, which calls this method
        /// again. A declined retry ends silently, and any other error is shown as an alert.
        /// </summary>
        private void OpenCsvFile(string fileName)
        {
            bool? rtn;
            try
            {
                rtn = Confirm("保存成功!" + "地址为：" + fileName + "\n");
                if (rtn == true)
                {
                    Process process = new System.Diagnostics.Process();
                    process.StartInfo.FileName = fileName;
                    process.Start();
                }
            }
            catch (Exception ex)
            {
                if (ex.ToString().Contains("正由另一进程使用"))
                {
                    rtn = Retry(ex.Message + " 请关闭打开文件后重试。", "文件处于打开状态");
                    if (rtn.Value)
                    {
                        OpenCsvFile(fileName);
                        return;
                    }
                }
                else
                {
                    AlertError(ex.Message);
                    return;
                }
            }
        }
        /// <summary>
        /// Generates the same commands as DoOrder, but with NeedSend 0 and a prefix on Remark_Info.
        /// Each command goes straight through DoCommand, with no RiskModel confirmation and no
        /// DoAfterOrder. Export calls it before the workbook is written.
        /// </summary>
        private void DoSend()
        {
            long uiRepeatOverNum = 0; //重复数量
            int SplitOrderType = 0; //拆单类型

            string commremark = GetCommRemarkInfo(0);
            List<StockCommandInfoRsp> orgCommand = Model.GenerationMutilCommand(ref uiRepeatOverNum, ref SplitOrderType, CommomDC.Ins.GetBizBatchNo(BizNoType.AggregateStockCommand), AccountViewModel.Accounts.ToList(), _calcParam, _configType, commremark);

            var sumQty = orgCommand.Sum(o => o.Command_qty);
            foreach (var command in orgCommand)
            {
                command.Remark_Info = "导出留痕指令。" + command.Remark_Info;
                if (IsFollowRatioVisibility == System.Windows.Visibility.Visible)
                {
                    // Same proportional split as DoOrder, based on this batch's total command
                    // quantity.
                    double v = Math.Round(FollowRatio * command.Command_qty / sumQty, 2);
                    if (v < 0.01)
                        v = 0.01;
                    command.Comm_Remark_Info += "FollowRatio;" + v + "^";
                }
                command.DoCommand(null);
            }
        }
        #endregion
    }

}
