/*
 * View-model state for a margin-trading order entry window, spread across a partial class. Four
 * direction flags (buy, sell, collateral buy, collateral sell) and two mode flags (IsRZRQChecked,
 * IsHKHQChecked) exclude each other through their setters. Each selection restyles the window,
 * reinitialises quantity types, chooses the shortcut label and writes an operation code into every
 * account's Direction. Selecting a contract pulls each account's margin debt and available
 * position from the trading data center. It then resolves margin levels through a chain of
 * fallback lookups, requests a quotation and may log a non-underlying warning. Setting Price snaps
 * it to the price step and triggers a recalculation through DoChangeAsync.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventObjs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Info;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Util;
using System.Runtime.CompilerServices;
using E_OrderStatus = WELVAVEX.Client.Contract.E_OrderStatus;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using System.Threading;
using System.Windows.Controls;
using WELVAVEX.Client.Rzrq;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using TradeBase;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资融券主下单
    /// </summary>
    public partial class MultiRzrqCommandViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region 初始化
        /// <summary>
        /// Backing field for the strategy parameter model; the SelectedContractCode setter calls
        /// into it without a null check, so it must be assigned before any non-null contract is
        /// selected.
        /// </summary>
        private StrategyParamModel _StrategyParamModel;
        /// <summary>
        /// 策略额外参数模型
        /// </summary>
        public StrategyParamModel StrategyParamModel
        {
            get
            {
                return _StrategyParamModel;
            }
            set
            {
                SetProperty(ref _StrategyParamModel, value, "StrategyParamModel");
            }
        }

        private StockRealTime _RealTimeData;

        public StockRealTime RealTimeData
        {
            get { return _RealTimeData; }
            set
            {
                // A reference comparison, so assigning an equal but distinct snapshot object still
                // raises the property change.
                if (_RealTimeData != value)
                {
                    SetProperty(ref _RealTimeData, value, "RealTimeData");
                }
            }
        }

        /// <summary>
        /// Holds a style taken from LDStyle; the direction setters switch it to the buy or sell
        /// border style together with ButtonStyle.
        /// </summary>
        private Style backgroundBrush;
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set
            {
                SetProperty(ref backgroundBrush, value, "BackgroundBrush");
            }
        }

        private bool _IsRZRQChecked;
        /// <summary>
        /// 融资融券
        /// </summary>
        public bool IsRZRQChecked
        {
            get { return _IsRZRQChecked; }
            set
            {
                // Only a true value triggers the work below; setting false just stores it and
                // leaves labels, quantity types and account directions untouched.
                SetProperty(ref _IsRZRQChecked, value, "IsRZRQChecked");
                if (value)
                {
                    // Clearing the other mode keeps the two mode flags mutually exclusive; the
                    // false assignment skips that setter's true-branch, so the two setters do not
                    // recurse.
                    IsHKHQChecked = false;
                    BuyDirText = "融资买入";
                    SellDirText = "融券卖出";
                    QtyInfosInit();
                    SelectAmountType();
                    // The shortcut label is only rewritten for a plain buy or sell; with a
                    // collateral direction selected, the label set by the collateral setter is
                    // kept.
                    if (QtyTypeInfo != null && !IsCollateralSelectBuy && !IsCollateralSelectSell)
                    {
                        if (QtyTypeInfo.Qty_type == (int)E_Qty_Type.Volume || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Amount || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Proportion)
                        {
                            ShortCutName = "可用保证金";
                        }
                    }

                    foreach (var item in Accounts)
                    {
                        // Maps the current direction to an operation code. Buy gives FinaBuy,
                        // collateral buy gives the literal 1 and collateral sell gives the literal
                        // 2. Every other case, including no direction selected at all, falls
                        // through to LoanSell.
                        item.Direction = IsSelectBuy ? (int)E_Operation.FinaBuy : (IsCollateralSelectBuy ? 1 : (IsCollateralSelectSell ? 2 : (int)E_Operation.LoanSell));
                    }
                }
            }
        }

        private bool _IsHKHQChecked;
        /// <summary>
        /// 港股通
        /// </summary>
        public bool IsHKHQChecked
        {
            get { return _IsHKHQChecked; }
            set
            {
                SetProperty(ref _IsHKHQChecked, value, "IsHKHQChecked");
                if (value)
                {
                    // Mirrors IsRZRQChecked: switching this mode on turns the margin mode off and
                    // replaces both direction button texts.
                    IsRZRQChecked = false;
                    BuyDirText = "买券还券";
                    SellDirText = "卖券还款";
                    QtyInfosInit();
                    SelectAmountType();
                    if (QtyTypeInfo != null && !IsCollateralSelectBuy && !IsCollateralSelectSell)
                    {
                        // Unlike the margin mode, Proportion is not included here, so with a
                        // proportion quantity type the shortcut label keeps its previous text.
                        if (QtyTypeInfo.Qty_type == (int)E_Qty_Type.Volume || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Amount)
                        {
                            ShortCutName = IsSelectBuy ? "可用资金" : "可卖数量";
                        }
                    }
                    foreach (var item in Accounts)
                    {
                        // Same mapping as in IsRZRQChecked but with BUKH for buy and SRKH for the
                        // fall-through case; collateral directions again use the literals 1 and 2.
                        item.Direction = IsSelectBuy ? (int)E_Operation.BUKH : (IsCollateralSelectBuy ? 1 : (IsCollateralSelectSell ? 2 : (int)E_Operation.SRKH));
                    }
                }
            }
        }

        private CodeInfo selectedContractCode;
        /// <summary>
        /// 选中合约
        /// </summary>
        public CodeInfo SelectedContractCode
        {
            get
            {
                return selectedContractCode;
            }
            set
            {
                // The refresh below runs only when a different object is assigned; re-assigning
                // the same CodeInfo reloads nothing.
                if (selectedContractCode != value)
                {
                    SetProperty(ref selectedContractCode, value, "SelectedContractCode");

                    if (value != null)
                    {
                        // Dereferences StrategyParamModel directly, which is why that model has to
                        // exist before a contract is chosen.
                        StrategyParamModel.SetStrategyDefaultTime(value);

                        //计算规则为股，且取允许最小下单的数量作为递进
                        if (QtyTypeInfo != null && QtyTypeInfo.Qty_type == (int)E_Qty_Type.Volume)
                        {
                            // The quantity step follows the contract's minimum order unit when
                            // quantities are counted in shares; for example a MinUnit of 100 makes
                            // the spinner move 100, 200, 300.
                            VolumeStepValue = SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit;
                            VolumeUnit = "股";
                        }
                        CrossButtonVisibility = Visibility.Visible;
                        // Dates on which the contract's exchange does not trade become blackout
                        // dates for the end-date picker.
                        BlackoutDates =new ObservableCollection<DateTime>(ConfigCenter.Instance.GetNoTradeDateInfos(value.ExchangeNo));
                        foreach (var item in Accounts)
                        {
                            // For each account, the first liability record with debt_type 2 is
                            // looked up. It must match the contract's exchange, code number and
                            // stock code, plus the account's asset account, exchange group and
                            // product.
                            var model = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().Where(o => o.debt_type == 2 && SelectedContractCode.ExchangeNo == o.exch_no && SelectedContractCode.CodeNo == o.stock_code_no
                            && SelectedContractCode.StockCode == o.stock_code
                            && item.AssetAccoNo == o.asset_acco_no && item.Exch_group_No == o.exch_group_no && item.Product_No == o.pd_no).FirstOrDefault();

                            // A matching record supplies loan_comm_can_return as the account's
                            // margin debt; without one the debt is reset to 0 so values from the
                            // previous contract do not linger.
                            if (model != null)
                                item.MarginDebt = model.loan_comm_can_return;
                            else
                                item.MarginDebt = 0;
                            // The position lookup matches on the same contract and account keys.
                            // The first hit's Command_available_qty becomes Order_available_qty,
                            // and no hit gives 0.
                            var stockModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().Where(p => p.StockCodeNo == SelectedContractCode.CodeNo
                            && p.Exch_group_No == item.Exch_group_No && p.Product_No == item.Product_No && p.AssetAccoNo == item.AssetAccoNo && p.Exchange_no == SelectedContractCode.ExchangeNo
                            && p.Stock_code == SelectedContractCode.StockCode).FirstOrDefault();
                            item.Order_available_qty = stockModel == null ? 0 : stockModel.Command_available_qty;
                        }
                    }
                    else
                    {
                        // Clearing the contract empties the blackout dates and hides the clear
                        // button. Each account's MarginDebt and Order_available_qty keep their
                        // last values.
                        BlackoutDates = new ObservableCollection<DateTime>();
                        CrossButtonVisibility = Visibility.Hidden;
                    }
                    //获取后台账户预警比例
                    foreach (var item in Accounts)
                        GetMarginLevel(item);

                    // A quotation is requested after every contract change, including a change to
                    // null.
                    ReqLastQuotation();

                    //非标的显示融资融券提示
                    TipsForTargetCode();
                }
            }
        }

        /// <summary>
        /// 融资融券非标的显示提示
        /// </summary>
        private void TipsForTargetCode()
        {
            //融资、融券、担保品买卖
            if (SelectedContractCode != null && IsRZRQChecked)
            {
                // The warning is only raised in margin mode with a contract selected. Buy checks
                // the financing underlying list and sell checks the securities-loan list, matching
                // on stock code and exchange. Collateral directions get no warning.
                if (IsSelectBuy)
                {
                    //融资买入非标的
                    if ((RzrqAvailableMarginHelper.AvailableMarginHelper.FinaMarginUnderlyList.FirstOrDefault(p => p.StockCode == SelectedContractCode.StockCode && p.Exchange_no == SelectedContractCode.ExchangeNo) == null))
                    {
                        // The message is only logged; the contract stays selected and ordering is
                        // not blocked.
                        MessageManager.MessageLogCenter.Instance.AddErrorMessage("该票：" + SelectedContractCode.StockName + "非融资标的，请注意！");
                        return;
                    }
                }
                //融券卖出非标的
                else if (IsSelectSell && (RzrqAvailableMarginHelper.AvailableMarginHelper.LoanMarginUnderlyList.FirstOrDefault(p => p.StockCode == SelectedContractCode.StockCode && p.Exchange_no == SelectedContractCode.ExchangeNo) == null))
                {
                    MessageManager.MessageLogCenter.Instance.AddErrorMessage("该票：" + SelectedContractCode.StockName + "非融券标的，请注意！");
                    return;
                }
            }
        }

        /// <summary>
        /// Resets both levels to 0, then fills them only when a contract is selected and a pass
        /// number exists for the account's asset account; otherwise the levels stay 0.
        /// </summary>
        private void GetMarginLevel(Account item)
        {
            item.FinaMarginLevel = 0;
            item.LoanMarginLevel = 0;

            if (SelectedContractCode != null)
            {
                // The first pass-number entry for the account's asset account is used;
                // exchange-wide rows below are never reached for an account without one.
                var passno = RzrqAvailableMarginHelper.AvailableMarginHelper.PassNoList.FirstOrDefault(o => o.asset_acco_no == item.AssetAccoNo);
                if (passno != null)
                {
                    var oper = OperatorManager.Instance.GetOperatorInfo();
                    // Seven lookups run from most to least specific. They try company with pass
                    // and code, then pass with code, then company with pass and the exchange-wide
                    // row, then pass with the exchange-wide row. After that come company with the
                    // exchange-wide row, exchange with code, and finally the exchange-wide row
                    // alone.
                    var model = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.co_no == oper.CommonDTO.opor_co_no && o.pass_no == passno.pass_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == SelectedContractCode.CodeNo);
                    if (model == null)
                    {
                        model = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.pass_no == passno.pass_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == SelectedContractCode.CodeNo);

                        if (model == null)
                        {
                            // A stock_code_no of 0 marks a row that applies to the whole exchange.
                            // For example, an account whose pass only has such a row is resolved
                            // by the fourth lookup.
                            model = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.co_no == oper.CommonDTO.opor_co_no && o.pass_no == passno.pass_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0);

                            if (model == null)
                            {
                                model = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.pass_no == passno.pass_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0);

                                if (model == null)
                                {
                                    model = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.co_no == oper.CommonDTO.opor_co_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0);

                                    if (model == null)
                                    {
                                        model = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == SelectedContractCode.CodeNo);

                                        if (model == null)
                                        {
                                            model = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    // The first row found supplies both ratios; if all seven lookups fail, the
                    // zeroes set at the start remain.
                    if (model != null)
                    {
                        item.FinaMarginLevel = model.fina_marg_ratio;
                        item.LoanMarginLevel = model.secu_loan_marg_ratio;
                    }
                }
            }
        }

        /// <summary>
        /// 代码内容
        /// </summary>
        private string codeText;
        /// <summary>
        /// 代码内容
        /// </summary>
        public string CodeText
        {
            get
            {
                return codeText;
            }
            set
            {
                SetProperty(ref codeText, value, "CodeText");
            }
        }

        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        /// <summary>
        /// Assigning null runs the contract setter's clearing branch, so the blackout dates, clear
        /// button, margin levels and quotation request are all refreshed before the code text is
        /// emptied.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedContractCode = null;
            CodeText = "";
        }

        private Visibility crossButtonVisibility;
        /// <summary>
        /// 清空按钮
        /// </summary>
        public Visibility CrossButtonVisibility
        {
            get
            {
                return crossButtonVisibility;
            }
            set
            {
                SetProperty(ref crossButtonVisibility, value, "CrossButtonVisibility");
            }
        }
        private bool isSelectBuy;
        /// <summary>
        /// 是否选择了买入
        /// </summary>
        public bool IsSelectBuy
        {
            get { return isSelectBuy; }
            set
            {
                // Change-guarded, so re-selecting the already selected direction does nothing, not
                // even ChangeKJQ.
                if (isSelectBuy != value)
                {
                    SetProperty(ref isSelectBuy, value, "IsSelectBuy");
                    if (value)
                    {
                        // Clearing the siblings enforces a single direction. The collateral
                        // setters have no change guard, so each of those false assignments also
                        // runs ChangeKJQ before this setter's own call.
                        IsSelectSell = false;
                        IsCollateralSelectBuy = false;
                        IsCollateralSelectSell = false;

                        BSModelType = "buy";
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        ButtonStyle = Application.Current.FindResource("BuyButtonStyle") as Style;

                        QtyInfosInit();
                        SelectAmountType();
                        // The shortcut label depends on the mode: available margin in margin mode,
                        // available funds otherwise, and only for the listed quantity types.
                        if (IsRZRQChecked && QtyTypeInfo != null)
                        {
                            if (QtyTypeInfo.Qty_type == (int)E_Qty_Type.Volume || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Amount || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Proportion)
                            {
                                ShortCutName = "可用保证金";
                            }
                        }
                        if (!IsRZRQChecked && QtyTypeInfo != null)
                        {
                            if (QtyTypeInfo.Qty_type == (int)E_Qty_Type.Volume || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Amount)
                            {
                                ShortCutName = "可用资金";
                            }
                        }

                        foreach (var item in Accounts)
                        {
                            // Here the operation code is chosen only from IsRZRQChecked, so any
                            // state other than margin mode, including both mode flags off, yields
                            // BUKH.
                            item.Direction = IsRZRQChecked ? (int)E_Operation.FinaBuy : (int)E_Operation.BUKH;
                        }
                        //非标的显示融资融券提示
                        TipsForTargetCode();
                    }
                    // Runs on deselection as well as selection, so the shortcut quantities are
                    // recomputed whenever this flag changes.
                    ChangeKJQ();
                }
            }
        }

        private string _BuyDirText;
        /// <summary>
        /// 买方向文本
        /// </summary>
        public string BuyDirText
        {
            get { return _BuyDirText; }
            set { SetProperty(ref _BuyDirText, value, "BuyDirText"); }
        }

        private bool isSelectSell;
        /// <summary>
        /// 是否选择了卖出
        /// </summary>
        public bool IsSelectSell
        {
            get { return isSelectSell; }
            set
            {
                if (isSelectSell != value)
                {
                    SetProperty(ref isSelectSell, value, "IsSelectSell");
                    if (value)
                    {
                        // Same exclusion pattern as IsSelectBuy, with the sell style and sell-side
                        // labels.
                        IsSelectBuy = false;
                        IsCollateralSelectBuy = false;
                        IsCollateralSelectSell = false;

                        BSModelType = "sell";
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = Application.Current.FindResource("SellButtonStyle") as Style;

                        QtyInfosInit();
                        SelectAmountType();
                        if (IsRZRQChecked && QtyTypeInfo != null)
                        {
                            if (QtyTypeInfo.Qty_type == (int)E_Qty_Type.Volume || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Amount || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Proportion)
                            {
                                ShortCutName = "可用保证金";
                            }
                        }
                        if (!IsRZRQChecked && QtyTypeInfo != null)
                        {
                            if (QtyTypeInfo.Qty_type == (int)E_Qty_Type.Volume || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Amount)
                            {
                                ShortCutName = "可卖数量";
                            }
                        }

                        foreach (var item in Accounts)
                        {
                            // LoanSell in margin mode; in any other state the code is SRKH.
                            item.Direction = IsRZRQChecked ? (int)E_Operation.LoanSell : (int)E_Operation.SRKH;
                        }
                        //非标的显示融资融券提示
                        TipsForTargetCode();
                    }
                    // As with buy, the shortcut quantities are recomputed on both selection and
                    // deselection.
                    ChangeKJQ();
                }
            }
        }

        private string _SellDirText;
        /// <summary>
        /// 卖方向文本
        /// </summary>
        public string SellDirText
        {
            get { return _SellDirText; }
            set { SetProperty(ref _SellDirText, value, "SellDirText"); }
        }

        private bool _isCollateralSelectBuy;
        /// <summary>
        /// 是否担保品买入
        /// </summary>
        public bool IsCollateralSelectBuy
        {
            get { return _isCollateralSelectBuy; }
            set
            {
                // No change guard: every assignment, even false over false, stores the value and
                // reaches ChangeKJQ below.
                SetProperty(ref _isCollateralSelectBuy, value, "IsCollateralSelectBuy");
                if (value)
                {
                    IsSelectBuy = false;
                    IsSelectSell = false;
                    IsCollateralSelectSell = false;

                    BSModelType = "buy";
                    BackgroundBrush = LDStyle.BuyBorderStock;
                    ButtonStyle = Application.Current.FindResource("BuyButtonStyle") as Style;

                    QtyInfosInit();
                    SelectAmountType();
                    // Collateral buy shows available funds for volume, amount and proportion types
                    // in either mode.
                    if (QtyTypeInfo != null)
                    {
                        //交易数量和比例的时候才显示可用
                        if (QtyTypeInfo.Qty_type == (int)E_Qty_Type.Volume || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Amount || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Proportion)
                        {
                            ShortCutName = "可用资金";
                        }
                    }

                    foreach (var item in Accounts)
                    {
                        // DBPBuy is written regardless of which mode flag is set.
                        item.Direction = (int)E_Operation.DBPBuy;
                    }
                }
                ChangeKJQ();
            }
        }

        private bool _isCollateralSelectSell;
        /// <summary>
        /// 是否担保品卖出
        /// </summary>
        public bool IsCollateralSelectSell
        {
            get { return _isCollateralSelectSell; }
            set
            {
                // Like IsCollateralSelectBuy, this setter has no change guard and always ends with
                // ChangeKJQ.
                SetProperty(ref _isCollateralSelectSell, value, "IsCollateralSelectSell");
                if (value)
                {
                    IsSelectBuy = false;
                    IsSelectSell = false;
                    IsCollateralSelectBuy = false;

                    BSModelType = "sell";
                    BackgroundBrush = LDStyle.SellBorderStock;
                    ButtonStyle = Application.Current.FindResource("SellButtonStyle") as Style;

                    QtyInfosInit();
                    SelectAmountType();
                    if (QtyTypeInfo != null)
                    {
                        if (QtyTypeInfo.Qty_type == (int)E_Qty_Type.Volume || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Amount || QtyTypeInfo.Qty_type == (int)E_Qty_Type.Proportion)
                        {
                            ShortCutName = "可卖数量";
                        }
                    }

                    foreach (var item in Accounts)
                    {
                        // DBPSell is written regardless of which mode flag is set.
                        item.Direction = (int)E_Operation.DBPSell;
                    }
                }
                ChangeKJQ();
            }
        }


        private bool _IsLockDir;
        /// <summary>
        /// 是否锁定交易方向
        /// </summary>
        public bool IsLockDir
        {
            get
            {
                return _IsLockDir;
            }
            set
            {
                SetProperty(ref _IsLockDir, value, "IsLockDir");
            }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double? Price
        {
            get { return price; }
            set
            {
                // A cleared price input is treated as 0 rather than null.
                if (!value.HasValue)
                {
                    value = 0;
                }
                if (price != value)
                {
                    // The price is snapped to the nearest multiple of the step only when it
                    // differs from the current price. For example, a step of 0.01 turns 10.234
                    // into Math.Round(1023.4) × 0.01 = 10.23. A step of 0 leaves the value
                    // unsnapped.
                    if (PriceStepValue != 0)
                    {
                        value = Math.Round(value.Value / PriceStepValue) * PriceStepValue;
                    }
                    SetProperty(ref price, value, "Price");
                }
                // The strategy model is notified on every assignment, including an unchanged
                // price, and receives the snapped value when snapping happened.
                if (StrategyParamModel != null)
                {
                    StrategyParamModel.CommandPriceChanged(value);
                }
                // The recalculation is triggered on every assignment, even when the price did not
                // change.
                DoChangeAsync(null, true, false, false);
            }
        }

        /// <summary>
        /// 价格步长
        /// </summary>
        public double PriceStepValue
        {
            get { return priceStepValue; }
            set { SetProperty(ref priceStepValue, value, "PriceStepValue"); }
        }

        /// <summary>
        /// 价格小数位数
        /// </summary>
        public int PriceDecimal
        {
            get { return priceDecimal; }
            set { SetProperty(ref priceDecimal, value, "PriceDecimal"); }
        }

        private bool InitedAccountGroupInfo = false;
        /// <summary>
        /// 账户组
        /// </summary>
        private AccountGroupInfoModel accountGroupInfo;
        /// <summary>
        /// 账户组
        /// </summary>
        public AccountGroupInfoModel AccountGroupInfo
        {
            get
            {
                return accountGroupInfo;
            }
            set
            {
                // A null group is stored but leaves the current account list as it is; only a
                // non-null group rebuilds accounts through GroupSetAccounts.
                SetProperty(ref accountGroupInfo, value, "AccountGroupInfo");
                if (value != null)
                {
                    GroupSetAccounts(value);
                }
            }
        }

        private bool _IsLockAccount;

        private OrderQtyTypeInfo qtyTypeInfo;

        private bool _IsLockQtyType;


        private Visibility _baseProdVisi = Visibility.Collapsed;

        private OrderQtyTypeInfo _baseProdInfo;

        private string _shortcutName;

        /// <summary>
        /// Five shortcut slots share an index: the numeric quantity in KJQtyN, its display text in
        /// kJQtyN_Content and its selection flag in _isSelectKJQN.
        /// </summary>
        public double KJQty1 = 0;
        public double KJQty2 = 0;
        public double KJQty3 = 0;
        public double KJQty4 = 0;
        public double KJQty5 = 0;
        private string kJQty1_Content;
        private string kJQty2_Content;
        private string kJQty3_Content;
        private string kJQty4_Content;
        private string kJQty5_Content;

        private bool _isSelectKJQ1;
        private bool _isSelectKJQ2;
        private bool _isSelectKJQ3;
        private bool _isSelectKJQ4;
        private bool _isSelectKJQ5;

        /// <summary>
        /// 下单上限
        /// </summary>
        private long? volumeMaxnum;

        private string volumeUnit;
        private int volumeDecimal;


        /// <summary>
        /// 是否显示分配方式
        /// </summary>
        private bool isShowAllot;

        /// <summary>
        /// 分配方式
        /// </summary>
        private OrderQtyTypeInfo allotTypeInfo;
        /// <summary>
        /// 是否锁定分配方式
        /// </summary>
        private bool isLockAllot;
        private OperatorInfoModel _operatorInfo;

        /// <summary>
        /// 是否锁定操作员
        /// </summary>
        private bool _IsLockOperator;
        private DateTime commandEndDate;
        private string _remarkInfo;

        /// <summary>
        /// 日期控件显示模式
        /// </summary>
        private Telerik.Windows.Controls.InputMode timeInputMode;

        /// <summary>
        /// 禁止选择的日期
        /// </summary>
        private ObservableCollection<DateTime> blackoutDates;

        ///<summary>
        ///交易方向按钮样式
        /// </summary>
        private Style _ButtonStyle;

        private bool? isAllSelected;
        public int totalAccountCount = 0;
        private bool _ListIsChecked;

        private double _assetChange = 0;

        private bool _isAssetChange = false;

        /// <summary>
        /// 账户列表
        /// </summary>
        private ObservableCollection<Account> accounts;

        public ObservableCollection<WELVAVEX.Client.DataCenter.AccountGroupInfoModel> AccountGroupInfos
        {
            get { return accountGroupInfos; }
            set
            {
                // Only a different collection instance is stored and announced.
                if (accountGroupInfos != value)
                {
                    SetProperty(ref accountGroupInfos, value, "AccountGroupInfos");
                }
            }
        }

        private SubscriptionToken ProductAssetChangeToken;
        private SubscriptionToken ProductToken;
        private bool isLoaded;
        public int ModelCount = 0;
        #endregion

        public void DoSyncCapit()
        {
            // At least one account must be ticked; otherwise an alert is shown and nothing else
            // happens.
            int selectcount = Accounts.Count(p => p.IsSelect);
            if (selectcount == 0)
            {
                Alert("请勾选需同步的账户！");
                return;
            }
            List<CapitSyncInfo> selectaccounts = new List<CapitSyncInfo>();
            foreach (var item in Accounts.Where(p => p.IsSelect))
            {
                // Accounts are deduplicated by asset account, keeping the first selected row. For
                // example, three ticked rows where two share one asset account produce two sync
                // entries.
                if (selectaccounts.FirstOrDefault(o => o.AssetAccoNo == item.AssetAccoNo) != null)
                {
                    continue;
                }
                // Each entry carries the current operator's company number together with the
                // account's product and asset account identifiers and names.
                CapitSyncInfo model = new CapitSyncInfo(OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_co_no
                 , item.Product_No
                 , item.Product_Name
                 , item.AssetAccoNo
                 , item.AssetAccoName);
                selectaccounts.Add(model);
            }

            CapitSyncConfirmDlgViewModel vm = new CapitSyncConfirmDlgViewModel();
            // The confirmation model is filled before the dialog is shown, so the dialog opens
            // with the deduplicated list already loaded.
            vm.ShowConfirm(selectaccounts);
            ShowDialog<CapitSyncConfirmDlgView>(vm, null);
        }

        private bool isSettingParameter;

        private bool LinkHold = false;

        private ICommand setParamCommand;

        private ICommand qtyCalcCommand;

        private bool fromrisk = false;
        /// <summary>
        /// 风控试算
        /// </summary>
        private ICommand riskCalcCommand;
        private MultiRiskCalcViewModel riskCalcViewModel;
        #region 发送指令

        private int TotalCount = 0;
        private int SucessCount = 0;
        private int FailCount = 0;

        private ICommand okCommand;

        private List<StrategyInfo> strategyInfos = new List<StrategyInfo>();
        protected CalcParam _calcParam;

        private List<MultiRzrqCommandModel> _sendOrderInfos = new List<MultiRzrqCommandModel>();

        /// <summary>
        /// 每次行情变化时只请求一次资金的标识
        /// </summary>
        private bool REQ_CHASH_SECOND = true;

        /// <summary>
        /// 每次行情变化时只请求一次持仓的标识
        /// </summary>
        private bool REQ_POSITION = true;

        #endregion

        /// <summary>
        /// 计算后的账户数量
        /// </summary>
        private int CalcAccountCount = 0;

        /// <summary>
        /// 发送后的账户数量
        /// </summary>
        private int QuerySendCount = 0;

        private RadGridView gridView;

        private ICommand customColumnsCommand;

        private ICommand _exportDataCommand;

        private int InitAccountSum;
        private int InitAccountCount;
        private bool ischeckbtnchange;

        private bool resetcalc;

        #region 合计字段

        /// <summary>
        /// Running totals over the account rows; they start at 0.
        /// </summary>
        private double TotalCurrentHoldQty = 0;
        private double TotalBeginHoldQty = 0;
        private double TotalBeginAmt = 0;
        private double TotalAvailableQty = 0;
        private double TotalAvailableMargin = 0;
        private double TotalAmtForShortCut = 0;
        private double TotalQtyForShortCutReal = 0;
        private double TotalAvailableAmt = 0;

        private double TotalQtyForShortCut = 0;
        private double TotalQtyForRZRQ = 0;
        private double TotalAmtForRZRQ = 0;
        private double TotalWeightRatio = 0;
        private double TotalNAV = 0;

        #endregion

        #region 作为常规临时变量使用

        private double LastPrice;
        private double UpPrice;
        private double DownPrice;
        private int intqtytype;
        private int intallottype;
        private int traderdir;
        private int minunit;
        private Thread newThread;
        #endregion
    }
}
