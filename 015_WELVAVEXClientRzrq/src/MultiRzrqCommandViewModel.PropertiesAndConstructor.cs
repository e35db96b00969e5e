/*
 * Holds the bindable state of a multi-account Rzrq command window and turns a shortcut percentage
 * into an order Volume. SetVolumByCheck sums the selected accounts' free margin, available funds
 * and available quantities at a price it derives, then picks a formula by QtyTypeInfo.Qty_type.
 * The ischeckbtnchange and resetcalc flags stop the Volume setter from clearing the shortcut
 * toggles while that assignment runs. Property setters raise change notification and may start
 * DoChangeAsync, DoCalcQty or write lock choices into the shared template st. The constructor
 * subscribes to aggregator and data-center events, and grid filtering deselects accounts the
 * filter hides.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.CommandCommon;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom.Enums;
using Telerik.Windows.Controls;
using TradeBase;
using WELVAVEX.ClientPlugin;
using System.Xml.Serialization;
using WELVAVEX.Client.GridViewPlugin;
using Telerik.Windows.Controls.GridView;
using System.Collections.Concurrent;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqCommandViewModel : LDWindowViewModel, Commom.Interface.IQuotaCallBack
    {
        #region PublicMethod
        /// <summary>
        /// 根据快捷选项设置委托数量
        /// </summary>
        /// <param name="index">快捷按钮序号</param>
        /// <param name="resetcalc">重置计算</param>
        public void SetVolumByCheck(int index, bool resetcalc = false)
        {
            // When ValidateControl returns true, no quantity is computed: all five shortcut
            // toggles are cleared and focus goes back to the stock code box.
            if (ValidateControl())
            {
                this.IsSelectKJQ1 = this.IsSelectKJQ2 = this.IsSelectKJQ3 = this.IsSelectKJQ4 = this.IsSelectKJQ5 = false;
                this.ControlFocusEvent(StockCodeBox);
                return;
            }
            // index selects one of the five shortcut percentages, so it must be 0 to 4 or the
            // array access throws. For example, KJQty3 = 33 gives CurrentDenominator 0.33.
            double[] qtys = new double[] { this.KJQty1, this.KJQty2, this.KJQty3, this.KJQty4, this.KJQty5 };
            this.CurrentDenominator = qtys[index] / 100.0;

            // These totals are summed with += below, so they must start at zero on each click or
            // earlier results would be added in again.
            TotalQtyForShortCut = 0;
            TotalQtyForShortCutReal = 0;
            TotalAmtForShortCut = 0;
            TotalQtyForRZRQ = 0;
            TotalAmtForRZRQ = 0;
            myDispatachInvoke(() =>
            {
                // This snapshot is used to find each selected account's entry by AssetAccoNo,
                // Product_No and Exch_group_No for the pre-frozen adjustment.
                var ls_ACCOUNT = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
                foreach (var item in Accounts)
                {
                    if (item.IsSelect)
                    {
                        // If Price is 0, buys use LastPrice raised by the account's
                        // Comm_No_Limit_Price_Ratio, rounded to the contract precision and capped
                        // at UpPrice. Sells use it lowered and floored at DownPrice. For example,
                        // LastPrice 10.00, ratio 0.02, precision 2 and UpPrice 11 give min(10.20,
                        // 11) = 10.20. With no direction selected, calcPrice stays 0.
                        double calcPrice = 0;
                        if (IsSelectBuy || IsCollateralSelectBuy)
                        {
                            calcPrice = Price == 0 ? Math.Min(Math.Round(LastPrice * (1 + item.Comm_No_Limit_Price_Ratio), SelectedContractCode.Precision), UpPrice) : Price.Value;
                        }
                        else if (IsSelectSell || IsCollateralSelectSell)
                        {
                            calcPrice = Price == 0 ? Math.Max(Math.Round(LastPrice * (1 - item.Comm_No_Limit_Price_Ratio), SelectedContractCode.Precision), DownPrice) : Price.Value;
                        }
                        // A price below 1e-06 skips the divisions, which avoids dividing by zero.
                        // That account's FreeMargin is still added to TotalAmtForRZRQ afterwards.
                        if (!(calcPrice < 1e-06))
                        {
                            // Quantity that the margin supports: FreeMargin 100000,
                            // MarginLevelValue 0.5 and price 10 give 100000 / 0.5 / 10 = 20000.
                            TotalQtyForRZRQ += item.FreeMargin / MarginLevelValue(item) / calcPrice;
                            // TotalQtyForShortCut turns available funds into a quantity by
                            // dividing by the price. The next line goes the other way and turns an
                            // available quantity into an amount.
                            TotalQtyForShortCut += item.AvailableCommand / calcPrice;
                            TotalAmtForShortCut += item.Command_available_qty * calcPrice;
                            var tb = ls_ACCOUNT.FirstOrDefault(o => o.AssetAccoNo == item.AssetAccoNo && o.Product_No == item.Product_No && o.Exch_group_No == item.Exch_group_No);
                            // Accounts with no matching data-center entry add nothing to
                            // TotalQtyForShortCutReal. Matched ones use available funds less
                            // pre-frozen plus pre-unfrozen amounts.
                            if (tb != null)
                                TotalQtyForShortCutReal += (tb.AvailableCommand - tb.Pre_Frozen_amt + tb.Pre_UnFrozen_amt) / calcPrice;
                        }
                        TotalAmtForRZRQ += item.FreeMargin;
                    }
                }
                LogHelper.Logger.Debug("融资融券指令快捷数量计算,数量" + TotalQtyForShortCut + "金额担保买入可用" + TotalQtyForShortCutReal + "金额" + TotalAmtForShortCut + "可融数量" + TotalQtyForRZRQ + "可用保证金" + TotalAmtForRZRQ + "方向" + traderdir);
                // Both flags are set before Volume is assigned, so the Volume setter keeps the
                // chosen shortcut toggle selected. They are cleared again after the switch.
                ischeckbtnchange = true;
                this.resetcalc = resetcalc;
                // Qty_type codes not listed in any case leave Volume unchanged. Only the
                // percentage has been stored in that case.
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
                        // For these codes Volume is the percentage itself: 33% gives 100 × 0.33 =
                        // 33.
                        Volume = 100 * CurrentDenominator;
                        break;
                    case 1:
                    case 31:
                        // Codes 1 and 31 turn a quantity total into a Volume. Which total is used
                        // depends on traderdir and then on the selected direction.
                        if (traderdir == 5 || traderdir == 6)
                        {
                            Volume = TotalQtyForRZRQ * CurrentDenominator;
                        }
                        else if (traderdir == 1)
                        {
                            // With VolumeDecimal 0 the value is floored first, because the Volume
                            // setter would otherwise round up. For example, 1234.7 becomes 1234
                            // here instead of 1235.
                            Volume = VolumeDecimal == 0 ? Math.Floor(TotalQtyForShortCutReal * CurrentDenominator) : TotalQtyForShortCutReal * CurrentDenominator;
                        }
                        else if (isSelectBuy || IsCollateralSelectBuy)
                        {
                            Volume = TotalQtyForShortCut * CurrentDenominator;
                        }
                        else
                        {
                            // The remaining case sums Command_available_qty over the selected
                            // accounts, stores it in TotalAvailableQty and scales it by the
                            // percentage.
                            TotalAvailableQty = Accounts.Where(p => p.IsSelect).Sum(o => o.Command_available_qty);
                            Volume = TotalAvailableQty * CurrentDenominator;
                            LogHelper.Logger.Debug("融资融券交易快捷数量计算,可用数量" + TotalAvailableQty);
                        }
                        break;
                    case 2:
                    case 32:
                        // Codes 2 and 32 produce an amount divided by 10000. Here the price is
                        // LastPrice without the per-account ratio, capped or floored by UpPrice or
                        // DownPrice.
                        if (traderdir == 5 || traderdir == 6)
                        {
                            double acc = 0;
                            if (isSelectBuy || IsCollateralSelectBuy)
                            {
                                acc = Price == 0 ? Math.Min(Math.Round(LastPrice, SelectedContractCode.Precision), UpPrice) : Price.Value;
                            }
                            else if (isSelectSell || IsCollateralSelectSell)
                            {
                                acc = Price == 0 ? Math.Max(Math.Round(LastPrice, SelectedContractCode.Precision), DownPrice) : Price.Value;
                            }
                            // For example, TotalQtyForRZRQ 20000, 50% and acc 10 give 20000 × 0.5
                            // × 10 / 10000 = 10. If no direction is selected, acc stays 0 and so
                            // does Volume.
                            Volume = TotalQtyForRZRQ * CurrentDenominator * acc / 10000;
                            LogHelper.Logger.Debug("融资融券交易快捷数量计算,计算价格" + acc);
                        }
                        else if (isSelectBuy || IsCollateralSelectBuy || traderdir == 1)
                        {
                            TotalAvailableAmt = Accounts.Where(p => p.IsSelect).Sum(o => o.AvailableCommand);
                            // For example, TotalAvailableAmt 500000 at 50% gives 500000 × 0.5 /
                            // 10000 = 25.
                            Volume = TotalAvailableAmt * CurrentDenominator / 10000;
                            LogHelper.Logger.Debug("融资融券交易快捷数量计算,可用总资金" + TotalAvailableAmt);
                        }
                        else
                        {
                            Volume = TotalAmtForShortCut * CurrentDenominator / 10000;
                        }
                        break;
                    case 14:
                        // Code 14 scales the summed free margin of all selected accounts,
                        // including those skipped for a zero price. For example, 200000 at 25%
                        // gives 5.
                        Volume = TotalAmtForRZRQ * CurrentDenominator / 10000;
                        break;
                }
                // Once these flags are cleared, any later Volume change made by hand deselects the
                // shortcut toggles again.
                ischeckbtnchange = false;
                this.resetcalc = false;
            });

        }

        /// <summary>
        /// 按买卖方向切换快捷数量比例
        /// </summary>
        private void ChangeKJQ()
        {
            // This runs only when is_Diff_Dir is configured. Buys read shortcut_value1–5 and sells
            // read shortcut_value6–10, each defaulting to 20, 25, 33, 50 and 100 and rounded to
            // KJQtyDec places. With no direction selected, the percentages stay as they are but
            // the labels are still rebuilt.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_Diff_Dir", false))
            {
                if (IsCollateralSelectBuy || IsSelectBuy)
                {
                    KJQty1 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value1", 20), KJQtyDec);
                    KJQty2 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value2", 25), KJQtyDec);
                    KJQty3 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value3", 33), KJQtyDec);
                    KJQty4 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value4", 50), KJQtyDec);
                    KJQty5 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value5", 100), KJQtyDec);
                }
                else if (IsCollateralSelectSell || IsSelectSell)
                {
                    KJQty1 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value6", 20), KJQtyDec);
                    KJQty2 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value7", 25), KJQtyDec);
                    KJQty3 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value8", 33), KJQtyDec);
                    KJQty4 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value9", 50), KJQtyDec);
                    KJQty5 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value10", 100), KJQtyDec);
                }
                // Labels show the rounded percentage with a percent sign, for example 33 becomes
                // "33%".
                KJQty1_Content = Math.Round(KJQty1, KJQtyDec) + "%";
                KJQty2_Content = Math.Round(KJQty2, KJQtyDec) + "%";
                KJQty3_Content = Math.Round(KJQty3, KJQtyDec) + "%";
                KJQty4_Content = Math.Round(KJQty4, KJQtyDec) + "%";
                KJQty5_Content = Math.Round(KJQty5, KJQtyDec) + "%";
            }
        }
        #endregion

        #region PrivateValue
        /// <summary>
        /// Fraction from the last shortcut used (percentage / 100). SetVolumByCheck multiplies
        /// every total by it.
        /// </summary>
        private double CurrentDenominator = 1;

        private double? price = 0;
        private double priceStepValue = 0.01;
        private int priceDecimal = 2;
        private ObservableCollection<AccountGroupInfoModel> accountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
        public List<Account> RealAccounts = new List<Account>();

        private ObservableCollection<OrderQtyTypeInfo> qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private ObservableCollection<OrderQtyTypeInfo> _baseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private string _bsModelType = string.Empty;
        public bool iskjq = true;

        /// <summary>
        /// Decimal places used when rounding the shortcut percentages and their labels.
        /// </summary>
        private int KJQtyDec = 1;

        /// <summary>
        /// Volume starts at 100 and moves in steps of 100.
        /// </summary>
        private double? volume = 100;
        private double volumeStepValue = 100;
        private ObservableCollection<OrderQtyTypeInfo> allotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// Read once from ConfigDataCenter.IsCommandNeedTrader when the instance is created. It can
        /// be changed later only through IsOperatorVisiable.
        /// </summary>
        private Visibility isOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        private double? totalOrderQty = 0;

        /// <summary>
        /// 默认今日有效
        /// </summary>
        private bool _BlockIsChecked = true;

        /// <summary>
        /// Control name passed to ControlFocusEvent when focus must go back to the stock code
        /// input.
        /// </summary>
        private string StockCodeBox = "RadAutoCompleteBoxStock";
        #endregion

        #region Property
        #region MultiCommandViewModelProperty

        /// <summary>
        /// Raised with a control name to move focus. It is invoked without a null check, so a
        /// handler must be attached before SetVolumByCheck's validation path or the group-expand
        /// command runs.
        /// </summary>
        public event ControlFocusHandler ControlFocusEvent;

        #endregion

        #region ControlProperty

        /// <summary>
        /// A null value becomes 0, and every value is rounded to VolumeDecimal. A change made
        /// outside a shortcut calculation clears the shortcut toggles. DoChangeAsync runs on every
        /// set, even when the value is unchanged.
        /// </summary>
        public double? Volume
        {
            get
            {
                return volume;
            }
            set
            {
                if (value == null)
                    value = (Int64)0;

                value = Math.Round((double)value, this.VolumeDecimal);
                if (this.SetProperty(ref volume, value, nameof(Volume)) || resetcalc)
                {
                    if (this.ischeckbtnchange == false && !resetcalc)
                        this.IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
                }

                DoChangeAsync();
            }
        }

        /// <summary>
        /// 获取和设置报单数量最大值
        /// </summary>
        public Nullable<Int64> VolumeMaxnum
        {
            get { return volumeMaxnum; }
            set { this.SetProperty(ref volumeMaxnum, value, nameof(VolumeMaxnum)); }
        }

        /// <summary>
        /// 数量标签显示文字
        /// </summary>
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set { this.SetProperty(ref volumeUnit, value, nameof(VolumeUnit)); }
        }

        /// <summary>
        /// 获取和设置报单数量步长
        /// </summary>
        public double VolumeStepValue
        {
            get { return volumeStepValue; }
            set { this.SetProperty(ref volumeStepValue, value, nameof(VolumeStepValue)); }
        }

        public int VolumeDecimal
        {
            get { return volumeDecimal; }
            set { this.SetProperty(ref volumeDecimal, value, nameof(VolumeDecimal)); }
        }

        /// <summary>
        /// 获取和设置是否显示下达方式
        /// </summary>
        public bool IsShowAllot
        {
            get { return isShowAllot; }
            set { this.SetProperty(ref isShowAllot, value, nameof(IsShowAllot)); }
        }

        /// <summary>
        /// 获取和设置下达方式类型信息
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> AllotTypeInfos
        {
            get { return allotTypeInfos; }
            set { this.SetProperty(ref allotTypeInfos, value, nameof(AllotTypeInfos)); }
        }

        /// <summary>
        /// 获取和设置下达方式
        /// </summary>
        public OrderQtyTypeInfo AllotTypeInfo
        {
            get { return allotTypeInfo; }
            set
            {
                // DoChangeAsync is started only while the allot selector is shown. Otherwise the
                // value is just stored.
                this.SetProperty(ref allotTypeInfo, value, nameof(AllotTypeInfo));

                if (IsShowAllot)
                {
                    DoChangeAsync();
                }
            }
        }

        /// <summary>
        /// 获取和设置下达方式是否锁定
        /// </summary>
        public bool IsLockAllot
        {
            get { return isLockAllot; }
            set
            {
                // Writes to the template st only after loading. Locking stores the current
                // Qty_type, but only if AllotTypeInfo is not null, and unlocking stores 0.
                this.SetProperty(ref isLockAllot, value, nameof(IsLockAllot));
                if (isLoaded)
                {
                    if (value)
                    {
                        if (AllotTypeInfo != null)
                        {
                            st.LockAllot_Qty_type = AllotTypeInfo.Qty_type;
                        }
                    }
                    else
                    {
                        st.LockAllot_Qty_type = 0;
                    }
                }
            }
        }

        /// <summary>
        /// 是否有交易员委托
        /// </summary>
        public Visibility IsOperatorVisiable
        {
            get { return isOperatorVisiable; }
            set { this.SetProperty(ref isOperatorVisiable, value, nameof(IsOperatorVisiable)); }
        }

        /// <summary>
        /// 交易员信息
        /// </summary>
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set { this.SetProperty(ref operatorInfos, value, nameof(OperatorInfos)); }
        }

        /// <summary>
        /// 当前交易员信息
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set
            {
                // A non-null operator reloads the accounts for that operator's number and
                // recalculates with DoCalcQty(true). Setting null only stores it.
                this.SetProperty(ref _operatorInfo, value, nameof(OperatorInfo));
                if (value != null)
                {
                    SetAccounts(value.OperatorNo.ToString());
                    DoCalcQty(true);
                }
            }
        }

        public bool IsLockOperator
        {
            get { return _IsLockOperator; }
            set
            {
                // The operator number is written to st only when locking with an operator
                // selected. Unlocking leaves st.OperatorNo as it was.
                this.SetProperty(ref _IsLockOperator, value, nameof(IsLockOperator));
                if (value && OperatorInfo != null)
                {
                    st.OperatorNo = OperatorInfo != null ? OperatorInfo.OperatorNo : 0;
                }
            }
        }

        /// <summary>
        /// 通用委托时间截止
        /// </summary>
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set
            {
                this.SetProperty(ref commandEndDate, value, nameof(CommandEndDate));
            }
        }

        public string RemarkInfo
        {
            get { return _remarkInfo; }
            set
            {
                // A remark longer than 50 characters is still kept. Only an error message is
                // logged.
                if (this.SetProperty(ref _remarkInfo, value, nameof(RemarkInfo)))
                {
                    if (!string.IsNullOrWhiteSpace(value) && value.Length > 50)
                        WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage("备注字段已输入超过50个字符，请注意");
                }
            }
        }

        public Telerik.Windows.Controls.InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { this.SetProperty(ref timeInputMode, value, nameof(TimeInputMode)); }
        }

        public ObservableCollection<DateTime> BlackoutDates
        {
            get
            {
                // While the field is null, each read returns a new empty collection that is not
                // stored, so separate reads get separate instances.
                if (blackoutDates == null)
                {
                    return new ObservableCollection<DateTime>();
                }
                return blackoutDates;
            }
            set
            {
                this.SetProperty(ref blackoutDates, value, nameof(BlackoutDates));
            }
        }

        public Style ButtonStyle
        {
            get
            {
                return _ButtonStyle;
            }

            set
            {
                this.SetProperty(ref _ButtonStyle, value, nameof(this.ButtonStyle));
            }
        }

        public bool? IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                if (isAllSelected != value)
                {
                    this.SetProperty(ref isAllSelected, value, nameof(IsAllSelected));
                }
            }
        }
        #endregion
        public int TotalAccountCount
        {
            get { return totalAccountCount; }
            set
            {
                if (totalAccountCount != value)
                {
                    this.SetProperty(ref totalAccountCount, value, nameof(TotalAccountCount));
                }
            }
        }

        public Nullable<double> TotalOrderQty
        {
            get { return totalOrderQty; }
            set
            {
                // Null is stored as 0, so bindings always see a number.
                if (value == null) value = 0.00;
                this.SetProperty(ref totalOrderQty, value, nameof(TotalOrderQty));
            }
        }

        public bool ListIsChecked
        {
            get { return _ListIsChecked; }
            set
            {
                this.SetProperty(ref _ListIsChecked, value, nameof(this.ListIsChecked));
            }
        }

        /// <summary>
        /// 默认今日有效
        /// </summary>
        public bool BlockIsChecked
        {
            get { return _BlockIsChecked; }
            set
            {
                this.SetProperty(ref _BlockIsChecked, value, nameof(this.BlockIsChecked));
            }
        }

        /// <summary>
        /// 资金账号切换
        /// </summary>
        public bool IsAssetChange
        {
            get { return _isAssetChange; }
            set { this.SetProperty(ref _isAssetChange, value, nameof(this.IsAssetChange)); }
        }

        public ObservableCollection<Account> AllAccounts { get; set; }

        public ObservableCollection<Account> Accounts
        {
            get
            {
                // Created on first read and kept, so Accounts never returns null.
                if (accounts == null)
                {
                    accounts = new ObservableCollection<Account>();
                }
                return accounts;
            }
            set
            {
                this.SetProperty(ref accounts, value, "Accounts");
            }
        }

        /// <summary>
        /// Template model shared with StrategyParamModel through the constructor and updated by the
        /// allot and operator lock setters.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.Rzrq;

        /// <summary>
        /// Client type passed to StrategyParamModel when it is created.
        /// </summary>
        ClientType ThisClientType = ClientType.CollateObligaCommandWindow; //记录窗口的用途，方便设置账户属性，
        #endregion
        #region Constructor
        public MultiRzrqCommandViewModel()
        {
            // isLoaded starts false, so the lock setters do not write to st while the initial
            // values are being set.
            isLoaded = false;
            // Handlers for stop-work, account sorting and a double-clicked stock position arrive
            // through the Prism event aggregator.
            base.EventAggregator.GetEvent<PubSubEvent<Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);
            base.EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Subscribe(SortAccounts);

            base.EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Subscribe(DoUpdateBySelectedPosition);

            ///初始化指令
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);

            crossButtonVisibility = Visibility.Hidden;
            this.AllAccounts = new ObservableCollection<Account>();
            // From here on, updates to accounts, positions, query results, available margin and
            // position liability in the shared data centers are routed to this instance's
            // handlers.
            WELVAVEX.Client.DataCenter.AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += new Action<WELVAVEX.Client.DataCenter.AccountModel>(this.InAccountDataCenter_OnAccountUpdated);
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += new Action<string, List<StockPositionInfoModel>>(this.InStockTradingDataCenter_OnPositionRecevied);
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += new Action<StockPositionInfoModel>(this.InStockTradingDataCenter_OnPositionUpdated);
            WELVAVEX.Client.DataCenter.AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated += new Action<WELVAVEX.Client.Commom.Enums.ClientType, WELVAVEX.Client.DataCenter.AccountModel, bool, string>(this.InAccountDataCenter_OnAccountForQueryUpdated);
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionForQueryUpdate += new Action<WELVAVEX.Client.Commom.Enums.ClientType, WELVAVEX.Client.DataCenter.StockPositionInfoModel, bool, string>(this.InStockTradingDataCenter_OnStockPositionForQueryUpdate);
            WELVAVEX.Client.DataCenter.AccountDataCenterManager.Instance.InStockAccountDataCenter.OnCalcAccountForQueryUpdated += new Action<WELVAVEX.Client.Commom.Enums.ClientType, System.Collections.Generic.List<WELVAVEX.Client.DataCenter.AccountModel>, bool, string>(this.InStockAccountDataCenter_OnAllAccountForQueryUpdated);
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnCalcStockPositionForQueryUpdate += new Action<WELVAVEX.Client.Commom.Enums.ClientType, System.Collections.Generic.List<WELVAVEX.Client.DataCenter.StockPositionInfoModel>, bool, string>(this.InStockTradingDataCenter_OnCalcStockPositionForQueryUpdate);
            WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate += new Action<List<WELVAVEX.Client.DataCenter.RzrqAvailableMarginChange>>(AvailableMarginHelper_AvailableMarginUpdate);
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += new Action<List<WELVAVEX.Client.DataCenter.RzrqPosiLiabilityInfoModel>>(this.InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied);
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += new Action<WELVAVEX.Client.DataCenter.RzrqPosiLiabilityInfoModel>(this.InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate);
            string initdate = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();

            // The operator's InitDate is read as digits: year from the first four, month from the
            // next two and day from the two after, with the time set to 15:00:00. Fewer than eight
            // characters make Substring throw, and non-digits make Int32.Parse throw.
            commandEndDate = new DateTime(Int32.Parse(initdate.Substring(0, 4)), Int32.Parse(initdate.Substring(4, 2)), Int32.Parse(initdate.Substring(6, 2)), 15, 0, 0);
            GroupDownExpandCommand = new DelegateCommand<object>(OnGroupDownExpandCommandExecuted);

            // st is already set by its field initializer here, so StrategyParamModel receives the
            // same instance that the lock setters later update.
            StrategyParamModel = new StrategyParamModel(st, false, (int)MyKeyCode.Rzrq, ThisClientType);
            StrategyParamModel.IsInveRemarkInfoVisibility = false;
            StrategyParamModel.CanDoArithmeticCommand();
        }

        #region GroupAccount
        private void OnGroupDownExpandCommandExecuted(object obj)
        {
            // Clears the selected account group and then moves focus to "cbxAccount" through
            // ControlFocusEvent.
            AccountGroupInfo = null;
            this.ControlFocusEvent("cbxAccount");
        }
        #endregion
        private bool _needSave = true;

        #endregion

        #region Error

        string ErrorMsg = "";

        #endregion

        #region Method
        public Microsoft.Practices.Prism.Commands.DelegateCommand<object> GroupDownExpandCommand { get; private set; }

        private bool autoPrice = true;

        /// <summary>
        /// Rebuilt on every read from gridView.Items, which are the rows that pass the grid filter.
        /// It is empty when there is no grid or no rows, and each item is cast to Account.
        /// </summary>
        public List<Account> FiliterAccounts
        {
            get
            {
                List<Account> ret = new List<Account>();
                if (gridView != null && gridView.Items != null && gridView.Items.Count > 0)
                {
                    foreach (var acc in gridView.Items)
                    {
                        ret.Add((Account)acc);
                    }
                }
                return ret;
            }
        }

        public List<Account> SelectedInfos
        {
            get
            {
                // Selected accounts among the visible rows only, so rows hidden by the filter are
                // left out.
                return FiliterAccounts.Where(o => o.IsSelect).ToList();
            }
        }

        public void SubViewingInfos()
        {
            // Subscribe and unsubscribe must be called in pairs. Each extra subscription runs
            // GridView_Filtered one more time per filter change.
            gridView.Filtered += GridView_Filtered;

        }

        public void UnSubViewingInfos()
        {
            gridView.Filtered -= GridView_Filtered;

        }

        private void GridView_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            // Selected accounts hidden by the new filter are deselected only when at least one row
            // is still visible. A filter that hides every row deselects nothing. The select-all
            // box and quantities are then recalculated in both cases.
            if (FiliterAccounts != null && FiliterAccounts.Count > 0)
            {
                foreach (var selectaccount in Accounts)
                {
                    if (!(FiliterAccounts.Contains(selectaccount)))
                    {
                        selectaccount.SetIsSelect(false);
                    }
                }
            }
            ReSetAllCheckBox();
            DoCalcQty(true);
        }

        #endregion
    }
}
