/*
 * Drives a multi-account margin-trading order ticket. Two mutually exclusive mode toggles (RZRQ
 * and HKHQ) and two collateral-only buy and sell flags decide the direction code sent with orders
 * and the one shown in the view. Each mode change goes through OnDirChanged, which resets quantity
 * types, price-type and special-option visibility, labels and each account's Direction, and then
 * warns about non-eligible stocks. A stock-code change or an account-group change refreshes every
 * account's debt, position and margin ratios; the group change also rebuilds the product list and
 * the available margin. The chosen quantity type and its lock are saved in ConfigCenter under
 * per-mode, per-side keys ending in modelCount, and SelectAmountType reads those same keys back.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.MessageManager;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using TradeBase;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqOrderViewModel : TradeBaseViewModel, IQuotaCallBack
    {
        TradeBaseModel Model;
        RiskModel riskModel;

        private bool _IsHKHQChecked;
        private string _BuyDirText;
        private string _SellDirText;
        private bool _isCollateralSelectBuy;
        private bool _isCollateralSelectSell;
        private bool _isAssetChange;

        /// <summary>
        ///融资融券/还款
        /// </summary>
        public bool IsRZRQChecked
        {
            get { return _IsRZRQChecked; }
            set
            {
                // The property is stored before the other toggle is cleared, so ViewOrderDirection
                // already sees the new mode when OnDirChanged runs.
                this.SetProperty(ref _IsRZRQChecked, value);
                if (value)
                {
                    // Clearing the other toggle runs its setter with false, which only stores the
                    // value, so the two setters never call each other in a loop.
                    IsHKHQChecked = false;
                    // This passes the view direction (5, 6, 7 or 8, or 1001/1002 while a
                    // collateral flag is set), not OrderDirection, so the codes 24 and 25 never
                    // reach OnDirChanged from here.
                    OnDirChanged(ViewOrderDirection);
                }
            }
        }
        /// <summary>
        /// 港股通
        /// </summary>
        public bool IsHKHQChecked
        {
            get { return _IsHKHQChecked; }
            set
            {
                this.SetProperty(ref _IsHKHQChecked, value);
                if (value)
                {
                    IsRZRQChecked = false;
                    OnDirChanged(ViewOrderDirection);
                }
            }
        }

        /// <summary>
        /// 信用交易操作方向
        /// 1买入、2卖出、5融资买入、6融券卖出、7买券还券、8卖券还款、24融券卖出还款、25港股通买入
        /// </summary>
        public int OrderDirection
        {
            get
            {
                // The collateral flags are checked first and override both the mode toggles and
                // IsSpecial.
                if (IsCollateralSelectBuy)
                {
                    return 1;
                }

                if (IsCollateralSelectSell)
                {
                    return 2;
                }

                // IsSpecial only remaps an RZRQ sell to 24 and a non-RZRQ buy to 25. An RZRQ buy
                // and a non-RZRQ sell fall through to the plain mapping below.
                if (IsSpecial)
                {
                    if (IsRZRQChecked && !IsSelectBuy)
                    {
                        return 24;
                    }
                    if (!IsRZRQChecked && IsSelectBuy)
                    {
                        return 25;
                    }
                }
                // Example: IsRZRQChecked false, IsSelectBuy true, no collateral flag and IsSpecial
                // false gives 8; with IsSpecial true the same inputs give 25. HKHQ mode counts as
                // non-RZRQ here.
                return IsRZRQChecked ?
                    (IsSelectBuy ? 5 : 6) : (IsSelectBuy ? 8 : 7);
            }
        }

        /// <summary>
        /// 界面信用交易操作方向
        /// 1买入、2卖出、5融资买入、6融券卖出、7买券还券、8卖券还款
        /// </summary>
        public int ViewOrderDirection
        {
            get
            {
                // The collateral sides map to 1001 and 1002 rather than 1 and 2. These match the
                // case labels in OnDirChanged and the Dir values set by the collateral setters.
                if (IsCollateralSelectBuy)
                {
                    return 1001;
                }

                if (IsCollateralSelectSell)
                {
                    return 1002;
                }

                // Same mapping as OrderDirection without the IsSpecial remapping, so the view only
                // ever sees 5, 6, 7 or 8 outside collateral mode.
                return IsRZRQChecked ? (IsSelectBuy ? 5 : 6) : (IsSelectBuy ? 8 : 7);
            }
        }

        /// <summary>
        /// 买入方向显示文本
        /// </summary>
        public string BuyDirText
        {
            get { return _BuyDirText; }
            set { this.SetProperty(ref _BuyDirText, value); }
        }

        /// <summary>
        /// 卖出方向显示文本
        /// </summary>
        public string SellDirText
        {
            get { return _SellDirText; }
            set { this.SetProperty(ref _SellDirText, value); }
        }

        /// <summary>
        /// 单独设置买入
        /// </summary>
        public bool IsCollateralSelectBuy
        {
            get { return _isCollateralSelectBuy; }
            set
            {
                // Only a true value sets Dir to 1001 and reloads the amount type. ChangeKJQ runs
                // on both true and false while isdiffdir holds, so when OnDirChanged clears this
                // flag the quick-quantity buttons are refreshed too.
                this.SetProperty(ref _isCollateralSelectBuy, value);
                if (value)
                {
                    Dir = 1001;
                    SelectAmountType();
                }
                if (isdiffdir)
                {
                    ChangeKJQ();
                }
            }
        }

        /// <summary>
        /// 单独设置卖出
        /// </summary>
        public bool IsCollateralSelectSell
        {
            get { return _isCollateralSelectSell; }
            set
            {
                // Mirror of the collateral buy setter with Dir 1002. A false value skips the Dir
                // assignment but can still refresh the quick-quantity buttons.
                this.SetProperty(ref _isCollateralSelectSell, value);
                if (value)
                {
                    Dir = 1002;
                    SelectAmountType();
                }
                if (isdiffdir)
                {
                    ChangeKJQ();
                }
            }
        }

        public bool IsAssetChange
        {
            get { return _isAssetChange; }
            set { this.SetProperty(ref _isAssetChange, value); }
        }

        /// <summary>
        /// 买卖切换操作
        /// </summary>
        /// <param name="dir"></param>
        protected override void OnDirChanged(int dir)
        {
            // Both flags stay true while the switch and the quantity-type setup change other
            // properties. They are cleared again before SplitOrderParamModel and base.OnDirChanged
            // are called.
            _notCalc = true;
            _dirNotCalc = true;
            switch (dir)
            {
                // Clearing the opposite collateral flag runs its setter with false, which skips
                // the Dir assignment, so only the flag and possibly the quick-quantity buttons
                // change.
                case 1001:
                    IsSelectBuy = IsSelectSell = false;
                    IsCollateralSelectSell = false;
                    break;
                case 1002:
                    IsSelectBuy = IsSelectSell = false;
                    IsCollateralSelectBuy = false;
                    break;
                // Plain buy (1) and sell (2) clear both collateral flags. Directions 5 to 8 match
                // no case and leave every flag as it was.
                case 1:
                    IsCollateralSelectBuy = IsCollateralSelectSell = false;
                    break;
                case 2:
                    IsCollateralSelectBuy = IsCollateralSelectSell = false;
                    break;
            }

            QtyTypeInfosInit();
            SetQtyTypeInfo();

            // The price type is shown only for normal strategy trades, and is hidden for dir 2
            // while RZRQ is checked. In every other normal case it follows the ConfigCenter
            // setting.
            if (StrategyParamModel.IsNomalTrade)
            {
                if (dir == 2 && IsRZRQChecked)
                {
                    IsPriceTypeVisiable = false;
                }
                else
                {
                    IsPriceTypeVisiable = ConfigCenter.Instance.IsPriceTypeVisiable;
                }
            }
            else
            {
                IsPriceTypeVisiable = false;
            }

            // Directions 6 and 8 are exactly the view directions whose OrderDirection becomes 24
            // or 25 when IsSpecial is set: 6 is an RZRQ sell and 8 a non-RZRQ buy.
            IsSpecialVisiable = (dir == Direction.BUY && IsHKHQChecked) || (dir == Direction.SELL && IsRZRQChecked) ||
                dir == 6 || dir == 8;
            _notCalc = false;
            _dirNotCalc = false;

            if (SplitOrderParamModel != null)
            {
                SplitOrderParamModel.SetDir(dir);
            }

            // The branches below run after the base handler. They set the shortcut label only for
            // qty types 1, 2 or 14, and copy OrderDirection, not dir, into every account, so 24 or
            // 25 reach the accounts while IsSpecial holds.
            base.OnDirChanged(dir);

            if (IsCollateralSelectBuy)
            {
                if (QtyTypeInfo != null)
                {
                    if (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2 || QtyTypeInfo.Qty_type == 14)
                    {
                        ShortCutName = "可用资金";
                    }
                }
                foreach (var info in AccountViewModel.Accounts)
                {
                    info.Direction = OrderDirection;
                }
            }
            else if (IsCollateralSelectSell)
            {
                if (QtyTypeInfo != null)
                {
                    if (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2 || QtyTypeInfo.Qty_type == 14)
                    {
                        ShortCutName = "可用数量";
                    }
                }
                foreach (var info in AccountViewModel.Accounts)
                {
                    info.Direction = OrderDirection;
                }
            }
            else if (IsRZRQChecked)
            {
                // AvailableTitle is set only in the RZRQ branch and the last branch; the
                // collateral branches keep whatever title was shown before.
                AvailableTitle = "可融总量";

                if (QtyTypeInfo != null)
                {
                    if (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2 || QtyTypeInfo.Qty_type == 14)
                    {
                        ShortCutName = "可用保证金";
                    }
                }
                foreach (var info in AccountViewModel.Accounts)
                {
                    info.Direction = OrderDirection;
                }
            }
            else
            {
                AvailableTitle = "可还总量";

                if (QtyTypeInfo != null)
                {
                    // This branch accepts only qty types 1 and 2, so with type 14 the previous
                    // shortcut label stays.
                    if (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2)
                    {
                        ShortCutName = IsSelectBuy ? "可用资金" : "可卖数量";
                    }
                }
                foreach (var info in AccountViewModel.Accounts)
                {
                    info.Direction = OrderDirection;
                }
            }

            // The labels depend only on IsRZRQChecked, so HKHQ mode and the collateral flags also
            // show the repayment labels.
            if (IsRZRQChecked)
            {
                BuyDirText = "融资买入";
                SellDirText = "融券卖出";
            }
            else
            {
                BuyDirText = "买券还券";
                SellDirText = "卖券还款";
            }

            if (SplitOrderParamModel != null)
            {
                SplitOrderParamModel.SetButtonStyle(ButtonStyle);
            }
            // Called last so the eligibility warning uses the side and mode that were just set.
            TipsForTargetCode();
        }

        /// <summary>
        /// 合约代码改变操作
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="code"></param>
        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            // The refresh block needs both a real change and a non-null code. QtyTypeInfo must be
            // non-null here because Qty_type is read without a check.
            if (isChanged && code != null)
            {
                SelectedContractCode = code;
                StrategyParamModel.SetStrategyDefaultTime(code);

                // Bonds hide the price type under any strategy. For a non-bond under a non-normal
                // strategy the visibility is left as it was.
                if (code != null && code.IsBond)
                {
                    IsPriceTypeVisiable = false;
                }
                else if (StrategyParamModel.IsNomalTrade)
                {
                    if (IsSelectSell && IsRZRQChecked)
                    {
                        IsPriceTypeVisiable = false;
                    }
                    else
                    {
                        IsPriceTypeVisiable = ConfigCenter.Instance.IsPriceTypeVisiable;
                    }
                }

                foreach (var item in AccountViewModel.Accounts)
                {
                    // Each account reloads its stock debt, its position for the current quantity
                    // type and its margin ratios for the new code before the warning is shown.
                    item.SetStockDebt(code.CodeNo);

                    item.SetPosition(code.CodeNo, QtyTypeInfo.Qty_type);
                    GetMarginLevel(item);
                }
                TipsForTargetCode();
            }
            // The base handler runs on every call, including unchanged or null codes.
            base.OnStockCodeChanged(isChanged, code);

            // The split-order limit is updated only after the base handler, and only for a real
            // change to a non-null code.
            if (SplitOrderParamModel != null && code != null && isChanged)
            {
                SplitOrderParamModel.SetSplitLimitMaxQty(_calcParam);
            }
        }

        protected override void ChangeKJQ()
        {
            // The buy side, ordinary or collateral, uses ShortCutValue1 to 5 and the sell side
            // uses 6 to 10. With neither side selected, KJQty1 to 5 keep their earlier values, but
            // their texts below are rebuilt.
            if ((IsCollateralSelectBuy || IsSelectBuy))
            {
                KJQty1 = Math.Round(_localConfig.ShortCutValue1, _quickQtyDec);
                KJQty2 = Math.Round(_localConfig.ShortCutValue2, _quickQtyDec);
                KJQty3 = Math.Round(_localConfig.ShortCutValue3, _quickQtyDec);
                KJQty4 = Math.Round(_localConfig.ShortCutValue4, _quickQtyDec);
                KJQty5 = Math.Round(_localConfig.ShortCutValue5, _quickQtyDec);
            }
            else if (IsCollateralSelectSell || IsSelectSell)
            {
                KJQty1 = Math.Round(_localConfig.ShortCutValue6, _quickQtyDec);
                KJQty2 = Math.Round(_localConfig.ShortCutValue7, _quickQtyDec);
                KJQty3 = Math.Round(_localConfig.ShortCutValue8, _quickQtyDec);
                KJQty4 = Math.Round(_localConfig.ShortCutValue9, _quickQtyDec);
                KJQty5 = Math.Round(_localConfig.ShortCutValue10, _quickQtyDec);
            }

            // Both sides share the ShortCutType1 to 5 flags. A false flag marks a percentage: for
            // example, KJQty1 of 33.333 with _quickQtyDec 1 and ShortCutType1 false shows "33.3%".
            KJQty1_Content = Math.Round(KJQty1, _quickQtyDec) + (_localConfig.ShortCutType1 ? "" : "%");
            KJQty2_Content = Math.Round(KJQty2, _quickQtyDec) + (_localConfig.ShortCutType2 ? "" : "%");
            KJQty3_Content = Math.Round(KJQty3, _quickQtyDec) + (_localConfig.ShortCutType3 ? "" : "%");
            KJQty4_Content = Math.Round(KJQty4, _quickQtyDec) + (_localConfig.ShortCutType4 ? "" : "%");
            KJQty5_Content = Math.Round(KJQty5, _quickQtyDec) + (_localConfig.ShortCutType5 ? "" : "%");
        }

        protected override void OnSaveQtyTypeInfo()
        {
            // Nothing is written unless _needSave is set. Each key ends in modelCount, so every
            // ticket instance keeps its own setting.
            if (_needSave)
            {
                if (IsRZRQChecked)
                {
                    if (IsSelectBuy)
                    {
                        ConfigCenter.Instance.SetConfigInt(configtype, "BuyQtyType" + modelCount, QtyTypeInfo.Qty_type);
                    }
                    else if (IsSelectSell)
                    {
                        ConfigCenter.Instance.SetConfigInt(configtype, "SellQtyType" + modelCount, QtyTypeInfo.Qty_type);
                    }
                }
                else if (IsHKHQChecked)
                {
                    if (IsSelectBuy)
                    {
                        ConfigCenter.Instance.SetConfigInt(configtype, "HKHQBuyQtyType" + modelCount, QtyTypeInfo.Qty_type);
                    }
                    else if (IsSelectSell)
                    {
                        ConfigCenter.Instance.SetConfigInt(configtype, "HKHQSellQtyType" + modelCount, QtyTypeInfo.Qty_type);
                    }
                }

                // This check is separate from the mode chain above, so a collateral selection
                // writes its own key in addition to any mode key.
                if (IsCollateralSelectBuy)
                {
                    ConfigCenter.Instance.SetConfigInt(configtype, "CollateralBuyQtyType" + modelCount, QtyTypeInfo.Qty_type);
                }
                else if (IsCollateralSelectSell)
                {
                    ConfigCenter.Instance.SetConfigInt(configtype, "CollateralSellQtyType" + modelCount, QtyTypeInfo.Qty_type);
                }
                // The file is saved even when no key matched, for example in HKHQ mode with no
                // side selected.
                ConfigCenter.Instance.SaveConfig(configtype);
            }
        }

        protected override void OnLockQtyTypeChanged(bool value)
        {
            // With the global IsSplitLock option on, the lock state is stored per mode and side
            // under the same key pattern that SelectAmountType reads.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInput_Ex, "IsSplitLock"))
            {
                if (IsRZRQChecked)
                {
                    if (IsSelectBuy)
                    {
                        ConfigCenter.Instance.SetConfigBool(configtype, "BuyLockQtyType" + modelCount, value);
                    }
                    else if (IsSelectSell)
                    {
                        ConfigCenter.Instance.SetConfigBool(configtype, "SellLockQtyType" + modelCount, value);
                    }

                }
                else if (IsHKHQChecked)
                {
                    if (IsSelectBuy)
                    {
                        ConfigCenter.Instance.SetConfigBool(configtype, "HKHQBuyLockQtyType" + modelCount, value);
                    }
                    else if (IsSelectSell)
                    {
                        ConfigCenter.Instance.SetConfigBool(configtype, "HKHQSellLockQtyType" + modelCount, value);
                    }
                }

                if (IsCollateralSelectBuy)
                {
                    ConfigCenter.Instance.SetConfigBool(configtype, "CollateralBuyLockQtyType" + modelCount, value);
                }
                else if (IsCollateralSelectSell)
                {
                    ConfigCenter.Instance.SetConfigBool(configtype, "CollateralSellLockQtyType" + modelCount, value);
                }
            }
            else
            {
                // Without split locking, one GenLockQtyType flag and one GenQtyType value per
                // instance apply to every mode. The qty type is written only when _needSave is
                // set, but the lock flag always is.
                if (_needSave)
                {
                    ConfigCenter.Instance.SetConfigInt(configtype, "GenQtyType" + modelCount, QtyTypeInfo.Qty_type);
                }
                ConfigCenter.Instance.SetConfigBool(configtype, "GenLockQtyType" + modelCount, value);
            }

            ConfigCenter.Instance.SaveConfig(configtype);
        }

        protected override void SelectAmountType()
        {
            // Each call passes a lock key, a qty-type key and a _localConfig value for that side,
            // using the same key names that OnSaveQtyTypeInfo and OnLockQtyTypeChanged write.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInput_Ex, "IsSplitLock"))
            {
                if (IsRZRQChecked)
                {
                    if (IsSelectBuy)
                    {
                        SetLockQtyHelper("BuyLockQtyType" + modelCount, "BuyQtyType" + modelCount, _localConfig.BuyAmountType);
                    }
                    else if (IsSelectSell)
                    {
                        SetLockQtyHelper("SellLockQtyType" + modelCount, "SellQtyType" + modelCount, _localConfig.SellAmountType);
                    }
                }
                else if (IsHKHQChecked)
                {
                    if (IsSelectBuy)
                    {
                        SetLockQtyHelper("HKHQBuyLockQtyType" + modelCount, "HKHQBuyQtyType" + modelCount, _localConfig.BuyAmountType);
                    }
                    else if (IsSelectSell)
                    {
                        SetLockQtyHelper("HKHQSellLockQtyType" + modelCount, "HKHQSellQtyType" + modelCount, _localConfig.SellAmountType);
                    }
                }

                // As in the save methods, the collateral pair is handled outside the mode chain.
                // When both a mode side and a collateral flag are set, both helper calls run, the
                // collateral one last.
                if (IsCollateralSelectBuy)
                {
                    SetLockQtyHelper("CollateralBuyLockQtyType" + modelCount, "CollateralBuyQtyType" + modelCount, _localConfig.CollateralBuyType);
                }
                else if (IsCollateralSelectSell)
                {
                    SetLockQtyHelper("CollateralSellLockQtyType" + modelCount, "CollateralSellQtyType" + modelCount, _localConfig.CollateralSellType);
                }
            }
            else
            {
                // 是否打开锁定股数
                if (ConfigCenter.Instance.GetConfigBool(configtype, "GenLockQtyType" + modelCount))
                {
                    // When the shared lock is on, the shared GenQtyType key is used for every mode
                    // and side.
                    SetLockQtyHelper("GenLockQtyType" + modelCount, "GenQtyType" + modelCount, _localConfig.Goal_Qty_type);
                }
                else
                {
                    // When the shared lock is off, the per-mode qty-type keys are read, still
                    // paired with the shared GenLockQtyType key.
                    if (IsRZRQChecked)
                    {
                        if (IsSelectBuy)
                        {
                            SetLockQtyHelper("GenLockQtyType" + modelCount, "BuyQtyType" + modelCount, _localConfig.BuyAmountType);
                        }
                        else if (IsSelectSell)
                        {
                            SetLockQtyHelper("GenLockQtyType" + modelCount, "SellQtyType" + modelCount, _localConfig.SellAmountType);
                        }
                    }
                    else if (IsHKHQChecked)
                    {
                        if (IsSelectBuy)
                        {
                            SetLockQtyHelper("GenLockQtyType" + modelCount, "HKHQBuyQtyType" + modelCount, _localConfig.BuyAmountType);
                        }
                        else if (IsSelectSell)
                        {
                            SetLockQtyHelper("GenLockQtyType" + modelCount, "HKHQSellQtyType" + modelCount, _localConfig.SellAmountType);
                        }
                    }

                    if (IsCollateralSelectBuy)
                    {
                        SetLockQtyHelper("GenLockQtyType" + modelCount, "CollateralBuyQtyType" + modelCount, _localConfig.CollateralBuyType);
                    }
                    else if (IsCollateralSelectSell)
                    {
                        SetLockQtyHelper("GenLockQtyType" + modelCount, "CollateralSellQtyType" + modelCount, _localConfig.CollateralSellType);
                    }
                }
            }
        }

        /// <summary>
        /// Warnings appear only in RZRQ mode with a selected code. A stock counts as eligible when
        /// any list entry matches both its StockCode and its exchange; HKHQ mode, repayment mode or
        /// no selected side give no warning.
        /// </summary>
        void TipsForTargetCode()
        {
            if (SelectedContractCode != null && IsRZRQChecked)
            {
                if (IsSelectBuy)
                {
                    // For buys the financing underlying list is checked; for sells, below, the
                    // securities-lending list is checked.
                    if (RzrqAvailableMarginHelper.AvailableMarginHelper.FinaMarginUnderlyList.FirstOrDefault(p => p.StockCode == SelectedContractCode.StockCode && p.Exchange_no == SelectedContractCode.ExchangeNo) == null)
                    {
                        MessageLogCenter.Instance.AddErrorMessage("该票：" +
                            SelectedContractCode.StockName + "非融资标的，请注意！", 0, 0, null, null, false);
                    }
                }
                else if (IsSelectSell)
                {
                    if (RzrqAvailableMarginHelper.AvailableMarginHelper.LoanMarginUnderlyList.FirstOrDefault(p => p.StockCode == SelectedContractCode.StockCode && p.Exchange_no == SelectedContractCode.ExchangeNo) == null)
                    {
                        MessageLogCenter.Instance.AddErrorMessage("该票：" +
                            SelectedContractCode.StockName + "非融券标的，请注意！", 0, 0, null, null, false);
                    }
                }
            }
        }

        /// <summary>
        /// Both ratios are reset to 0 first, so an account with no pass entry or no matching margin
        /// row ends up with 0 rather than a ratio from an earlier stock.
        /// </summary>
        void GetMarginLevel(AccountItem item)
        {
            item.FinaMarginLevel = 0;
            item.LoanMarginLevel = 0;
            if (SelectedContractCode != null)
            {
                // The pass is found by the account's asset account number. Without a pass no
                // lookup is made at all.
                var pass = RzrqAvailableMarginHelper.AvailableMarginHelper.PassNoList.FirstOrDefault(o => o.asset_acco_no == item.AccountInfo.AssetAccoNo);
                if (pass != null)
                {
                    Operator oper = OperatorManager.Instance.GetOperatorInfo();
                    // This starts a chain of seven lookups from most to least specific: company
                    // plus pass plus exchange plus code; then pass, exchange and code; then
                    // company, pass, exchange and code 0; then pass, exchange and code 0; then
                    // company, exchange and code 0; then exchange and code; and finally exchange
                    // and code 0.
                    var marginLevel = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => (o.co_no == oper.CommonDTO.opor_co_no && o.pass_no == pass.pass_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == SelectedContractCode.CodeNo));
                    if (marginLevel == null)
                    {
                        marginLevel = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => (o.pass_no == pass.pass_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == SelectedContractCode.CodeNo));
                        if (marginLevel == null)
                        {
                            // Rows with stock_code_no 0 act as exchange-wide defaults. For
                            // example, if the only rows for this pass and exchange have code 0 and
                            // no company match, the fourth lookup returns the row.
                            marginLevel = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => (o.co_no == oper.CommonDTO.opor_co_no && o.pass_no == pass.pass_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0));
                            if (marginLevel == null)
                            {
                                marginLevel = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => (o.pass_no == pass.pass_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0));
                                if (marginLevel == null)
                                {
                                    marginLevel = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => (o.co_no == oper.CommonDTO.opor_co_no && o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0));
                                    if (marginLevel == null)
                                    {
                                        // The last two lookups ignore pass and company, so any row
                                        // for the exchange can supply the ratios.
                                        marginLevel = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => (o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == SelectedContractCode.CodeNo));
                                        if (marginLevel == null)
                                        {
                                            marginLevel = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => (o.exch_no == SelectedContractCode.ExchangeNo && o.stock_code_no == 0));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The first match supplies both the financing and the securities-lending ratio
                    // together.
                    if (marginLevel != null)
                    {
                        item.FinaMarginLevel = marginLevel.fina_marg_ratio;
                        item.LoanMarginLevel = marginLevel.secu_loan_marg_ratio;
                    }
                }
            }
        }

        /// <summary>
        /// This model may be null; every use in this class checks for null first.
        /// </summary>
        private SplitOrderParamModel _SplitOrderParamModel;
        public SplitOrderParamModel SplitOrderParamModel
        {
            get { return _SplitOrderParamModel; }
            set { this.SetProperty(ref _SplitOrderParamModel, value); }
        }

        private MultiAccountViewModel _AccountViewModel;
        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set
            {
                this.SetProperty(ref _AccountViewModel, value);

            }
        }

        private Visibility _baseProdVisi;
        private OrderQtyTypeInfo _baseProdInfo;
        private StrategyParamModel _StrategyParamModel;
        private bool? isAllSelected;
        public int totalAccountCount;
        private bool _ListIsChecked;
        private SubscriptionToken token;
        private Visibility _IsPreOrder;
        private ICommand okPreOrderCommand;
        private bool resetcalc;
        private double TotalCurrentHoldQty;
        private double TotalBeginHoldQty;
        private double TotalBeginAmt;
        private double TotalAvailableQty;
        private double TotalAvailableMargin;
        private double TotalAmtForShortCut;
        private double TotalAvailableAmt;
        private double TotalQtyForShortCut;
        private double TotalMQHQQtyForShortCut;
        private double TotalQtyForRZRQ;
        private double TotalAmtForRZRQ;
        private double TotalWeightRatio;
        private double TotalNAV;
        private int intqtytype;
        private int intallottype;
        private int traderdir;
        private int minunit;
        private Thread newThread;

        /// <summary>
        /// 组Id选中改变操作
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="accountGroup"></param>
        public void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            // accountGroup is dereferenced without a check, so the caller must pass a non-null
            // group.
            GroupID = accountGroup.GroupID;

            // The list is rebuilt with one entry per distinct PdNo, named after the first account
            // in that group, and the first entry is selected. That selection is null when there
            // are no accounts.
            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            //委托类型初始化
            foreach (var accountItem in from o in AccountViewModel.Accounts group o by o.PdNo into g select g)
            {
                BaseProdInfos.Add(new OrderQtyTypeInfo(accountItem.First().ProductName, accountItem.First().PdNo));
            }

            BaseProdInfo = BaseProdInfos.FirstOrDefault();

            // Fresh available-margin figures are looked up for each account by product number,
            // asset account number and exchange group together. Accounts with no match keep their
            // previous FreeMargin values.
            var list = RzrqAvailableMarginHelper.AvailableMarginHelper.GetUpdateList();

            foreach (var model in AccountViewModel.Accounts)
            {
                var temp = list.FirstOrDefault(o => o.Product_No == model.AccountInfo.ProductNo && o.AssetAccoNo == model.AccountInfo.AssetAccoNo && o.Exch_group_No == model.AccountInfo.ExchGroupNo);
                if (temp != null)
                {
                    model.FreeMargin = temp.OrderAvailable;
                    model.AssetAccoFreeMargin = temp.AssetAccoOrderAvailable;
                }
                // Stock debt and position are refreshed only while a code is selected, and they
                // read QtyTypeInfo.Qty_type without a null check. Amount debt and margin ratios
                // are refreshed for every account.
                if (SelectedContractCode != null)
                {
                    model.SetStockDebt(SelectedContractCode.CodeNo);
                    model.SetPosition(SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);
                }
                model.SetAmtDebt();

                GetMarginLevel(model);
            }

            // The current allot type is remembered before the list is re-initialised and then
            // re-applied, so the user's choice survives the group change. AllotTypeInfo must be
            // non-null here.
            int type = AllotTypeInfo.Qty_type;
            AllotTypeInfosInit();
            SetAllotType(type);
            // The totals are gathered last, after every account has its new margin, debt and
            // position values.
            GetAggregateData();
        }
    }
}
