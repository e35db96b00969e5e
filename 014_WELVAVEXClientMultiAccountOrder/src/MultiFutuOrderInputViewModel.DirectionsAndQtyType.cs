/*
 * Handles the direction toggles of a multi-account futures order card and the per-account figures
 * that follow from the chosen direction. Selecting one direction stores its three-digit order
 * code, switches the confirm button text, style and border, clears every other direction flag,
 * restores the amount type and lock state saved for that direction group, sets the price type and
 * then starts an asynchronous recalculation. Amount types and lock flags are saved in ConfigCenter
 * under keys made of a group prefix plus ModelCount. The SystemInfo setting IsSplitLock chooses
 * between separate Buy/Sell/AimRatio keys and one shared Gen key. The grid binding rebuilds each
 * account's matching position and the selected-account totals, and two helpers turn the direction
 * flags or codes into numeric buy/sell and open/close values.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Concurrent;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using System.Windows.Controls;
using Telerik.Windows.Data;
using WELVAVEX.Client.SetParamDlg;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Data.Key;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.MultiAccountOrder
{
    /// <summary>
    /// 输单界面ViewModel
    /// </summary>
    public partial class MultiFutuOrderInputViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// 是否选中买平今按钮
        /// </summary>
        public bool IsSelectBuyCloseToday
        {
            get
            { return this.isSelectBuyCloseToday; }
            set
            {
                // The side effects run only on a real change, so setting true again does nothing.
                // When a sibling setter clears this flag to false, only the stored value changes,
                // because everything else is inside the value-is-true branch.
                if (isSelectBuyCloseToday != value)
                {
                    // The new value is stored first so that members called below already see this
                    // direction as selected.
                    SetProperty(ref this.isSelectBuyCloseToday, value);
                    if (value)
                    {
                        // By the table in CalcDir, "130" decodes to buy (1) and close today (3).
                        SetOrderDir("130");
                        this.OkContenName = BuyCloseTodayBtnContent;
                        this.BSModelType = "buy";
                        this.BackgroundBrush = LDStyle.BuyBorderStock;
                        this.ButtonStyle = (Style)System.Windows.Application.Current.FindResource("BuyButtonStyle");
                        // The other flags must be cleared before SelectAmountType runs, because it
                        // reads them to choose which config keys to restore.
                        this.IsSelectBuyOpen = false;
                        this.IsSelectBuyClose = false;
                        this.IsSelectLongAimRatio = false;
                        this.IsSelectSellOpen = false;
                        this.IsSelectSellClose = false;
                        this.IsSelectSellCloseToday = false;
                        this.IsSelectShortAimRatio = false;
                        if (qtyTypeInfo != null)
                        {
                            int type = qtyTypeInfo.Qty_type;
                        }
                       
                        // SelectAmountType picks QtyTypeInfo out of QtyTypeInfos as the list
                        // stands after QtyInfosInit, so the two calls keep this order.
                        QtyInfosInit();
                        SelectAmountType();
                        // Each direction passes its own price-type number here: 3 here, 7 long
                        // aim, 4 sell open, 5 sell close, 6 sell close today, 8 short aim.
                        SetPriceType(3);
                        // With auto price on, buy close today and long aim call
                        // UpdatePriceByConfig(1), and the sell directions and short aim call
                        // UpdatePriceByConfig(2).
                        if (autoPrice)
                        {
                            UpdatePriceByConfig(1);
                        }
                        // The recalculation runs last, once direction, amount type and price type
                        // are all set.
                        DoChangeAsync(null, true);

                        // This direction passes 2. Long aim, sell close and sell close today pass
                        // 1, and sell open and short aim do not call it.
                        GetAssetMarginRatio(2);

                    }

                }
            }
        }

        /// <summary>
        /// 是否选中多目标按钮
        /// </summary>
        public bool IsSelectLongAimRatio
        {
            get { return this.isSelectLongAimRatio; }
            set
            {
                if (this.isSelectLongAimRatio != value)
                {
                    SetProperty(ref this.isSelectLongAimRatio, value);
                    if (value)
                    {
                        // "131" is not in the CalcDir table, so CalcDir returns (0, 0) for it.
                        // SetParameter also leaves both directions at 0 for aim ratios, since its
                        // flag matrix lacks them.
                        SetOrderDir("131");
                        this.OkContenName = LongAimRatioBtnContent;
                        // Long and short aim share the "goal" model type, the target border and
                        // GoalButtonStyle.
                        this.BSModelType = "goal";
                        this.BackgroundBrush = LDStyle.TargetBorderStock;
                        this.ButtonStyle = (Style)System.Windows.Application.Current.FindResource("GoalButtonStyle");
                        this.IsSelectBuyOpen = false;
                        this.IsSelectBuyClose = false;
                        this.IsSelectBuyCloseToday = false;
                        this.IsSelectSellOpen = false;
                        this.IsSelectSellClose = false;
                        this.IsSelectSellCloseToday = false;
                        this.IsSelectShortAimRatio = false;

                        if (qtyTypeInfo != null)
                        {
                            int type = qtyTypeInfo.Qty_type;
                        }
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(7);
                        if (autoPrice)
                        {
                            UpdatePriceByConfig(1);
                        }
                        DoChangeAsync(null, true);

                        GetAssetMarginRatio(1);
                    }
                }
            }
        }

        /// <summary>
        /// 是否选中卖出开仓按钮
        /// </summary>
        public bool IsSelectSellOpen
        {
            get { return this.isSelectSellOpen; }
            set
            {
                if (this.isSelectSellOpen != value)
                {
                    SetProperty(ref this.isSelectSellOpen, value);
                    if (value)
                    {
                        // "210" decodes in CalcDir to sell (2) and open (1).
                        SetOrderDir("210");
                        this.OkContenName = SellOpenBtnContent;
                        this.BSModelType = "sell";
                        this.BackgroundBrush = LDStyle.SellBorderStock;
                        this.ButtonStyle = (Style)System.Windows.Application.Current.FindResource("SellButtonStyle");
                        this.IsSelectBuyOpen = false;
                        this.IsSelectBuyClose = false;
                        this.IsSelectBuyCloseToday = false;
                        this.IsSelectLongAimRatio = false;
                        this.IsSelectSellClose = false;
                        this.IsSelectSellCloseToday = false;
                        this.IsSelectShortAimRatio = false;
                        if (qtyTypeInfo != null)
                        {
                            int type = qtyTypeInfo.Qty_type;
                        }
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(4);
                        if (autoPrice)
                        {
                            // Sell-side directions refresh the auto price with argument 2.
                            UpdatePriceByConfig(2);
                        }
                        DoChangeAsync(null, true);
                    }
                }
            }
        }

        /// <summary>
        /// 是否选中卖出平仓按钮
        /// </summary>
        public bool IsSelectSellClose
        {
            get { return this.isSelectSellClose; }
            set
            {
                if (isSelectSellClose != value)
                {
                    SetProperty(ref this.isSelectSellClose, value);
                    if (value)
                    {
                        // "220" decodes in CalcDir to sell (2) and close (2).
                        SetOrderDir("220");
                        this.OkContenName = SellCloseBtnContent;
                        this.BSModelType = "sell";
                        this.BackgroundBrush = LDStyle.SellBorderStock;
                        this.ButtonStyle = (Style)System.Windows.Application.Current.FindResource("SellButtonStyle");
                        this.IsSelectBuyOpen = false;
                        this.IsSelectBuyClose = false;
                        this.IsSelectBuyCloseToday = false;
                        this.IsSelectLongAimRatio = false;
                        this.IsSelectSellOpen = false;
                        this.IsSelectSellCloseToday = false;
                        this.IsSelectShortAimRatio = false;
                        if (qtyTypeInfo != null)
                        {
                            int type = qtyTypeInfo.Qty_type;
                        }
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(5);
                        if (autoPrice)
                        {
                            UpdatePriceByConfig(2);
                        }
                        DoChangeAsync(null, true);

                        GetAssetMarginRatio(1);
                    }
                }
            }
        }

        /// <summary>
        /// 是否选中卖出平今按钮
        /// </summary>
        public bool IsSelectSellCloseToday
        {
            get { return this.isSelectSellCloseToday; }
            set
            {
                if (isSelectSellCloseToday != value)
                {
                    SetProperty(ref this.isSelectSellCloseToday, value);
                    if (value)
                    {
                        // "230" decodes in CalcDir to sell (2) and close today (3).
                        SetOrderDir("230");
                        this.OkContenName = SellCloseTodayBtnContent;
                        this.BSModelType = "sell";
                        this.BackgroundBrush = LDStyle.SellBorderStock;
                        this.ButtonStyle = (Style)System.Windows.Application.Current.FindResource("SellButtonStyle");
                        this.IsSelectBuyOpen = false;
                        this.IsSelectBuyClose = false;
                        this.IsSelectBuyCloseToday = false;
                        this.IsSelectLongAimRatio = false;
                        this.IsSelectSellOpen = false;
                        this.IsSelectSellClose = false;
                        this.IsSelectShortAimRatio = false;
                        if (qtyTypeInfo != null)
                        {
                            int type = qtyTypeInfo.Qty_type;
                        }
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(6);
                        if (autoPrice)
                        {
                            UpdatePriceByConfig(2);
                        }
                        DoChangeAsync(null, true);

                        GetAssetMarginRatio(1);
                    }
                }
            }
        }

        /// <summary>
        /// 空目标比例按钮
        /// </summary>
        public bool IsSelectShortAimRatio
        {
            get { return this.isSelectShortAimRatio; }
            set
            {
                if (this.isSelectShortAimRatio != value)
                {
                    SetProperty(ref this.isSelectShortAimRatio, value);
                    if (value)
                    {
                        // "132", like "131", falls outside the CalcDir table and decodes to (0,
                        // 0).
                        SetOrderDir("132");
                        this.OkContenName = ShortAimRatioBtnContent;
                        this.BSModelType = "goal";
                        this.BackgroundBrush = LDStyle.TargetBorderStock;
                        this.ButtonStyle = (Style)System.Windows.Application.Current.FindResource("GoalButtonStyle");
                        this.IsSelectBuyOpen = false;
                        this.IsSelectBuyClose = false;
                        this.IsSelectBuyCloseToday = false;
                        this.IsSelectLongAimRatio = false;
                        this.IsSelectSellOpen = false;
                        this.IsSelectSellClose = false;
                        this.IsSelectSellCloseToday = false;
                        if (qtyTypeInfo != null)
                        {
                            int type = qtyTypeInfo.Qty_type;
                        }
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(8);
                        if (autoPrice)
                        {
                            UpdatePriceByConfig(2);
                        }
                        DoChangeAsync(null, true);
                    }
                }
            }
        }

        /// <summary>
        /// 保存下单卡片上操作金额的值。
        /// </summary>
        private void OnSaveQtyTypeInfo()
        {
            // SetLockQtyHelper clears _needSave while it restores a stored amount type, so this
            // write happens only outside that restore.
            if (_needSave == true)
            {
                // The key follows the direction group. For example, with ModelCount 2 and sell
                // close today selected, the value goes to "SellQtyType2". If no flag matches,
                // nothing is written, but the config is still saved below.
                if (IsSelectBuyOpen || IsSelectSellOpen)
                {
                    ConfigCenter.Instance.SetConfigInt(configtype, "BuyQtyType" + ModelCount, qtyTypeInfo.Qty_type);
                }
                else if (IsSelectBuyClose || IsSelectSellClose || IsSelectSellCloseToday || this.IsSelectBuyCloseToday)
                {
                    ConfigCenter.Instance.SetConfigInt(configtype, "SellQtyType" + ModelCount, qtyTypeInfo.Qty_type);
                }
                else if (IsSelectShortAimRatio || IsSelectLongAimRatio)
                {
                    ConfigCenter.Instance.SetConfigInt(configtype, "AimRatioQtyType" + ModelCount, qtyTypeInfo.Qty_type);
                }
                // The config is saved after any branch, including when no group matched.
                ConfigCenter.Instance.SaveConfig(configtype);
            }
        }

        /// <summary>
        /// 金额类型锁定的Checkbox改变事件。
        /// </summary>
        /// <param name="value">true:锁定，false:取消锁定</param>
        private void OnLockQtyTypeChanged(bool value)
        {
            // In split mode each direction group keeps its own lock flag. Otherwise one Gen lock
            // flag is shared by all directions.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.SystemInfo, "IsSplitLock", false))
            {
                if (IsSelectBuyOpen || IsSelectSellOpen)
                {
                    ConfigCenter.Instance.SetConfigBool(configtype, "BuyLockQtyType" + ModelCount, value);
                }
                else if (IsSelectBuyClose || IsSelectSellClose || IsSelectSellCloseToday || this.IsSelectBuyCloseToday)
                {
                    ConfigCenter.Instance.SetConfigBool(configtype, "SellLockQtyType" + ModelCount, value);
                }
                else if (IsSelectShortAimRatio || IsSelectLongAimRatio)
                {
                    ConfigCenter.Instance.SetConfigBool(configtype, "AimRatioLockQtyType" + ModelCount, value);
                }
            }
            else
            {
                if (_needSave == true)
                {
                    // In merged mode the current amount type is also stored under GenQtyType.
                    // SelectAmountType restores that value for every direction while
                    // GenLockQtyType is true.
                    ConfigCenter.Instance.SetConfigInt(configtype, "GenQtyType" + ModelCount, QtyTypeInfo.Qty_type);
                }
                ConfigCenter.Instance.SetConfigBool(configtype, "GenLockQtyType" + ModelCount, value);
            }
            // One save covers both modes.
            ConfigCenter.Instance.SaveConfig(configtype);
        }

        /// <summary>
        /// 设定配置中设定的锁定状态。
        /// </summary>
        /// <param name="lockStr">锁定Key</param>
        /// <param name="valueStr">保存QtyType Key</param>
        /// <param name="defaultQty">默认值</param>
        private void SetLockQtyHelper(string lockStr, string valueStr, int defaultQty)
        {
            // The lock flag defaults to false and the amount type defaults to defaultQty when the
            // keys are absent.
            bool isLock = (ConfigCenter.Instance.GetConfigBool(configtype, lockStr, false));
            int qty = ConfigCenter.Instance.GetConfigInt(configtype, valueStr, defaultQty);
            // This keeps the assignments below from being saved back as if the user had changed
            // them.
            _needSave = false;
            QtyTypeInfo = this.QtyTypeInfos.FirstOrDefault(p => p.Qty_type == qty);
            // If no entry matches, or the match has Qty_type 99, the first entry is used. If
            // QtyTypeInfos is empty, QtyTypeInfo stays null.
            if (this.QtyTypeInfo == null || this.QtyTypeInfo.Qty_type == 99)
            {
                QtyTypeInfo = this.QtyTypeInfos.FirstOrDefault();
            }
            // The lock state is applied while saving is still suppressed, and saving is turned
            // back on only after both values are set.
            IsLockQtyType = isLock;
            _needSave = true;
        }

        /// <summary>
        /// 下单卡片上选择的下单方式。
        /// </summary>
        private void SelectAmountType()
        {
            // Split mode: each group restores from its own lock and value keys, with the
            // strategy's per-group default.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.SystemInfo, "IsSplitLock", false))
            {
                if (IsSelectBuyOpen || IsSelectSellOpen)//买开  卖开
                {
                    SetLockQtyHelper("BuyLockQtyType" + ModelCount, "BuyQtyType" + ModelCount, st.BuyAmountType);
                }
                else if (IsSelectBuyClose || IsSelectSellClose || IsSelectSellCloseToday || this.IsSelectBuyCloseToday)//买平  卖平 平今
                {
                    SetLockQtyHelper("SellLockQtyType" + ModelCount, "SellQtyType" + ModelCount, st.SellAmountType);

                }
                // The aim-ratio check is a separate if, not part of the else-if chain above, so it
                // is tested even after an open or close group matched.
                if (IsSelectShortAimRatio || IsSelectLongAimRatio)//多目标 空目标
                {
                    SetLockQtyHelper("AimRatioLockQtyType" + ModelCount, "AimRatioQtyType" + ModelCount, st.Goal_Qty_type);
                }
            }
            else//合并
            {
                // Merged mode with the shared lock on: the stored GenQtyType is restored whatever
                // the direction, defaulting to st.Goal_Qty_type.
                if (ConfigCenter.Instance.GetConfigBool(configtype, "GenLockQtyType" + ModelCount, false))
                {
                    SetLockQtyHelper("GenLockQtyType" + ModelCount, "GenQtyType" + ModelCount, st.Goal_Qty_type);
                }
                else
                {
                    // Merged mode with the lock off still reads the per-group value key, such as
                    // "BuyQtyType2" for buy open with ModelCount 2. The Gen lock key it passes
                    // reads false here.
                    if (IsSelectBuyOpen || IsSelectSellOpen)
                    {
                        SetLockQtyHelper("GenLockQtyType" + ModelCount, "BuyQtyType" + ModelCount, st.BuyAmountType);
                    }
                    else if (IsSelectBuyClose || IsSelectSellClose || IsSelectSellCloseToday || this.IsSelectBuyCloseToday)
                    {
                        SetLockQtyHelper("GenLockQtyType" + ModelCount, "SellQtyType" + ModelCount, st.SellAmountType);
                    }
                    if (IsSelectShortAimRatio || IsSelectLongAimRatio)
                    {
                        SetLockQtyHelper("GenLockQtyType" + ModelCount, "AimRatioQtyType" + ModelCount, st.Goal_Qty_type);
                    }
                }
            }
        }

        #region 依赖属性
        public double PriceStepValue
        {
            get { return this.priceStepValue; }
            set { SetProperty(ref this.priceStepValue, value); }
        }
        /// <summary>
        /// 操作价格的精度
        /// </summary>
        /// <remarks>操作价格的精度。</remarks>
        public int PriceDecimal
        {
            get { return this.priceDecimal; }
            set { SetProperty(ref this.priceDecimal, value); }
        }

        #region 重写父类属性

        /// <summary>
        /// 操作的数量
        /// <remarks>操作的数量。</remarks>
        /// </summary>
        public double? Volume
        {
            get { return this.volume; }
            set
            {
                // A null volume is stored as 0.
                if (value == null)
                    value = 0;

                // The value is rounded to VolumeDecimal places, so 3.456 with VolumeDecimal 2
                // becomes 3.46.
                value = Math.Round(value.Value, VolumeDecimal);
                double temp = volume.Value;
                SetProperty(ref this.volume, value);
                // A recalculation starts on every assignment, even when the rounded value equals
                // the old one.
                DoChangeAsync(null, true);
            }
        }

        /// <summary>
        /// 合约实时行情
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set
            {
                // Change notification fires only when a different snapshot object is assigned.
                if (_realTimeData != value)
                    SetProperty(ref this._realTimeData, value);
            }
        }

        #endregion
        #endregion

        #region 命令

        /// <summary>
        /// 刷新操作金额。
        /// </summary>
        public ICommand QtyCalcCommand
        {
            get
            {
                // The command is created on first access and reused after that.
                if (this.qtyCalcCommand == null)
                    qtyCalcCommand = new DelegateCommand(QtyCalc);
                return qtyCalcCommand;
            }
        }
        private void QtyCalc()
        {
            DoChangeAsync(null, true);
        }

        /// <summary>
        /// 绑定RadGridView对象。
        /// </summary>
        /// <param name="grid">RadGridView控件。</param>
        public void SetRadGridView(RadGridView grid)
        {
            // The grid is kept for later use, then its column layout is set up under the key
            // "FutuMultiOrderInputViewAcc".
            this.gridView = grid; //别丢了
            WELVAVEX.Client.SetParamDlg.GridFieldManager.InitGridField("FutuMultiOrderInputViewAcc", gridView);
        }

        /// <summary>
        /// 绑定RadGridView内容（账号列表信息）。
        /// </summary>
        /// <param name="newAccounts">账号列表</param>
        private void Binding_Accounts2FutuPositionInfosEx(List<Account> newAccounts)
        {
            // These running totals include only accounts whose IsSelect is true.
            double totalNav = 0;
            double totalWeight = 0d;
            double totalBega = 0d;
            double totalAvai = 0d;
            int totCount = 0;
            double totalAvailableAmt = 0d;
            double totalFloatBalance = 0d;
            if (newAccounts != null)
                foreach (Account item in newAccounts)
                {
                    // IsBuy is true only for buy open and sell open. Every other direction sets it
                    // false.
                    if (IsSelectBuyOpen || IsSelectSellOpen)
                        item.IsBuy = true;
                    else
                        item.IsBuy = false;

                    if (SelectedContractCode != null)
                    {
                        // Finds the account's position in this contract by exchange, exchange
                        // group, product, asset account and hedge type. LngshtType must be 1 for
                        // buy open, sell close, sell close today or long aim, and 2 for every
                        // other selection.
                        FutuPosiData futuPositionInfo = ((DictionaryDataCollection<FutuPosiKey, FutuPosiData>)DC.PosiDC.Ins.FutuPosi).AllData().FirstOrDefault(p =>
                        p.codeNo == SelectedContractCode.CodeNo && p.Account.ExchGroup.No == item.AccountInfo.Exch_group_No
                        && p.Account.Product.No == item.AccountInfo.Product_No && p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo
                        && p.ExchNo == SelectedContractCode.ExchangeNo &&
                        (this.IsSelectBuyOpen || this.IsSelectSellClose || this.IsSelectSellCloseToday || this.IsSelectLongAimRatio
                        ? 1 : 2) == p.LngshtType
                        && SelectInvestmentType.Qty_type == p.HedgeType);

                        // An existing PositionInfo is updated in place. Market value is MinUnit ×
                        // HoldQty × LastPrice: 10 × 5 × 3000 = 150000, which gives a ratio of 0.1
                        // against a Pd_Nav of 1500000. A zero Pd_Nav yields ratios of 0 instead of
                        // dividing.
                        if (futuPositionInfo != null && item.FutuPositionInfo != null)
                        {
                            item.FutuPositionInfo.Update(futuPositionInfo);
                            item.AccountInfo.MarketValue = SelectedContractCode.MinUnit * futuPositionInfo.HoldQty * LastPrice;
                            item.AccountInfo.MarketValuePropPdNav = item.AccountInfo.Pd_Nav == 0 ? 0 : (SelectedContractCode.MinUnit * futuPositionInfo.HoldQty * LastPrice) / item.AccountInfo.Pd_Nav;
                            // The margin ratio divides the sum of TodayMain and ReceMain by
                            // Pd_Nav.
                            item.AccountInfo.CurrMarginPropPdNav = item.AccountInfo.Pd_Nav == 0 ? 0 : (futuPositionInfo.TodayMain + futuPositionInfo.ReceMain) / item.AccountInfo.Pd_Nav;
                        }
                        else if (futuPositionInfo != null)
                        {
                            // On first binding a new PositionInfo is built from the found
                            // position. Both ratios are zeroed here, and MarketValue is not set.
                            item.FutuPositionInfo = new PositionInfo(futuPositionInfo);
                            item.AccountInfo.MarketValuePropPdNav = 0;
                            item.AccountInfo.CurrMarginPropPdNav = 0;
                        }
                        else
                        {
                            // With no matching position, the account gets an empty PositionInfo
                            // and zero ratios.
                            item.FutuPositionInfo = new PositionInfo();
                            item.AccountInfo.MarketValuePropPdNav = 0;
                            item.AccountInfo.CurrMarginPropPdNav = 0;
                        }
                    }
                    else
                    {
                        // With no contract selected, every account is reset the same way.
                        item.FutuPositionInfo = new PositionInfo();
                        item.AccountInfo.MarketValuePropPdNav = 0;
                        item.AccountInfo.CurrMarginPropPdNav = 0;
                    }

                    if (item.IsSelect)
                    {
                        totalNav += item.AccountInfo.NAV;
                        // A negative float balance adds 0 to the total, and so does a negative
                        // closable volume below.
                        totalFloatBalance += item.AccountInfo.FloatBalance < 0 ? 0 : item.AccountInfo.FloatBalance;
                        totalWeight += item.WeightRatio;
                        totalBega += item.AccountInfo.BeginAmt;
                        totalAvai += item.AccountInfo.Available;
                        totalAvailableAmt += item.FutuPositionInfo.CanCloseVolume < 0 ? 0 : item.FutuPositionInfo.CanCloseVolume;
                        totCount++;
                    }
                    // The per-account futures amounts are recomputed for every account, selected
                    // or not.
                    item.AccountInfo.CalcFutuAmt();
                }
            // The totals are assigned even when newAccounts is null, which leaves them all at 0.
            TotalFloatBalance = totalFloatBalance;
            TotalWeightRatio = totalWeight;
            TotalBeginAmt = totalBega;
            // TotalAvailableQty receives the summed closable volume, and TotalAvailableAmt
            // receives the summed Available funds.
            TotalAvailableQty = totalAvailableAmt;
            TotalAccountCount = totCount;
            TotalAvailableAmt = totalAvai;
        }
        #endregion

        #region 数据变更方法

        #region quota更新发送时重算数量

        /// <summary>
        /// 设置组合下单参数。
        /// </summary>
        private void SetParameter()
        {
            // If either info is null, the method returns and the fields keep their previous
            // values.
            if (allotTypeInfo == null) return;
            if (qtyTypeInfo == null) return;
            intqtytype = qtyTypeInfo.Qty_type;
            intallottype = allotTypeInfo.Qty_type;
            // A missing volume is used as 0 in the calculation.
            volumeforcalc = !volume.HasValue ? 0 : volume.Value;
            contrcdir = 0;//开平方向：0.无 1.开仓 2.平仓 3.平今
            orderdir = 0;//下单方向：0.无 1.买 2.卖
            // Rows are buy and sell, and columns are open, close and close today. The first true
            // cell sets orderdir to row+1 and contrcdir to column+1, so sell close today gives (2,
            // 3). Aim selections match no cell and leave both at 0.
            bool[,] dir = new bool[2, 3] {
                { IsSelectBuyOpen, IsSelectBuyClose, IsSelectBuyCloseToday },
                { IsSelectSellOpen, IsSelectSellClose, IsSelectSellCloseToday } };
            for (int i = 0; i < 2; i++)
            {
                bool isOk = false;
                for (int j = 0; j < 3; j++)
                    if (dir[i, j])
                    {
                        orderdir = i + 1;
                        contrcdir = j + 1;
                        isOk = true;
                        break;
                    }
                if (isOk) break;
            }
        }

        /// <summary>
        /// 买卖方向计算。
        /// </summary>
        /// <param name="dir">下单类型</param>
        /// <returns>返回值说明（方向:1:Buy,2:Sell,开平:1:Open,2:Close,3:CloseToday）。</returns>
        private Tuple<int, int> CalcDir(string dir)
        {
            // The lookup works like SetParameter, but over direction codes. "220" returns (2, 2),
            // and any code not in the table, such as "131", returns (0, 0).
            int buySell = 0;
            int openClose = 0;
            string[,] dirList = new string[2, 3] {
                { "110", "120", "130" },
                { "210", "220", "230" } };
            for (int i = 0; i < 2; i++)
            {
                bool isOk = false;
                for (int j = 0; j < 3; j++)
                    if (dirList[i, j] == dir)
                    {
                        buySell = i + 1;
                        openClose = j + 1;
                        isOk = true;
                        break;
                    }
                if (isOk) break;
            }
            return new Tuple<int, int>(buySell, openClose);
        }


        #endregion
        #endregion

        /// <summary>
        /// When one account's parameters change, only that account's OrderQty is recomputed, with
        /// false as the second argument to CalcOneQty.
        /// </summary>
        private void ItemQtyParameterChanged(object sender, AccountEventArg arg)
        {
            (sender as Account).OrderQty = CalcOneQty(sender as Account, false);
        }
    }
}
