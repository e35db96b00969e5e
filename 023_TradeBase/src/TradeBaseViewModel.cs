/*
 * Abstract base view model for an order-entry panel. It tracks the buy, sell and target-ratio
 * direction, turns the panel's inputs into the shared CalcParam used for quantity calculation and
 * ordering, and stores per-direction quantity-type choices in ConfigCenter. Checking a direction
 * sets Dir. OnDirChanged then restyles the panel, rebuilds the quantity-type list, restores the
 * stored quantity type and recalculates once. Price-type, code, quantity-type and volume changes
 * each update _calcParam or the shortcut state, and most of them call DoCalcQty unless _notCalc is
 * set. Init must run first: it loads configuration, commands, target type and price types while
 * calculation is suppressed.
 */
#region using

using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Data;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using TradeBase.BaseInfo;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

#endregion

namespace TradeBase
{
    public abstract class TradeBaseViewModel : InputBaseViewModel
    {
        #region 变量

        /// <summary>
        /// Set in Init. It equals the main config type unless a separate view config type is
        /// passed.
        /// </summary>
        protected ConfigType _viewConfigType;

        public delegate void ControlFocusHandler(string controlName);

        /// <summary>
        /// The default matches the initial "buy" model type. OnDirChanged switches it between the
        /// buyable and sellable total labels.
        /// </summary>
        private string _availableTitle = "可买总量";
        private bool _isSelectBuy;
        private bool _isSelectSell;
        private bool _isSpecial;
        private bool _isSpecialVisiable;
        private bool _isAimRatio;
        private bool _IsAimRatioBuy;
        private bool _IsAimRatioSell;

        /// <summary>
        /// OnDirChanged sets this to "buy", "sell" or "goal", and the view can use it to colour the
        /// panel.
        /// </summary>
        private string _bsModelType = "buy";
        /// <summary>
        /// True only while SetVolumByCheck assigns Volume. It stops UnSelectedShortCuts from
        /// clearing the shortcut the user just clicked.
        /// </summary>
        protected bool isShortCutSetVolume;
        private double _availableAmtTotal;
        private double _availableQtyTotal;
        private Visibility _isComboVisiable = Visibility.Collapsed;

        private ObservableCollection<StockGroupUnitModel> _comboInfos = new ObservableCollection<StockGroupUnitModel>();

        private StockGroupUnitModel _selectComboInfo;
        private string _shortcutName;
        /// <summary>
        /// SetShortCutAttribute switches this between "1" and "3" according to the quantity type.
        /// </summary>
        private string _isNeedShow = "1";

        /// <summary>
        /// Set by derived classes through SetGridName. The column customisation dialog uses it
        /// together with gridView.
        /// </summary>
        protected string GridName = string.Empty;

        protected RadGridView gridView;

        //保存委托的股票的编码；
        protected List<OrderInfo> SendList = new List<OrderInfo>();

        /// <summary>
        /// When true, DoOK skips the configured pre-order risk calculation and goes straight to
        /// validation and ordering.
        /// </summary>
        public bool FromRisk;

        public LDStockOrderHintViewModel ErrorHintViewModel;
        public int SuccessCount;
        public int FailCount;
        public int TotalSendCount;

        #endregion 变量

        protected abstract void Subscribe();

        protected abstract void UnSubscribe();

        #region 属性

        #region 买卖属性

        //下单方向
        public bool IsSelectBuy
        {
            get { return _isSelectBuy; }
            set
            {
                // Only checking the box changes Dir and reloads the quantity type. Unchecking
                // leaves Dir alone but still reprices from the selected gear, and ChangeKJQ runs
                // only when isdiffdir is set.
                SetProperty(ref _isSelectBuy, value, "IsSelectBuy");
                if (value)
                {
                    Dir = Direction.BUY;
                    SelectAmountType();
                }
                GetPriceByGearSelected();
                if (isdiffdir)
                {
                    ChangeKJQ();
                }
            }
        }

        public bool IsSelectSell
        {
            get { return _isSelectSell; }
            set
            {
                // Mirrors IsSelectBuy for the sell side. A false value never resets Dir.
                SetProperty(ref _isSelectSell, value, "IsSelectSell");
                if (value)
                {
                    Dir = Direction.SELL;
                    SelectAmountType();
                }
                GetPriceByGearSelected();
                if (isdiffdir)
                {
                    ChangeKJQ();
                }
            }
        }
        #region 三板-特事/通兑、指定委托单标记

        public bool IsSpecial
        {
            get { return _isSpecial; }
            set
            {
                // Recalculation happens only when the value really changed, so repeated
                // assignments of the same flag cost nothing.
                if (SetProperty(ref _isSpecial, value, "IsSpecial"))
                {
                    DoCalcQty();
                }
            }
        }
        public bool IsSpecialVisiable
        {
            get { return _isSpecialVisiable; }
            set { SetProperty(ref _isSpecialVisiable, value, "IsSpecialVisiable"); }
        }
        #endregion
        public bool IsAimRatio
        {
            get { return _isAimRatio; }
            set
            {
                // Checking target ratio switches Dir to TARGET. GetCalcParam then encodes that as
                // direction 3.
                SetProperty(ref _isAimRatio, value, "IsAimRatio");
                if (value)
                {
                    Dir = Direction.TARGET;
                    SelectAmountType();
                }
                GetPriceByGearSelected();
                if (isdiffdir)
                {
                    ChangeKJQ();
                }
            }
        }

        public bool IsAimRatioBuy
        {
            get { return _IsAimRatioBuy; }
            set
            {
                SetProperty(ref _IsAimRatioBuy, value, "IsAimRatioBuy");
                // OnTargetTypeChanged keeps buy-less and sell-more mutually exclusive and persists
                // the choice.
                OnTargetTypeChanged(TargetType.BUYLESS, value);
            }
        }

        public bool IsAimRatioSell
        {
            get { return _IsAimRatioSell; }
            set
            {
                SetProperty(ref _IsAimRatioSell, value, "IsAimRatioSell");
                OnTargetTypeChanged(TargetType.SELLMORE, value);
            }
        }

        protected override void SetVolume(double value)
        {
            // A direct volume entry drops any shortcut selection, and _oldIndex -1 marks that no
            // shortcut percentage is active.
            base.SetVolume(value);
            UnSelectedShortCuts();
            _oldIndex = -1;
        }
        #endregion

        #region  可买可卖总量标签

        public double AvailableAmtTotal
        {
            get { return _availableAmtTotal; }
            set { SetProperty(ref _availableAmtTotal, value, "AvailableAmtTotal"); }
        }

        public double AvailableQtyTotal
        {
            get { return _availableQtyTotal; }
            set { SetProperty(ref _availableQtyTotal, value, "AvailableQtyTotal"); }
        }

        public string AvailableTitle
        {
            get { return _availableTitle; }
            set { SetProperty(ref _availableTitle, value, "AvailableTitle"); }
        }

        #endregion

        #region  买卖颜色标签

        public string BSModelType
        {
            get { return _bsModelType; }
            set { SetProperty(ref _bsModelType, value, "BSModelType"); }
        }

        #endregion  买卖颜色标签

        #region 是否显示组合下单信息
        public Visibility IsComboVisiable
        {
            get { return _isComboVisiable; }

            set
            {
                SetProperty(ref _isComboVisiable, value, "IsComboVisiable");
            }
        }

        public ObservableCollection<StockGroupUnitModel> ComboInfos
        {
            get { return _comboInfos; }

            set
            {
                SetProperty(ref _comboInfos, value, "ComboInfos");
            }
        }

        public StockGroupUnitModel SelectComboInfo
        {
            get { return _selectComboInfo; }
            set
            {
                // The change flag is forwarded so overrides can ignore assignments of the same
                // item.
                bool isChanged = SetProperty(ref _selectComboInfo, value, "SelectComboInfo");
                OnSelectComboInfoChanged(isChanged, value);
            }

        }

        public virtual void OnSelectComboInfoChanged(bool isChanged, StockGroupUnitModel value)
        {

        }

        public void OnComboInfoChanged()
        {

        }

        #endregion

        #region 快捷键的设置的标签

        public string ShortCutName
        {
            get { return _shortcutName; }
            set { SetProperty(ref _shortcutName, value, "ShortCutName"); }
        }

        public string IsNeedShow
        {
            get { return _isNeedShow; }
            set { SetProperty(ref _isNeedShow, value, "IsNeedShow"); }
        }
        #endregion
        #region 控件焦点定位通知

        public event ControlFocusHandler ControlFocusEvent;

        protected void NotifyControlFocusHandler(string name)
        {
            // Raises ControlFocusEvent with the control name so the view can move focus to that
            // control.
            ControlFocusEvent.Invoke(name);
        }

        #endregion 控件焦点定位通知

        #region 证券代码清空

        public DelegateCommand<object> ClearSelectionCommand { get; private set; }
        private Visibility _crossButtonVisibility;

        public Visibility CrossButtonVisibility
        {
            get { return _crossButtonVisibility; }
            set { SetProperty(ref _crossButtonVisibility, value, "CrossButtonVisibility"); }
        }

        private void OnClearSelectionCommandExecuted(object obj)
        {
            // Clearing both the selected code and the typed text empties the code box completely.
            SelectedContractCode = null;
            CodeText = "";
        }
        #endregion 证券代码清空

        #endregion 属性

        /// <summary>
        /// Refreshes the shared _calcParam from the current inputs. The instance is reused rather
        /// than recreated, so accounts attached by GetAccountCalcParam survive a refresh.
        /// </summary>
        public override void GetCalcParam()
        {
            if (_calcParam == null)
            {
                _calcParam = new CalcParam();
            }
            _calcParam.ConfigType = _configType;
            if (!IsPriceTypeVisiable)
            {
                // When the price-type selector is hidden, the limit price type ("限价", 1) is
                // forced.
                _calcParam.PriceTypeInfo = new OrderPriceTypeInfo("限价", 1);
            }
            else
            {
                _calcParam.PriceTypeInfo = PriceTypeInfo;
            }
            _calcParam.AllAMT = 0;
            if (SelectedContractCode == null)
            {
                _calcParam.Price = 0;
                _calcParam.Stockcode = null;
            }
            else
            {
                _calcParam.Stockcode = SelectedContractCode;
                // The price is rounded to PriceDecimal, so 10.1234 with 2 decimals becomes 10.12.
                // AllAMT is taken from SetAllAMT only for a positive rounded price and otherwise
                // stays 0.
                _calcParam.Price = Math.Round((double)Price, PriceDecimal);
                if (_calcParam.Price > 0)
                {
                    _calcParam.AllAMT = SetAllAMT();
                }
            }
            var tmpPrice = _calcParam.Price;
            // Buy gives 1, sell gives 2, and anything else, including target ratio, gives 3.
            _calcParam.Dir = IsSelectBuy ? 1 : IsSelectSell ? 2 : 3;
            // Applies only to price types that take no typed price, outside command mode.
            if (!NeedPrice() && !_isCommand)
            {
                // The protective limit price ("保护限价") uses the same fallback but skips the
                // last-price retry. Example: a buy with no typed price and an upper limit of 0
                // gives 0, which is replaced by LastPrice here but stays 0 in the protective
                // branch.
                if (PriceText != "保护限价")
                {
                    // When no price was entered, buy falls back to the upper limit price, sell to
                    // the lower limit price, and any other direction to the last price.
                    _calcParam.Price = tmpPrice == 0 ? (RealTimeData == null ? 0 : _calcParam.Dir == 1 ? RealTimeData.UpperLimitPrice : _calcParam.Dir == 2 ? RealTimeData.LowerLimitPrice : RealTimeData.LastPrice) : tmpPrice;
                    if (_calcParam.Price <= 0)
                    {
                        _calcParam.Price = RealTimeData == null ? 0 : RealTimeData.LastPrice;
                    }
                }
                else
                {
                    _calcParam.Price = tmpPrice == 0 ? (RealTimeData == null ? 0 : _calcParam.Dir == 1 ? RealTimeData.UpperLimitPrice : _calcParam.Dir == 2 ? RealTimeData.LowerLimitPrice : RealTimeData.LastPrice) : tmpPrice;
                }
                // For non-bond codes, the fallback price becomes AllAMT. Bonds keep the value from
                // SetAllAMT, or 0.
                if (SelectedContractCode != null && !SelectedContractCode.IsBond)
                {
                    _calcParam.AllAMT = _calcParam.Price;
                }
            }
            // A blank StockRealTime replaces null, so consumers of _calcParam always receive a
            // real-time object.
            if (RealTimeData != null)
            {
                _calcParam.RealTimeData = RealTimeData;
            }
            else
            {
                _calcParam.RealTimeData = new StockRealTime();
            }
            _calcParam.MinOrderAmt = _localConfig.MinOrderAmt;
            _calcParam.VolumeUnit = VolumeUnit;
            // Without real-time data the price precision is 0.
            _calcParam.PriceDecimal = RealTimeData == null ? 0 : RealTimeData.PriceDecimal;
            _calcParam.QtyTypeInfo = QtyTypeInfo;
            _calcParam.Volume = (double)Volume;
            _calcParam.AllotTypeInfo = AllotTypeInfo;
            _calcParam.LastPrice = _lastPrice;
            _calcParam.IsCommand = false;
            _calcParam.IsHK = false;
            _calcParam.EnableFalseType = _localConfig.EnableFalseType;
            _calcParam.EnableRatio = _localConfig.EnableRatio;
            _calcParam.IsEnableRatioDistribute = _localConfig.IsEnableRatioDistribute;
            // The stored target type maps 1 to 1 and 2 to 2. Every other value, such as 0 or 5,
            // becomes 3.
            _calcParam.TargetType = (TargetType)(_localConfig.TargetType == 1 ? 1 : _localConfig.TargetType == 2 ? 2 : 3);

            _calcParam.BondBaseCode = SelectStockBaseInfo;
            _calcParam.PriceMode = PriceMode;
            _calcParam.LDPassivePriceMode = LDPassivePriceMode;
            _calcParam.LDPassivePriceType = LDPassivePriceType;
            _calcParam.LDPassivePriceRate = FloatRatio;
            // PriceType and FloatRatio are copied only outside price mode, so the reused object
            // keeps its earlier values otherwise. LDPassivePriceRate always takes FloatRatio.
            if (!PriceMode)
            {
                _calcParam.PriceType = PriceType;
                _calcParam.FloatRatio = FloatRatio;
            }

        }

        /// <summary>
        /// Attaches ReCalcDirection to every account so each one can work out its own side for
        /// target-ratio orders. A null list becomes an empty list so later loops need no null
        /// checks.
        /// </summary>
        public virtual void GetAccountCalcParam(List<AccountItem> accounts)
        {
            if (_calcParam == null)
            {
                _calcParam = new CalcParam();
            }
            if (accounts != null)
            {
                _calcParam.accounts = accounts;
                foreach (var account in accounts)
                {
                    account.ReCalcDirection = ReCalcDirection;
                }
            }
            else
            {
                _calcParam.accounts = new List<AccountItem>();
            }
        }

        //策略下单：目标比例下单，先买后卖-重算买卖；和先卖后买-重算买卖；
        private int ReCalcDirection(long? qty, int dir)
        {
            // A fixed target type decides the side whatever the quantity is: buy-less gives 1 and
            // sell-more gives 2.
            if (_calcParam.Dir == Direction.TARGET && _calcParam.TargetType == TargetType.BUYLESS)
            {
                return 1;
            }
            if (_calcParam.Dir == Direction.TARGET && _calcParam.TargetType == TargetType.SELLMORE)
            {
                return 2;
            }
            // Otherwise the sign of the account quantity decides. A quantity of 500 gives 1, while
            // -300 or 0 gives 2, since 0 is below the 0.0000001 threshold. A null quantity fails
            // both comparisons and falls through to the incoming dir. Non-target orders always
            // keep dir.
            if (_calcParam.Dir == Direction.TARGET)//目标比例单
            {
                double? dqty = (double?)qty;
                if (dqty > 0.0000001)
                {
                    return 1;
                }
                if (dqty < 0.0000001)
                {
                    return 2;
                }
            }
            return dir;
        }

        /// <summary>
        /// Disabling IsOrderEnable blocks repeated clicks while the order is processed, and every
        /// exit path re-enables it.
        /// </summary>
        public override void DoOK()//点击确定调用的方法
        {
            IsOrderEnable = false;
            // With the pre-order risk option on, and the call not already coming from the risk
            // flow, only DoRiskCalc runs and no order is placed here.
            if (!FromRisk && _localConfig.BeforOrderDoRisk)
            {
                DoRiskCalc();
                IsOrderEnable = true;
                return;
            }
            // A true result from ValidateControl stops the order before DoOrder.
            if (ValidateControl())
            {
                IsOrderEnable = true;
                return;
            }

            DoOrder();
            IsOrderEnable = true;
        }

        /// <summary>
        /// The base implementation only refreshes _calcParam. Overrides are expected to call it and
        /// then submit.
        /// </summary>
        public virtual void DoOrder()
        {
            GetCalcParam();
        }

        /// <summary>
        /// Returns focus to the code box before applying the configured clean-up.
        /// </summary>
        protected void DoAfterOrder()
        {
            ControlFocusEvent.Invoke(ControlName.StockCodeBox);
            CleanAfterOrder();
        }

        protected virtual void CleanAfterOrder()
        {
            IsOrderEnable = true;
            // Each clean flag works on its own, and ContiAutoCalc recalculates the quantity after
            // the fields are cleared.
            if (_localConfig.CleanCode)
            {
                CodeText = "";
                RealTimeData = null;
                SelectStockBaseInfo = new BondBaseInfo();
                SelectedContractCode = null;
            }
            if (_localConfig.CleanPrice)
            {
                Price = 0;
            }
            if (_localConfig.CleanQty)
            {
                Volume = 0;
            }
            if (_localConfig.ContiAutoCalc)
            {
                DoCalcQty();
            }
        }

        /// <summary>
        ///     下单顺序
        /// </summary>
        /// <param name="orderInfoRsps"></param>
        public void SortOrderIndex(ref List<OrderInfo> orderInfoRsps)
        {
            // Null or empty input returns at once. Because of ref, a sort replaces the caller's
            // list with a new one.
            if (orderInfoRsps == null || orderInfoRsps.Count == 0) return;
            foreach (var order in orderInfoRsps)
            {
                // Every order starts with the maximum index. In fair-trading mode, or when no
                // account order is configured, the method returns before sorting, so the list
                // keeps its original order.
                order.OrderId = ConfigCenter.Instance.MAX_INDEX_VALUE;
            }
            // The mode is read from the customisation config section under the key "order_type".
            string name = ConfigCenter.Instance.GetConfigStr(ConfigType.海通定制, "order_type");//指定顺序 公平交易  账户下单-指定顺序
            if (String.IsNullOrEmpty(name) || name.Equals("公平交易"))
            {
                return;
            }
            if (name.Equals("指定顺序") || name.Equals("账户下单-指定顺序"))
            {
                // An empty account order configuration leaves every order at the maximum index and
                // unsorted.
                if (String.IsNullOrEmpty(ConfigCenter.Instance.GetAccountConfigStr())) return;
                foreach (var order in orderInfoRsps)
                {
                    // The lookup key is product, exchange group and asset account joined with
                    // dashes, for example "12-3-45".
                    string strAccount = order.Product_No.ToString() + "-" + order.Exch_group_No.ToString() + "-" + order.Asset_account_No.ToString();
                    order.OrderId = ConfigCenter.Instance.GetAccountIndex(AccountLevel.产品, 0, strAccount);
                }
            }
            // OrderBy is a stable sort, so the result is ordered by ascending OrderId with ties
            // kept in descending VolumeTotalOriginal. (id 2, vol 100), (id 1, vol 50), (id 2, vol
            // 300) becomes (1,50), (2,300), (2,100). Unknown modes also reach this line, and with
            // equal ids they sort by volume only.
            orderInfoRsps = orderInfoRsps.OrderByDescending(o => o.VolumeTotalOriginal).OrderBy(p => p.OrderId).ToList();
        }

        /// <summary>
        /// _notCalc and _dirNotCalc suppress calculation while the cascaded property changes below
        /// run. A single DoCalcQty at the end replaces them.
        /// </summary>
        protected override void OnDirChanged(int dir)
        {
            base.OnDirChanged(dir);
            _notCalc = true;
            _dirNotCalc = true;
            switch (dir)
            {
                case 1:
                case 5:
                case 8:
                case 1001:
                    BSModelType = "buy";
                    BackgroundBrush = LDStyle.BuyBorderStock;

                    ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");

                    AvailableTitle = "可买总量";
                    // Clearing the other flags does not recurse into Dir, because the setters
                    // change Dir only on true, but each of them still reprices from the gear.
                    IsSelectSell = IsAimRatio = false;
                    break;

                case 2:
                case 6:
                case 7:
                case 1002:
                    BSModelType = "sell";
                    BackgroundBrush = LDStyle.SellBorderStock;

                    ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");

                    AvailableTitle = "可卖总量";
                    IsSelectBuy = IsAimRatio = false;
                    break;

                case 3:
                    BSModelType = "goal";
                    BackgroundBrush = LDStyle.TargetBorderStock;

                    ButtonStyle = (Style)Application.Current.FindResource("GoalButtonStyle");

                    IsSelectBuy = IsSelectSell = false;
                    AvailableTitle = "可买总量";
                    break;
                // Direction 4 keeps the current styling but still rebuilds the quantity types
                // below.
                case 4:
                    break;
            }
            // The list must be rebuilt before SetQtyTypeInfo, which looks the stored type up in
            // QtyTypeInfos.
            QtyTypeInfosInit();
            SetQtyTypeInfo();
            SetShortCutAttribute(dir);
            _notCalc = false;
            _dirNotCalc = false;
            DoCalcQty();
        }
        /// <summary>
        /// While true, OnTargetTypeChanged neither writes _localConfig nor saves, so loading the
        /// stored value does not rewrite it.
        /// </summary>
        private bool IsTargetTypeInit = false;
        public void TargetTypeInit()
        {
            // Maps the stored 1 to buy-less, 2 to sell-more and anything else to neither.
            IsTargetTypeInit = true;
            var targetType = _localConfig.TargetType;
            if (targetType == 1)
            {
                IsAimRatioBuy = true;
                IsAimRatioSell = false;
            }
            else if (targetType == 2)
            {
                IsAimRatioBuy = false;
                IsAimRatioSell = true;
            }
            else
            {
                IsAimRatioBuy = false;
                IsAimRatioSell = false;
            }
            IsTargetTypeInit = false;
        }

        /// <summary>
        /// The virtual hook runs even during initialisation. Only the persistence and recalculation
        /// below are skipped.
        /// </summary>
        public void OnTargetTypeChanged(TargetType targetType, bool isSelected)
        {
            OnTargetTypeChanged();
            if (IsTargetTypeInit)
            {
                return;
            }
            switch (targetType)
            {
                case TargetType.BUYLESS:
                    // Checking buy-less while sell-more is checked clears sell-more first. That
                    // nested call finds IsAimRatioBuy already true and leaves TargetType alone,
                    // and then 1 is stored here.
                    if (isSelected)
                    {
                        IsAimRatioSell = false;
                        _localConfig.TargetType = 1;
                    }
                    else
                    {
                        // Unchecking one option stores 3 only when the other is also unchecked.
                        if (!IsAimRatioSell)
                        {
                            _localConfig.TargetType = 3;
                        }
                    }
                    break;

                case TargetType.SELLMORE:
                    if (isSelected)
                    {
                        IsAimRatioBuy = false;
                        _localConfig.TargetType = 2;
                    }
                    else
                    {
                        if (!IsAimRatioBuy)
                        {
                            _localConfig.TargetType = 3;
                        }
                    }
                    break;

                case TargetType.ACHIEVEGOAL:
                    break;
            }
            // Every change is saved at once and recalculated unless calculation is suppressed.
            SaveConfig(_configType);
            if (!_notCalc)
            {
                DoCalcQty();
            }
        }

        protected virtual void OnTargetTypeChanged()
        {
        }

        protected virtual void ChangeKJQ()
        {
        }

        /// <summary>
        /// Builds the price-type list. The upper and lower limit entries exist only outside HK,
        /// tags 21–25 are sell levels one to five and tags 11–15 are buy levels. The saved
        /// InputPriceType is restored by tag, falling back to the first entry, the latest price.
        /// </summary>
        protected virtual void InitPriceType()
        {
            ParamNameValue pnv1 = null;

            pnv1 = new ParamNameValue("最新价", "0", 0);
            PriceTypes.Add(pnv1);
            // This is a provisional selection, replaced by the stored or first entry after the
            // list is complete.
            PriceType = pnv1;
            PriceTypes.Add(new ParamNameValue("均价", "1", 1));
            PriceTypes.Add(new ParamNameValue("昨收盘", "2", 2));

            if (!_isHK)
            {
                PriceTypes.Add(new ParamNameValue("价格上限", "3", 3));
                PriceTypes.Add(new ParamNameValue("价格下限", "4", 4));
            }

            PriceTypes.Add(new ParamNameValue("卖五价", "25", 25));
            PriceTypes.Add(new ParamNameValue("卖四价", "24", 24));
            PriceTypes.Add(new ParamNameValue("卖三价", "23", 23));
            PriceTypes.Add(new ParamNameValue("卖二价", "22", 22));
            PriceTypes.Add(new ParamNameValue("卖一价", "21", 21));

            PriceTypes.Add(new ParamNameValue("买一价", "11", 11));
            PriceTypes.Add(new ParamNameValue("买二价", "12", 12));
            PriceTypes.Add(new ParamNameValue("买三价", "13", 13));
            PriceTypes.Add(new ParamNameValue("买四价", "14", 14));
            PriceTypes.Add(new ParamNameValue("买五价", "15", 15));

            var pricetype = _localConfig.InputPriceType;
            if (PriceTypes.FirstOrDefault(p => p.ParamTag == pricetype) != null)
            {
                PriceType = PriceTypes.FirstOrDefault(p => p.ParamTag == pricetype);
            }
            else
            {
                PriceType = PriceTypes.FirstOrDefault();
            }

            InitLDPassivePriceType();
        }

        /// <summary>
        /// Selects the passive price type whose value matches InputPriceType as a string, else the
        /// "lastprice" entry. The result stays null if neither exists.
        /// </summary>
        protected void InitLDPassivePriceType()
        {
            LDPassivePriceTypes = new ObservableCollection<CommonDataItem>(CommonData.LDPassivePriceTypes);
            LDPassivePriceType = LDPassivePriceTypes.FirstOrDefault(p => p.ParamValue == _localConfig.InputPriceType.ToString());
            if (LDPassivePriceType == null)
            {
                LDPassivePriceType = LDPassivePriceTypes.FirstOrDefault(o => o.ParamValue == "lastprice");
            }
        }

        /// <summary>
        /// The list offered depends on the direction flags at call time, so they must be set first,
        /// as OnDirChanged does. Target ratio lists ratio and market-value types first, while buy
        /// and sell put absolute quantity and amount first.
        /// </summary>
        protected override void QtyTypeInfosInit()
        {
            List<OrderQtyTypeInfo> qtytypeinfos = new List<OrderQtyTypeInfo>();
            if (IsAimRatio)
            {
                qtytypeinfos.Add(new OrderQtyTypeInfo("交易组昨日净值比例", 8));
                qtytypeinfos.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
                qtytypeinfos.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));
                qtytypeinfos.Add(new OrderQtyTypeInfo("产品净值比例", 11));
                qtytypeinfos.Add(new OrderQtyTypeInfo("目标市值", 13));
                qtytypeinfos.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
                qtytypeinfos.Add(new OrderQtyTypeInfo("绝对数量", 1));
                qtytypeinfos.Add(new OrderQtyTypeInfo("绝对金额", 2));
                qtytypeinfos.Add(new OrderQtyTypeInfo("期初资产比例", 15));
                qtytypeinfos.Add(new OrderQtyTypeInfo("产品期初资产比例", 16));
                qtytypeinfos.Add(new OrderQtyTypeInfo("交易组总资产比例", 17));
                qtytypeinfos.Add(new OrderQtyTypeInfo("产品总资产比例", 19));
                qtytypeinfos.Add(new OrderQtyTypeInfo("产品持仓市值占比", 22));
                if (_isHK)
                {
                    qtytypeinfos.Add(new OrderQtyTypeInfo("产品净值比例（港股通）", 21));
                }
                qtytypeinfos.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
            }
            else
            {
                qtytypeinfos.Add(new OrderQtyTypeInfo("绝对数量", 1));
                qtytypeinfos.Add(new OrderQtyTypeInfo("绝对金额", 2));
                qtytypeinfos.Add(new OrderQtyTypeInfo("交易组昨日净值比例", 8));
                qtytypeinfos.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
                qtytypeinfos.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));
                qtytypeinfos.Add(new OrderQtyTypeInfo("持仓比例", 4));
                qtytypeinfos.Add(new OrderQtyTypeInfo("可用比例", 5));
                if (IsSelectBuy)
                {
                    // Buy and sell share type 6, with a reserved amount for buy and a reserved
                    // quantity for sell, so a stored 6 resolves on either side.
                    qtytypeinfos.Add(new OrderQtyTypeInfo("预留金额", 6));
                }
                if (IsSelectSell)
                {
                    qtytypeinfos.Add(new OrderQtyTypeInfo("预留数量", 6));
                    qtytypeinfos.Add(new OrderQtyTypeInfo("期初持仓预留比例", 12));
                }
                qtytypeinfos.Add(new OrderQtyTypeInfo("期初数量比例", 7));
                qtytypeinfos.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
                qtytypeinfos.Add(new OrderQtyTypeInfo("产品净值比例", 11));
                qtytypeinfos.Add(new OrderQtyTypeInfo("期初资产比例", 15));
                qtytypeinfos.Add(new OrderQtyTypeInfo("产品期初资产比例", 16));
                qtytypeinfos.Add(new OrderQtyTypeInfo("交易组总资产比例", 17));
                qtytypeinfos.Add(new OrderQtyTypeInfo("产品总资产比例", 19));
                qtytypeinfos.Add(new OrderQtyTypeInfo("期初可用比例", 23));
                qtytypeinfos.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
            }
            // GetVaildList filters the candidates before they are published as QtyTypeInfos.
            qtytypeinfos = SystemFunctionCenter.Instance.GetVaildList(qtytypeinfos, true);
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(qtytypeinfos);
        }

        /// <summary>
        /// A suffix in every quantity-type config key, so several panels keep separate settings.
        /// With modelCount 2 in strategy mode the buy key is "BuyQtyType2Strategy".
        /// </summary>
        public int modelCount;

        protected override void OnSaveQtyTypeInfo()
        {
            // _needSave is false while SetLockQtyHelper applies a loaded value, which stops that
            // value from being written straight back.
            if (_needSave)
            {
                if (IsSelectBuy)
                {
                    ConfigCenter.Instance.SetConfigInt(_configType, "BuyQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), QtyTypeInfo.Qty_type);
                }
                else if (IsSelectSell)
                {
                    ConfigCenter.Instance.SetConfigInt(_configType, "SellQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), QtyTypeInfo.Qty_type);
                }
                else if (IsAimRatio)
                {
                    ConfigCenter.Instance.SetConfigInt(_configType, "AimRatioQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), QtyTypeInfo.Qty_type);
                }
                ConfigCenter.Instance.SaveConfig(_configType);
            }
        }

        /// <summary>
        /// In split-lock mode the lock is stored per direction. Otherwise one general lock and one
        /// general quantity type apply to every direction. The config is saved in both cases.
        /// </summary>
        protected override void OnLockQtyTypeChanged(bool value)
        {
            //分开锁定模式
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.海通定制, "IsSplitLock", false))
            {
                if (IsSelectBuy)
                {
                    ConfigCenter.Instance.SetConfigBool(_configType, "BuyLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), value);
                }
                else if (IsSelectSell)
                {
                    ConfigCenter.Instance.SetConfigBool(_configType, "SellLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), value);
                }
                else if (IsAimRatio)
                {
                    ConfigCenter.Instance.SetConfigBool(_configType, "AimRatioLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), value);
                }
            }
            else
            {
                if (_needSave)
                {
                    ConfigCenter.Instance.SetConfigInt(_configType, "GenQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), QtyTypeInfo.Qty_type);
                }
                ConfigCenter.Instance.SetConfigBool(_configType, "GenLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), value);
            }
            ConfigCenter.Instance.SaveConfig(_configType);
        }

        /// <summary>
        /// Restores the quantity type and lock for the current direction. In general mode with the
        /// lock on, the shared GenQtyType applies to every direction with Goal_Qty_type as its
        /// default. With the lock off, the per-direction type is read but the general lock key is
        /// kept.
        /// </summary>
        protected virtual void SelectAmountType()
        {
            //分开锁定模式
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.海通定制, "IsSplitLock", false))
            {
                if (IsSelectBuy)
                {
                    SetLockQtyHelper("BuyLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), "BuyQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), _localConfig.BuyAmountType);
                }
                else if (IsSelectSell)
                {
                    SetLockQtyHelper("SellLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), "SellQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), _localConfig.SellAmountType);
                }
                else if (IsAimRatio)
                {
                    SetLockQtyHelper("AimRatioLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), "AimRatioQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), _localConfig.Goal_Qty_type);
                }
            }
            else
            {
                var isLock = ConfigCenter.Instance.GetConfigBool(_configType, "GenLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), false);
                if (isLock)
                {
                    SetLockQtyHelper("GenLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), "GenQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), _localConfig.Goal_Qty_type);
                }
                else
                {
                    if (IsSelectBuy)
                    {
                        SetLockQtyHelper("GenLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), "BuyQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), _localConfig.BuyAmountType);
                    }
                    else if (IsSelectSell)
                    {
                        SetLockQtyHelper("GenLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), "SellQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), _localConfig.SellAmountType);
                    }
                    else if (IsAimRatio)
                    {
                        SetLockQtyHelper("GenLockQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), "AimRatioQtyType" + modelCount + (_isStrategy ? "Strategy" : ""), _localConfig.Goal_Qty_type);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the lock flag and quantity type with their defaults, then applies them with saving
        /// disabled. A missing type, or a stored 99, falls back to the first list entry, which is
        /// null when the list is empty.
        /// </summary>
        protected void SetLockQtyHelper(string lockStr, string valueStr, int defaultQty)
        {
            var isLock = ConfigCenter.Instance.GetConfigBool(_configType, lockStr, false);
            var qty = ConfigCenter.Instance.GetConfigInt(_configType, valueStr, defaultQty);
            _needSave = false;
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == qty);
            if (QtyTypeInfo == null || QtyTypeInfo.Qty_type == 99)
            {
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault();
            }
            IsLockQtyType = isLock;
            _needSave = true;
        }

        public virtual void SetQtyTypeInfo()
        {
            SelectAmountType();
        }

        /// <summary>
        /// Null or unchanged selections are ignored. Otherwise the volume limits and shortcut label
        /// are refreshed.
        /// </summary>
        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            base.OnQtyTypeChanged(isChanged, qtytype);
            if (qtytype == null || !isChanged)
            {
                return;
            }
            SetVolumeLimitValue(qtytype, SelectedContractCode);
            SetShortCutAttribute(qtytype);
            // Only an unlocked choice becomes the new remembered default. Any direction other than
            // buy or sell counts as target.
            if (IsSelectBuy)
            {
                if (!IsLockQtyType)
                {
                    _localConfig.BuyAmountType = QtyTypeInfo.Qty_type;
                }
            }
            else if (IsSelectSell)
            {
                if (!IsLockQtyType)
                {
                    _localConfig.SellAmountType = QtyTypeInfo.Qty_type;
                }
            }
            else
            {
                if (!IsLockQtyType)
                {
                    _localConfig.Goal_Qty_type = QtyTypeInfo.Qty_type;
                }
            }
            // The old volume belongs to the previous type, so it is reset to 0 before
            // recalculating.
            SetVolume(0);
            DoCalcQty();
        }

        /// <summary>
        /// Acts only for allocation type 10. When accounts have no assigned order, the user may
        /// deselect them; matches use PdNo, ExchGroupNo and AssetAccoNo, and only selected accounts
        /// are compared. The method returns true whether or not the user confirms.
        /// </summary>
        protected bool CheckUnSqrAcco()
        {
            if (_calcParam.AllotTypeInfo?.Qty_type == 10)
            {
                var accInfos = _calcParam.CheckUnSqrAccountsInfo(_calcParam.accounts, Dir);
                if (accInfos != null && accInfos.Count > 0)
                {
                    if (Confirm("您下单的账户存在未分配顺序账户,是否过滤后下单", "取消资产账户下单勾选确认") == true)
                    {
                        foreach (AccountItem item in _calcParam.accounts)
                        {
                            bool flag = false;
                            if (item.IsSelect)
                            {
                                flag = accInfos.Exists(o => o.PdNo == item.PdNo && o.ExchGroupNo == item.ExchGroupNo && o.AssetAccoNo == item.AssetAccoNo);
                            }
                            if (flag)
                            {
                                item.SetIsSelect(false);
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Types 1 and 2 label the shortcuts as available funds for buy or sellable quantity for
        /// sell. In target direction with those types the label is left unchanged. Every other type
        /// gets the quick-ratio label, and types 6 and 13 set IsNeedShow to "3".
        /// </summary>
        public void SetShortCutAttribute(OrderQtyTypeInfo qtytype)
        {
            if (qtytype == null)
            {
                return;
            }
            if (qtytype.Qty_type == 1 || qtytype.Qty_type == 2)
            {
                if (IsSelectBuy)
                {
                    ShortCutName = "可用资金";
                }
                else if (IsSelectSell)
                {
                    ShortCutName = "可卖数量";
                }
            }
            else
            {
                ShortCutName = "快捷比例";
            }
            if (qtytype.Qty_type == 6 || qtytype.Qty_type == 13)
            {
                IsNeedShow = "3";
            }
            else
            {
                IsNeedShow = "1";
            }
        }

        /// <summary>
        /// Only directions 1 and 2 with quantity type 1 or 2 update the label. Directions such as 5
        /// or 1001 leave it unchanged.
        /// </summary>
        public void SetShortCutAttribute(int dir)
        {
            if (QtyTypeInfo == null)
            {
                return;
            }
            switch (dir)
            {
                case 1:
                    if (QtyTypeInfo != null && (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2))
                    {
                        ShortCutName = "可用资金";
                    }
                    return;

                case 2:
                    if (QtyTypeInfo != null)
                    {
                        if (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2)
                        {
                            ShortCutName = "可卖数量";
                        }
                    }
                    return;
            }
        }

        /// <summary>
        /// Updates the price type on the existing _calcParam, or builds one if none exists yet.
        /// Types that need no typed price reset the price to 0, and recalculation is skipped while
        /// suppressed or for a null type.
        /// </summary>
        public override void OnPriceTypeChanged(bool isChanged, OrderPriceTypeInfo value)
        {
            if (isChanged)
            {

                if (_calcParam != null)
                {
                    _calcParam.PriceTypeInfo = value;
                }
                else
                {
                    GetCalcParam();
                }
                SetPriceText();
                if (!NeedPrice())
                {
                    SetPrice(0);
                }
                if ((!_notCalc) && value != null)
                    DoCalcQty();
            }
        }

        /// <summary>
        /// The clear button shows only while a code is selected. A new code refreshes the volume
        /// limits for the current quantity type and drops any shortcut selection before
        /// recalculating.
        /// </summary>
        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            base.OnStockCodeChanged(isChanged, code);
            if (isChanged)
            {
                if (_calcParam != null)
                {
                    _calcParam.Stockcode = code;
                }
                else
                {
                    GetCalcParam();
                }
                if (code == null)
                {
                    StockName = string.Empty;
                    CrossButtonVisibility = Visibility.Hidden;
                }
                else
                {
                    CrossButtonVisibility = Visibility.Visible;
                    StockName = code.Name;

                    SetVolumeLimitValue(QtyTypeInfo, code);
                }
                UnSelectedShortCuts();

                if (!_notCalc)
                    DoCalcQty();
            }
        }

        /// <summary>
        /// A volume change from typing clears the shortcuts. A change made by SetVolumByCheck keeps
        /// them because isShortCutSetVolume is set.
        /// </summary>
        public override void OnVolumeChanged(bool isChanged, double value)
        {
            base.OnVolumeChanged(isChanged, value);
            if (isChanged)
            {
                UnSelectedShortCuts();
                _oldIndex = -1;
            }
        }

        /// <summary>
        /// Assigns the backing field directly, so no change notification is raised while
        /// initialising.
        /// </summary>
        public void ViewCommandInit()
        {
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);
            _crossButtonVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// A failed validation clears the shortcuts and refocuses the code box. index must be 0–4
        /// and picks a percentage from KJQty1..5; with KJQty3 = 50 and index 2 the factor is 0.5.
        /// </summary>
        public virtual void SetVolumByCheck(int index)
        {
            if (ValidateControl())
            {
                UnSelectedShortCuts();
                ControlFocusEvent.Invoke(ControlName.StockCodeBox);
                return;
            }
            GetCalcParam();

            _oldIndex = index;
            double[] tagDenominator = { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 };
            _currentDenominator = tagDenominator[index] / 100.0;

            isShortCutSetVolume = true;

            switch (QtyTypeInfo.Qty_type)
            {
                // Ratio types take the percentage itself, so a factor of 0.5 gives Volume 50.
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

                // An absolute-quantity buy divides the funds share by the price times the HK buy
                // rate for today's yyyyMMdd date. 100000 × 0.5 / (10 × 1) gives 5000. A sell takes
                // 2000 × 0.5, giving 1000.
                case 1:
                case 31:
                    if (IsSelectBuy)
                    {
                        var hkRate = HKRateDC.Ins.GetRate(HKRateType.买均价, int.Parse(DateTime.Now.ToString("yyyyMMdd")), null, _calcParam.Stockcode.ExchangeNo, 0, _calcParam.Stockcode.CurrencyType, false);
                        if (_calcParam.AllAMT > 0)
                        {
                            Volume = AvailableAmtTotal * _currentDenominator / (_calcParam.AllAMT * hkRate);
                        }
                        else
                        {
                            Volume = AvailableAmtTotal * _currentDenominator / (_calcParam.LastPrice * hkRate);
                        }
                    }
                    else
                    {
                        Volume = AvailableQtyTotal * _currentDenominator;
                    }
                    break;

                // Absolute amount is entered in units of ten thousand. A buy of 100000 × 0.5 gives
                // 5. A sell converts held quantity to value: 2000 × 10 × 1 × 0.5 / 10000 gives 1.
                case 2:
                case 32:
                    {
                        if (IsSelectBuy)
                        {
                            //AmountTotal单位：元  Volume单位：万元
                            Volume = AvailableAmtTotal / 10000 * _currentDenominator;
                        }
                        else
                        {
                            var hkRate = HKRateDC.Ins.GetRate(HKRateType.卖均价, int.Parse(DateTime.Now.ToString("yyyyMMdd")), null, _calcParam.Stockcode.ExchangeNo, 0, _calcParam.Stockcode.CurrencyType, false);
                            if (_calcParam.AllAMT > 0.000001)
                            {
                                Volume = AvailableQtyTotal * (_calcParam.AllAMT * hkRate) * _currentDenominator / 10000;
                            }
                            else
                            {
                                Volume = AvailableQtyTotal * (_calcParam.LastPrice * hkRate) * _currentDenominator / 10000;
                            }
                        }
                        break;
                    }

                // Type 6 keeps the current volume. Unlisted types fall back to the percentage.
                case 6:
                    break;
                default:
                    Volume = 100 * _currentDenominator;
                    break;
            }
            isShortCutSetVolume = false;
        }

        /// <summary>
        /// Clears all five shortcut selections unless the volume change came from a shortcut
        /// itself.
        /// </summary>
        public virtual void UnSelectedShortCuts()
        {
            if (!isShortCutSetVolume)
            {
                IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
            }
        }

        #region 用户自定义表头

        protected void SetGridName(string GridName)
        {
            this.GridName = GridName;
        }

        ICommand customColumnsCommand;

        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // Opens the column dialog for the grid a derived class registered through SetGridName
            // and gridView.
            var vm = new GridParamDlgViewModel(GridName, gridView, null);
            ShowDialog<GridParamDlgView>(vm, null);
        }

        #endregion 用户自定义表头

        /// <summary>
        /// The base refresh only re-enables the order button. Overrides add the reload.
        /// </summary>
        public virtual void F5Refresh()
        {
            IsOrderEnable = true;
        }

        #region 导出

        /// <summary>
        /// Lazily created like CustomColumnsCommand. The export uses the same gridView.
        /// </summary>
        ICommand _exportDataCommand;

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }

        private void ExportData()
        {
            new GridViewExportHelper().Export(gridView, this);
        }

        #endregion
        protected override void LoadViewConfig(ConfigType viewConfigType)
        {
            base.LoadViewConfig(viewConfigType);
        }

        /// <summary>
        /// Setting a flag to true fires its setter and so sets Dir. Unknown values fall back to
        /// buy.
        /// </summary>
        public void SetDefaultDir(int defaultdir)
        {
            switch (defaultdir)
            {
                case 1:
                    IsSelectBuy = true;
                    IsSelectSell = false;
                    IsAimRatio = false;
                    break;

                case 2:
                    IsSelectBuy = false;
                    IsSelectSell = true;
                    IsAimRatio = false;
                    break;

                case 3:
                    IsSelectBuy = false;
                    IsSelectSell = false;
                    IsAimRatio = true;
                    break;
                default:
                    IsSelectBuy = true;
                    IsSelectSell = false;
                    IsAimRatio = false;
                    break;
            }
        }

        /// <summary>
        /// _notCalc stays true until the end so that configuration loading triggers no quantity
        /// calculation, and _loaded signals completion. The default view config type acts as "use
        /// configtype".
        /// </summary>
        public void Init(ConfigType configtype, bool isHK = false, bool isCommand = false, ConfigType viewConfigType = ConfigType.快捷键配置表)
        {
            _loaded = false;
            _notCalc = true;
            _isHK = isHK;
            _isCommand = isCommand;
            if (viewConfigType == ConfigType.快捷键配置表)
            {
                viewConfigType = configtype;
            }

            // In HK command mode the price step comes from the first HK minimum-price entry, or
            // 0.001 when there is none.
            if (_isHK && _isCommand)
            {
                var hkstep = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault();
                PriceStepValue = (hkstep == null) ? 0.001 : hkstep.step_price;
            }

            _configType = configtype;
            _viewConfigType = viewConfigType;
            LoadConfig(configtype);
            LoadViewConfig(viewConfigType);
            ShortCutKeyInit();
            ViewCommandInit();

            // TargetTypeInit reads _localConfig.TargetType, so it runs after the configuration has
            // been loaded.
            TargetTypeInit();
            PriceTypeInfosInit();

            _notCalc = false;
            _loaded = true;
        }


        /// <summary>
        /// True except while SetLockQtyHelper applies stored values. It guards OnSaveQtyTypeInfo
        /// and the general quantity-type write.
        /// </summary>
        protected bool _needSave = true;
    }
}
