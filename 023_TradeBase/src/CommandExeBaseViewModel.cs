/*
 * An abstract WPF view model base for order-entry panels. It turns user input (price, volume,
 * quantity type, allocation type, direction) into a shared CalcParam. From the OK command it hands
 * that CalcParam, with the selected account rows, to a PreOrderViewModel. The quantity type drives
 * which shortcut keys are enabled and what unit the volume is in: a type change calls
 * SetShortcutKey, which ends in SetVolumeUnit, and a stock-code change also calls SetVolumeUnit.
 * DoPreOrderOK calls GetCalcParam first, because every check after it reads _calcParam. Subclasses
 * supply Subscribe and UnSubscribe.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
namespace TradeBase
{
    /*********************************************
      * 类名：CommandExeBaseViewModel
      * 命名空间：TradeBase
      * 说明：程序化交易视图模型基类
      * 日期：2015年1月8日 
     * ********************************************/
    public abstract class CommandExeBaseViewModel : InputBaseViewModel
    {
        protected bool isLimitPrice;
        private bool _isNotNewStock = true;
        /// <summary>
        /// Enablement of three shortcut buttons, set only by SetShortcutKey from the local config
        /// flags; for quantity types other than 1 each flag is used inverted.
        /// </summary>
        private bool _KJ1IsEnabled;
        private bool _KJ2IsEnabled;
        private bool _KJ3IsEnabled;
        private string _tagCommandDir;
        private double _remainQty;
        private ICommand allQtyCommand;
        public SubscriptionToken SubscriToken;
        /// <summary>
        /// Bound used by ValidateControl; a value of zero or below switches that check off.
        /// </summary>
        protected double LimitPrice { get; set; }

        public bool KJ1IsEnabled
        {
            get { return _KJ1IsEnabled; }
            set { SetProperty(ref _KJ1IsEnabled, value, "KJ1IsEnabled"); }
        }

        public bool KJ2IsEnabled
        {
            get { return _KJ2IsEnabled; }
            set { SetProperty(ref _KJ2IsEnabled, value, "KJ2IsEnabled"); }
        }

        public bool KJ3IsEnabled
        {
            get { return _KJ3IsEnabled; }
            set { SetProperty(ref _KJ3IsEnabled, value, "KJ3IsEnabled"); }
        }

        public string TagCommandDir
        {
            get { return _tagCommandDir; }
            set
            {
                SetProperty(ref _tagCommandDir, value, "TagCommandDir");
                // The brush and style update runs through Dispatcher.Invoke, so the setter may be
                // called off the UI thread. FindResource throws if a named style is missing. Any
                // value other than the three names, null included, clears both the brush and the
                // style.
                Dispatcher.Invoke(() =>
                {
                    if (value == "buy")
                    {
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                    }
                    else if (value == "sell")
                    {
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                    }
                    else if (value == "goal")
                    {
                        BackgroundBrush = LDStyle.TargetBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("GoalButtonStyle");
                    }
                    else
                    {
                        BackgroundBrush = null;
                        ButtonStyle = null;
                    }
                });
            }
        }

        /// <summary>
        /// Must be set before the OK command runs; DoPreOrderOK keeps only rows with IsSelect true
        /// and a nonzero OrderQty.
        /// </summary>
        public List<AccountItem> StockCommandInfos { get; set; }

        public bool IsNotNewStock
        {
            get { return _isNotNewStock; }
            set { SetProperty(ref _isNotNewStock, value, "IsNotNewStock"); }
        }

        public double RemainQty
        {
            get { return _remainQty; }
            set
            {
                SetProperty(ref _remainQty, value, "RemainQty");
            }
        }

        public ICommand AllQtyCommand
        {
            get
            {
                if (allQtyCommand == null)
                    allQtyCommand = new DelegateCommand(DoSetAllQty);
                return allQtyCommand;
            }
        }

        /// <summary>
        /// For absolute quantity (type 1) the volume becomes the remaining quantity. For the ratio
        /// types it becomes 100, which SetVolumeUnit has made a percent with maximum 100, so it
        /// means the whole amount.
        /// </summary>
        private void DoSetAllQty()
        {
            if (QtyTypeInfo != null && QtyTypeInfo.Qty_type == 1)
                Volume = RemainQty;
            else
                Volume = 100;
        }

        /// <summary>
        /// Type 1 shows the allocation choice and copies the three config flags. Any other type
        /// hides allocation and inverts them; for example, ShortCutType2 = true leaves KJ2
        /// disabled. SetVolumeUnit then resets Volume to 0.
        /// </summary>
        protected void SetShortcutKey(int qtyType)
        {
            if (qtyType == 1)
            {
                IsShowAllot = true;
                KJ1IsEnabled = _localConfig.ShortCutType1;
                KJ2IsEnabled = _localConfig.ShortCutType2;
                KJ3IsEnabled = _localConfig.ShortCutType3;
            }
            else
            {
                IsShowAllot = false;
                KJ1IsEnabled = !_localConfig.ShortCutType1;
                KJ2IsEnabled = !_localConfig.ShortCutType2;
                KJ3IsEnabled = !_localConfig.ShortCutType3;
            }
            SetVolumeUnit();
        }

        /// <summary>
        /// Nothing changes while no quantity type is chosen. Absolute quantity gets integer steps:
        /// 1 with unit "手" for futures, the contract's MinUnit with StockUnit otherwise, and 100
        /// with no contract. Ratio types take 0 to 100 % in steps of 1 with two decimals. Both
        /// branches clear Volume, so a typed volume is lost on a type or code change.
        /// </summary>
        protected void SetVolumeUnit()
        {
            if (QtyTypeInfo == null)
                return;
            if (QtyTypeInfo.Qty_type == 1)
            {
                Volume = 0;
                VolumeDecimal = 0;
                VolumeMaxnum = long.MaxValue;
                VolumeStepValue = SelectedContractCode == null ? 100 : (SelectedContractCode.IsFutu ? 1 : SelectedContractCode.MinUnit);
                VolumeUnit = SelectedContractCode == null ? StockUnit : (SelectedContractCode.IsFutu ? "手" : StockUnit);
            }
            else
            {
                Volume = 0;
                VolumeStepValue = 1;
                VolumeDecimal = 2;
                VolumeMaxnum = 100;
                VolumeUnit = "%";
            }
        }

        /// <summary>
        /// Fills the reused _calcParam after the base call, overwriting its fields each time.
        /// AllAMT and IsHK are written only when a contract is selected, so without one they keep
        /// their previous values.
        /// </summary>
        public override void GetCalcParam()
        {
            base.GetCalcParam();
            if (_calcParam == null)
                _calcParam = new CalcParam();
            _calcParam.NeedPrice = NeedPrice();
            _calcParam.PriceTypeInfo = PriceTypeInfo;
            if (SelectedContractCode == null)
            {
                _calcParam.Price = 0;
                _calcParam.Stockcode = null;
            }
            else
            {
                _calcParam.Stockcode = SelectedContractCode;
                // Rounded to the view model's PriceDecimal; for example, 10.1234 with 2 decimals
                // gives 10.12.
                _calcParam.Price = Math.Round((double)Price, PriceDecimal);
                _calcParam.AllAMT = SetAllAMT();
                _calcParam.IsHK = SelectedContractCode.IsHK;
            }
            _calcParam.Dir = Dir;
            // Only for price types that take no entered price; a reference price is derived here
            // instead.
            if (!NeedPrice())
            {
                if (PriceText != "保护限价")
                {
                    // With no entered price, buy (Dir 1) takes the upper limit, sell (Dir 2) the
                    // lower limit, and any other direction the last price; _calcParam.Dir is set
                    // to the current direction above.
                    _calcParam.Price = (double)Price == 0 ? (RealTimeData == null ? 0 : (_calcParam.Dir == 1 ? RealTimeData.UpperLimitPrice : (_calcParam.Dir == 2 ? RealTimeData.LowerLimitPrice : RealTimeData.LastPrice))) : (double)Price;
                    // A zero or missing limit price falls back to the last price. For example, a
                    // buy with Price 0 and UpperLimitPrice 0 ends at LastPrice.
                    if (_calcParam.Price <= 0)
                        _calcParam.Price = RealTimeData == null ? 0 : RealTimeData.LastPrice;
                }
                else
                {
                    // For the "保护限价" price text there is no last-price fallback. A direction other
                    // than 1 or 2 keeps Price, which is 0 on this path, so the result can stay 0.
                    _calcParam.Price = (double)Price == 0 ? (RealTimeData == null ? 0 : (_calcParam.Dir == 1 ? RealTimeData.UpperLimitPrice : (_calcParam.Dir == 2 ? RealTimeData.LowerLimitPrice : (double)Price))) : (double)Price;
                }
            }       
            // An empty StockRealTime is passed instead of null when no quote is loaded.
            if (RealTimeData != null)
                _calcParam.RealTimeData = RealTimeData;
            else
                _calcParam.RealTimeData = new StockRealTime();
            _calcParam.MinOrderAmt = _localConfig.MinOrderAmt;
            _calcParam.VolumeUnit = VolumeUnit;
            // Taken from the quote, 0 without one; this differs from the view-model PriceDecimal
            // used for rounding above.
            _calcParam.PriceDecimal = RealTimeData == null ? 0 : RealTimeData.PriceDecimal;
            _calcParam.QtyTypeInfo = QtyTypeInfo;
            _calcParam.Volume = (double)Volume;
            _calcParam.AllotTypeInfo = AllotTypeInfo;
            _calcParam.LastPrice = _lastPrice;
            _calcParam.IsCommand = false;
            _calcParam.EnableFalseType = _localConfig.EnableFalseType;
            _calcParam.EnableRatio = _localConfig.EnableRatio;
            _calcParam.IsEnableRatioDistribute = _localConfig.IsEnableRatioDistribute;
            _calcParam.BondBaseCode = SelectStockBaseInfo;
            _calcParam.LocalConfig = _localConfig;
            _calcParam.PriceText = PriceText;
        }

        /// <summary>
        /// The quantity types are coded 1 to 3. The one matching the config's BuyAmountType is
        /// selected; with no config or no match, the first (absolute quantity) is used.
        /// </summary>
        protected override void QtyTypeInfosInit()
        {
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
            QtyTypeInfos.Add(new OrderQtyTypeInfo("绝对数量", 1));
            QtyTypeInfos.Add(new OrderQtyTypeInfo("总量比例", 2));
            QtyTypeInfos.Add(new OrderQtyTypeInfo("未完成比例", 3));
            if (_localConfig != null)
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault(q => q.Qty_type == _localConfig.BuyAmountType);
            if (QtyTypeInfo == null)
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault();
        }

        /// <summary>
        /// Adds to the existing AllotTypeInfos instead of creating a new collection. The selection
        /// follows Allot_Qty_type from the config, with the first entry as fallback.
        /// </summary>
        protected override void AllotTypeInfosInit()
        {
            AllotTypeInfos.Add(new OrderQtyTypeInfo("未完成比例", 1));
            AllotTypeInfos.Add(new OrderQtyTypeInfo("总量比例", 2));
            AllotTypeInfos.Add(new OrderQtyTypeInfo("平均分配", 3));
            if (_localConfig != null)
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(a => a.Qty_type == _localConfig.Allot_Qty_type);
            if (AllotTypeInfo == null)
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
        }

        protected override void QtyTypeSetAllocationType(OrderQtyTypeInfo qtytype)
        {
        }

        public override void OnPriceChanged(bool isChanged, double value)
        {
            base.OnPriceChanged(isChanged, value);   
        }

        /// <summary>
        /// The step and unit depend on the new contract's IsFutu and MinUnit, so they are
        /// recomputed, which also clears Volume. A null code leaves StockName unchanged.
        /// </summary>
        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            base.OnStockCodeChanged(isChanged, code);
            SetVolumeUnit();
            if (code != null)
                StockName = code.Name;
        }

        /// <summary>
        /// Shortcut keys are recomputed only on a real change to a non-null type.
        /// </summary>
        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            base.OnQtyTypeChanged(isChanged, qtytype);
            if (isChanged && qtytype != null)
                SetShortcutKey(qtytype.Qty_type);
        }

        /// <summary>
        /// Returns true when the input is invalid, and DoPreOrderOK stops on true. Directions 1 and
        /// 3 may not exceed LimitPrice; directions 2, 4 and 31 may not fall below it. For example,
        /// direction 1 with LimitPrice 10 and Price 10.5 alerts and returns true. Any direction not
        /// listed goes straight to the base check.
        /// </summary>
        public override bool ValidateControl()
        {
            if (Dir == 1 || Dir == 3)
            {
                if (Price > LimitPrice && LimitPrice > 0)
                {
                    Alert("买入" + PriceText + "超过限价！" + LimitPrice);
                    LogHelper.Logger.Error("输入的价格为：" + Price + "限价为：" + LimitPrice);
                    return true;
                }
            }

            if (Dir == 2 || Dir == 4 || Dir == 31)
            {
                if (Price < LimitPrice && LimitPrice > 0)
                {
                    Alert("卖出" + PriceText + "低于限价！" + LimitPrice);
                    LogHelper.Logger.Error("输入的价格为：" + Price + "限价为：" + LimitPrice);
                    return true;
                }
            }
            return base.ValidateControl();
        }

        #region 下达条件单
        /// <summary>
        /// One instance per view model; it receives the built parameters and the chosen account
        /// rows.
        /// </summary>
        private PreOrderViewModel _preOrderViewModel = new PreOrderViewModel();
        ICommand _okPreOrderCommand;
        public ICommand OKPreOrderCommand
        {
            get
            {
                if (_okPreOrderCommand == null)
                {
                    // The Telerik DelegateCommand passes the command parameter to the handler,
                    // which uses it as the text box to refocus.
                    _okPreOrderCommand = new Telerik.Windows.Controls.DelegateCommand(DoPreOrderOK);
                }
                return _okPreOrderCommand;
            }
        }
        /// <summary>
        /// The steps are ordered: build parameters, check permission, check price, check volume,
        /// validate, then submit. The price test treats anything below 0.000001 as empty, but only
        /// when the price type needs a price. A zero volume is accepted only for Direction.TARGET.
        /// </summary>
        private void DoPreOrderOK(object obj)
        {
            this.GetCalcParam();

            if (!WELVAVEX.Client.Commom.ConfigDataCenter.IsPreOrder)
            {
                this.Alert("当前没有下达条件单的权限，请联系管理员开启！");
                return;
            }
            if (this.Price < 0.000001 && this.NeedPrice())
            {
                this.Alert("请输入" + this._calcParam.PriceText + "！");
                return;
            }
            if (this._calcParam.Volume == 0 && this._calcParam.Dir != Direction.TARGET)
            {
                this.Alert("请输入数量参数！");
                return;
            }
            if (this.ValidateControl() == true)
            {
                // Focus returns to the text box passed as the command parameter, so the user can
                // correct the value.
                if (obj != null)
                {
                    (obj as Telerik.Windows.Controls.RadWatermarkTextBox).Focus();
                }
                return;
            }

            // Only selected rows with a nonzero OrderQty are submitted with the parameters.
            _preOrderViewModel.DoPreOrderOK(obj, this._calcParam, StockCommandInfos.Where(p => p.IsSelect && p.OrderQty != 0).ToList());
        }
        #endregion

        protected abstract void Subscribe();
        protected abstract void UnSubscribe();
    }
}
