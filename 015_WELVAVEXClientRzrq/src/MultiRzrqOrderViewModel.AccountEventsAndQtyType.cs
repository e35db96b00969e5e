/*
 * Handles per-account events and quantity-type logic for a multi-account margin-trading order view
 * model. When the user edits an account's order quantity, it converts that quantity back into the
 * account's QtyParameter as a percentage of whichever base the selected quantity type names, such
 * as net asset value, holdings, free margin or liabilities. It also rebuilds the shared
 * _calcParam, choosing an entrust direction from the RZRQ, HKHQ and collateral selections. When
 * the quantity type changes, it updates the labels and visibility flags the view binds to. Most
 * handlers finish by calling GetAggregateData so totals follow each per-account change.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract.ViewModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using Telerik.Windows.Controls;
using WELVAVEX.Client.MessageManager;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using TradeBase;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资融券订单ViewModel
    /// </summary>
    public partial class MultiRzrqOrderViewModel : TradeBaseViewModel, IQuotaCallBack
    {

        /// <summary>
        /// After the set of selected accounts changes, quantities are recomputed through
        /// DoChangeAsync first, and only then are totals re-aggregated, so the totals include the
        /// new selection.
        /// </summary>
        public void OnAccountsSelectedChanged(List<AccountItem> accounts)
        {
            DoChangeAsync(null, true, false, false);
            GetAggregateData();
        }

        /// <summary>
        /// A changed account parameter makes CalcOneQty derive that account's OrderQty from it,
        /// which is the reverse of OnAccountOrderQtyChanged, and totals are then refreshed.
        /// </summary>
        public void OnAccountParamChanged(AccountItem account)
        {
            account.OrderQty = CalcOneQty(account);
            GetAggregateData();
        }

        /// <summary>
        /// Converts account.OrderQty back into account.QtyParameter for the current intqtytype,
        /// then re-aggregates. Nothing is recalculated when no contract is selected, but totals are
        /// still refreshed. Most ratio cases yield a percentage of a base amount, converting money
        /// bases into shares at CalcPrice.
        /// </summary>
        public void OnAccountOrderQtyChanged(AccountItem account, long qty)
        {
            // CalcPrice starts as the entered price and is replaced only when that price is
            // effectively zero, meaning no limit price was typed.
            double CalcPrice = Price.Value;

            if (null != SelectedContractCode)
            {
                // With no usable entered price, the last traded price is used, rounded to the
                // contract's precision. For a buy it is capped at the upper limit, and for a sell
                // it is floored at the lower limit. Example: last 10.123 at precision 2 gives
                // 10.12; if the upper limit is 10.00, a buy uses 10.00.
                if (Price < 0.00001 && null != RealTimeData)
                {
                    CalcPrice = Math.Round(RealTimeData.LastPrice, SelectedContractCode.Precision);
                    if (IsSelectBuy)
                        CalcPrice = Math.Min(CalcPrice, RealTimeData.UpperLimitPrice);
                    else if (IsSelectSell)
                        CalcPrice = Math.Max(CalcPrice, RealTimeData.LowerLimitPrice);
                }

                // Each case writes QtyParameter from OrderQty using its own base. Unlisted
                // quantity types fall to default, which leaves QtyParameter untouched.
                switch (intqtytype)
                {
                    case ((int)SettlePropertyEnum.AOQ):

                        // AOQ expresses the order as an amount in units of 10,000. Example: 500
                        // shares at 12.34 gives 500*12.34/10000 = 0.617.
                        account.QtyParameter = (account.OrderQty * CalcPrice)/10000;
                        LogHelper.Logger.Debug("融资融券多账户订单目标计算aoq,计算单价" + CalcPrice + "订单数量" + intqtytype +
                        ":" + account.OrderQty);
                        break;
                    case ((int)SettlePropertyEnum.NAV):
                    case (int)SettlePropertyEnum.BeginNAV1:
                    case (int)SettlePropertyEnum.AllAsset:
                    case (int)SettlePropertyEnum.ProductNAV:
                    case (int)SettlePropertyEnum.PdAllAsset:
                    case (int)SettlePropertyEnum.ProductAssetPlus:
                        // All six asset-based types share one formula and differ only in which NAV
                        // figure GetNAVByQtyType returns.
                        double NAV = GetNAVByQtyType(account, intqtytype);
                        LogHelper.Logger.Debug("融资融券多账户订单目标计算aoq,账户净值" + NAV + "计算单价" + CalcPrice +
                            "订单数量" + intqtytype + ":" + 100 * account.OrderQty);
                        // NAV/CalcPrice is the number of shares the whole base could buy, so the
                        // result is the order as a percent of it. Example: NAV 1,000,000, price 10
                        // and 1,000 shares gives 100*1000/100000 = 1. A zero NAV or price yields
                        // 0, which avoids a division by zero.
                        if (IsSelectBuy && CalcPrice > 0 && NAV != 0)
                        {
                            account.QtyParameter = 100 * account.OrderQty / (NAV / CalcPrice);

                        }
                        else if (IsSelectSell && CalcPrice > 0 && NAV != 0)
                        {
                            account.QtyParameter = 100 * account.OrderQty / (NAV / CalcPrice);
                        }
                        else
                        {
                            account.QtyParameter = 0;
                        }
                        break;
                    // Percent of the current holding. Example: 200 of 1,000 held gives 20. A
                    // holding at or below 0.000001 gives 0.
                    case (int)SettlePropertyEnum.HoldQty:
                        if (account.StockPositionInfo.CurrentQty > 0.000001)
                        {
                            account.QtyParameter = 100 * account.OrderQty / (account.StockPositionInfo.CurrentQty);
                        }
                        else
                        {
                            account.QtyParameter = 0;
                        }
                        LogHelper.Logger.Debug("融资融券多账户订单目标计算aoq,持仓数量" + account.StockPositionInfo.CurrentQty +
                            "订单数量" + intqtytype + ":" + account.OrderQty);
                        break;
                    // With RZRQ checked, the base is the number of shares free margin can buy.
                    // Otherwise a buy uses available cash at CalcPrice and a sell uses the
                    // sellable quantity. If neither plain branch applies, QtyParameter keeps its
                    // previous value.
                    case (int)SettlePropertyEnum.MarginPlus:
                        if (IsRZRQChecked)
                        {
                            account.QtyParameter = 100 * account.OrderQty / (account.FreeMargin / CalcPrice);
                        }
                        else
                            if (CalcPrice > 0 && IsSelectBuy)
                            {
                                account.QtyParameter = 100 * account.OrderQty / (account.AccountInfo.Available / CalcPrice);
                            }
                            else if (account.StockPositionInfo.OrderAvailableQty > 0 && IsSelectSell)
                            {
                                account.QtyParameter = 100 * account.OrderQty / account.StockPositionInfo.OrderAvailableQty;
                            }

                        LogHelper.Logger.Debug("融资融券多账户订单目标计算aoq,可用保证金" + account.FreeMargin + "计算单价" + CalcPrice +
                            "可用资金" + account.AccountInfo.Available + "订单可用数量" + account.StockPositionInfo.OrderAvailableQty + 
                            "订单数量" + intqtytype + ":" + account.OrderQty);
                        break;
                    // Percent of the opening-day quantity, with 0 when there was no opening
                    // position.
                    case (int)SettlePropertyEnum.BeginQty1:
                        if (account.StockPositionInfo.BeginQty > 0.000001)
                        {
                            account.QtyParameter = 100 * account.OrderQty / (account.StockPositionInfo.BeginQty);
                        }
                        else
                        {
                            account.QtyParameter = 0;
                        }
                        LogHelper.Logger.Debug("融资融券多账户订单目标计算aoq,期初数量" + account.StockPositionInfo.BeginQty +
                            "订单数量" + intqtytype + ":" + account.OrderQty);
                        break;

                    // Unlike the NAV group, the formula here multiplies order value by 100 over
                    // the base rather than dividing by shares affordable, which gives the same
                    // ratio. Example: 1,000 shares at 10 against 2,000,000 gives 0.5. Both buy and
                    // sell use the same formula, and a non-positive price or base gives 0.
                    case (int)SettlePropertyEnum.BeginEvaluNAVAsset:  //期初估值净值
                        double BeginEvaluNAVAsset = account.AccountInfo.BeginEvaluNAVAsset;
                        if (IsSelectBuy && CalcPrice > 0 && BeginEvaluNAVAsset > 0)
                        {
                            account.QtyParameter = account.OrderQty.Value * CalcPrice * 100 / BeginEvaluNAVAsset;

                        }
                        else if (IsSelectSell && CalcPrice > 0 && BeginEvaluNAVAsset > 0)
                        {
                            account.QtyParameter = account.OrderQty.Value * CalcPrice * 100 / BeginEvaluNAVAsset;
                        }
                        else
                        {
                            account.QtyParameter = 0;
                        }
                        LogHelper.Logger.Debug("融资融券多账户订单目标计算aoq,期初估值净值" + BeginEvaluNAVAsset + "计算单价" + CalcPrice +
                            "订单数量" + intqtytype + ":" + account.OrderQty);
                        break;

                    // Same formula as the opening valuation case, but against the product-level
                    // valuation figure.
                    case (int)SettlePropertyEnum.ProductBeginEvaluNAVAsset:  //产品昨日估值净值
                        double ProductBeginEvaluNAVAsset = account.AccountInfo.ProductBeginEvaluNAVAsset;
                        if (IsSelectBuy && CalcPrice > 0 && ProductBeginEvaluNAVAsset > 0)
                        {
                            account.QtyParameter = account.OrderQty.Value * CalcPrice * 100 / ProductBeginEvaluNAVAsset;

                        }
                        else if (IsSelectSell && CalcPrice > 0 && ProductBeginEvaluNAVAsset > 0)
                        {
                            account.QtyParameter = account.OrderQty.Value * CalcPrice * 100 / ProductBeginEvaluNAVAsset;
                        }
                        else
                        {
                            account.QtyParameter = 0;
                        }
                        LogHelper.Logger.Debug("融资融券多账户订单目标计算aoq,产品昨日估值净值" + ProductBeginEvaluNAVAsset + "计算单价" + CalcPrice +
                            "订单数量" + intqtytype + ":" + account.OrderQty);
                        break;

                    // Free margin is first scaled up by the margin level, then turned into shares
                    // at CalcPrice. Example: free margin 500,000 at level 0.5 gives 1,000,000, so
                    // 100,000 shares at 10, and 1,000 shares gives 1. MarginLevelValue never
                    // returns 0, so the inner division is defined.
                    case (int)SettlePropertyEnum.MarginLimitRatio:
                        if (account.FreeMargin > 0.000001 && CalcPrice > 0)
                        {
                            account.QtyParameter = 100 * account.OrderQty / ((account.FreeMargin / MarginLevelValue(account)) / CalcPrice);
                        }
                        else
                        {
                            account.QtyParameter = 0;
                        }
                        LogHelper.Logger.Debug("融资融券多账户订单目标计算aoq,可用保证金" + account.FreeMargin + "计算单价" + CalcPrice + "保证金比例" + MarginLevelValue(account) +   
                            "订单数量" + intqtytype + ":" + account.OrderQty);
                        break;
                    // A buy measures OrderQty against MarginDebt directly. A sell uses
                    // FinancingLiabilities, and the expression evaluates left to right as
                    // (100*qty/liabilities)*price. Example: 100 shares, liabilities 100,000 and
                    // price 10 gives 1. A non-positive base gives 0.
                    case (int)SettlePropertyEnum.FinaLiaRatio:
                        if (IsSelectBuy)
                        {
                            if (account.MarginDebt > 0)
                            {
                                account.QtyParameter = 100 * account.OrderQty / (account.MarginDebt);
                            }
                            else
                            {
                                account.QtyParameter = 0;
                            }
                        }
                        else
                        {
                            if (account.FinancingLiabilities > 0)
                            {
                                account.QtyParameter = 100 * account.OrderQty / (account.FinancingLiabilities) * CalcPrice;
                            }
                            else
                            {
                                account.QtyParameter = 0;
                            }
                        }
                        LogHelper.Logger.Debug("融资融券多账户订单目标计算aoq,订单数量" + intqtytype + ":" + account.OrderQty);
                        break;
                    // This mirrors the MarginPlus branching but uses the opening amount BeginAmt
                    // for buys. The sell branch is gated on OrderAvailableQty yet divides by
                    // BeginQty. Unmatched branches leave QtyParameter unchanged.
                    case (int)SettlePropertyEnum.ContractValue:
                        if (IsRZRQChecked)
                        {
                            account.QtyParameter = 100 * account.OrderQty / (account.AccountInfo.BeginAmt / CalcPrice);
                        }
                        else
                            if (CalcPrice > 0 && IsSelectBuy)
                            {
                                account.QtyParameter = 100 * account.OrderQty / (account.AccountInfo.BeginAmt / CalcPrice);
                            }
                            else if (account.StockPositionInfo.OrderAvailableQty > 0 && IsSelectSell)
                            {
                                account.QtyParameter = 100 * account.OrderQty / (account.StockPositionInfo.BeginQty);
                            }
                        LogHelper.Logger.Debug("融资融券多账户订单目标计算aoq,可用保证金" + account.FreeMargin + "计算单价" + CalcPrice +
                            "可用资金" + account.AccountInfo.BeginAmt + "订单可用数量" + account.StockPositionInfo.BeginQty + 
                            "订单数量" + intqtytype + ":" + account.OrderQty);
                        break;


                    default:
                        break;
                }
            }
            // Totals are refreshed on every call, including when no contract is selected or the
            // type is unhandled.
            GetAggregateData();
        }

        /// <summary>
        /// Maps each NAV-style quantity type to its base figure. ProductAssetPlus comes from the
        /// ProductAssetChangeDC singleton keyed by product number rather than from the account, and
        /// any other type returns 0, which callers treat as no base.
        /// </summary>
        public double GetNAVByQtyType(AccountItem account, int QtyType)
        {
            switch (QtyType)
            {
                case ((int)SettlePropertyEnum.NAV):
                    return account.AccountInfo.NAV;
                case (int)SettlePropertyEnum.BeginNAV1:
                    return account.AccountInfo.BeginNAV;
                case (int)SettlePropertyEnum.AllAsset:
                    return account.AccountInfo.AllAsset;
                case (int)SettlePropertyEnum.ProductNAV:
                    return account.AccountInfo.ProductNAV;
                case (int)SettlePropertyEnum.PdAllAsset:
                    return account.AccountInfo.PdAllAsset;
                case (int)SettlePropertyEnum.ProductAssetPlus:
                    return ProductAssetChangeDC.Ins.GetChangeValueByProductNo(account.AccountInfo.ProductNo);
                default:
                    return 0;
            }
        }


        /// <summary>
        /// Opens the capital-sync confirmation dialog for the selected accounts. With none selected
        /// it only alerts the user and returns.
        /// </summary>
        public void DoSyncCapit()
        {
            if (AccountViewModel.Accounts.Count(p => p.IsSelect) == 0)
            {
                this.Alert("请勾选需同步的账户！");
                return;
            }
            List<CapitSyncInfo> models = new List<CapitSyncInfo>();

            // Several selected rows can share one asset account; only the first row per
            // AssetAccoNo contributes a CapitSyncInfo, so each asset account is synced once.
            foreach (AccountItem account in AccountViewModel.Accounts.Where(p => p.IsSelect))
            {
                if (models.FirstOrDefault(o => o.AssetAccoNo == account.AssetAccoNo) == null)
                {
                    var _temp = new CapitSyncInfo(account.AccountInfo);
                    models.Add(_temp);
                }
            }
            // The dialog model is filled with ShowConfirm before ShowDialog so the view opens with
            // the list already present.
            CapitSyncConfirmDlgViewModel _model = new CapitSyncConfirmDlgViewModel();
            _model.ShowConfirm(models);
            ShowDialog<CapitSyncConfirmDlgView>(_model);
        }



        /// <summary>
        /// Position or capital updates change the inputs of the order calculation, so the
        /// parameters are rebuilt before totals are re-aggregated.
        /// </summary>
        private void OnPosiOrCapitalChanged()
        {
            GetCalcParam();
            GetAggregateData();
        }


        /// <summary>
        /// 获取计算参数
        /// </summary>
        public override void GetCalcParam()
        {
            // After the base fills its part, only the model slots that are still null are set, so
            // values already present in _calcParam are kept.
            base.GetCalcParam();
            if (_calcParam.Model == null)
            {
                _calcParam.Model = Model;
            }
            if (_calcParam.RiskModel == null)
            {
                _calcParam.RiskModel = riskModel;
            }
            if (_calcParam.SplitOrderParamModel == null)
            {
                _calcParam.SplitOrderParamModel = SplitOrderParamModel;
            }
            if (_calcParam.StrategyParamModel == null)
            {
                _calcParam.StrategyParamModel = StrategyParamModel;
            }
            if (_calcParam.LocalConfig == null)
            {
                _calcParam.LocalConfig = _localConfig;
            }

            // Collateral buy or sell takes precedence in both modes. Otherwise RZRQ maps buy to
            // RZRQBuy, a special order to RZRQSpecialBuy, and everything else to RZRQSell.
            if (IsRZRQChecked)
            {
                if (IsCollateralSelectBuy)
                    _calcParam.Dir = (int)EntrustDirectionEnum.Buy_Unguaranteed;
                else if (IsCollateralSelectSell)
                    _calcParam.Dir = (int)EntrustDirectionEnum.Sell_Unguaranteed;
                else
                    _calcParam.Dir = IsSelectBuy ? (int)EntrustDirectionEnum.RZRQBuy : IsSpecial ? (int)EntrustDirectionEnum.RZRQSpecialBuy : (int)EntrustDirectionEnum.RZRQSell;
            }
            else
            {
                // Outside RZRQ, a buy becomes HKHQBuyMain when special and HKHQBuy otherwise,
                // while anything that is not a buy becomes HKHQSell.
                if (IsCollateralSelectBuy)
                    _calcParam.Dir = (int)EntrustDirectionEnum.Buy_Unguaranteed;
                else if (IsCollateralSelectSell)
                    _calcParam.Dir = (int)EntrustDirectionEnum.Sell_Unguaranteed;
                else
                    _calcParam.Dir = IsSelectBuy ? (IsSpecial ? (int)EntrustDirectionEnum.HKHQBuyMain : (int)EntrustDirectionEnum.HKHQBuy) : (int)EntrustDirectionEnum.HKHQSell;
            }
           
            // The account list is a snapshot of the accounts selected now, so later selection
            // changes need another GetCalcParam call. The operation-way strings are fixed codes
            // this view model always sends.
            _calcParam.IsCommand = false;
            _calcParam.IsHK = false;
            _calcParam.accounts = AccountViewModel.Accounts.Where(p => p.IsSelect).ToList();
            _calcParam.IsSplitOrder = SplitOrderParamModel != null && SplitOrderParamModel.IsDoSplitOrder;

            _calcParam.IsArithmeticTrade = (StrategyParamModel != null && StrategyParamModel.IsArithmeticTrade);
            _calcParam.NeedPrice = NeedPrice();
            _calcParam.OrderOperWay = "81";
            _calcParam.StrategyOperWay = "1081";
            _calcParam.PreOrderOperWay = "2081";
            _calcParam.PreStrategyOperWay = "3081";
            _calcParam.PriceText = PriceText;

            // Only for the plain RZRQ and collateral directions is each selected account with a
            // positive calculated quantity given AllAMT equal to the entered price. Special and
            // HKHQ directions skip this.
            if (_calcParam.Dir == (int)EntrustDirectionEnum.RZRQBuy || _calcParam.Dir == (int)EntrustDirectionEnum.RZRQSell || _calcParam.Dir == (int)EntrustDirectionEnum.Buy_Unguaranteed || _calcParam.Dir == (int)EntrustDirectionEnum.Sell_Unguaranteed)
            {
                if (AccountViewModel != null && AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count > 0)
                {
                    if (AccountViewModel.Accounts.Where(p => { return p.IsSelect && (p.CalcOrderQty??0) > 0; }).Count() > 0)
                    {
                        foreach (var acc in AccountViewModel.Accounts.Where(p => { return p.IsSelect && (p.CalcOrderQty ?? 0) > 0; }))
                        {
                            acc.AllAMT = Price.Value;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 计算保证金比例
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        double MarginLevelValue(AccountItem item)
        {
            // Chooses the margin level by the account's own direction: financing level for
            // RZRQBuy, loan level for RZRQSell and RZRQSpecialBuy. A level of 0 is replaced by 1,
            // so callers dividing by it are safe.
            if (item.Direction == (int)EntrustDirectionEnum.RZRQBuy)
            {
                if (item.FinaMarginLevel != 0)
                    return item.FinaMarginLevel;
                else
                    return 1;
            }
            else if (item.Direction == (int)EntrustDirectionEnum.RZRQSell || item.Direction == (int)EntrustDirectionEnum.RZRQSpecialBuy)
            {
                if (item.LoanMarginLevel != 0)
                    return item.LoanMarginLevel;
                else
                    return 1;
            }
            else
            {
                // Other directions treat margin as 1:1, so free margin is used unscaled.
                return 1;
            }
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override void SetQtyTypeInfo()
        {
            base.SetQtyTypeInfo();
        }


        /// <summary>
        /// Rebuilds the allocation choices each time the quantity type is set, then picks one: the
        /// first entry when unlocked, or the entry matching the locked quantity type from local
        /// config when locked.
        /// </summary>
        protected override void QtyTypeSetAllocationType(OrderQtyTypeInfo qtytype)
        {
            base.AllotTypeInfosInit();
            if (!IsLockAllot)
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
            }
            else
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(p => p.Qty_type == _localConfig.LockAllot_Qty_type);
                // A locked choice that is missing or has an empty name falls back to the first
                // entry, so AllotTypeInfo is null only when the list is empty.
                if (AllotTypeInfo == null || AllotTypeInfo.Name_type == null || AllotTypeInfo.Name_type == "")
                {
                    AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
                }
            }
        }



        /// <summary>
        /// Reacts to a new quantity type by updating base-product visibility, the account grid's
        /// code and type, and the asset-change flag. It saves collateral choices and sets the
        /// allocation label.
        /// </summary>
        protected override void OnQtyTypeChanged(bool isChanged,OrderQtyTypeInfo qtytype)
        {
            base.OnQtyTypeChanged(isChanged, qtytype);

            if (QtyTypeInfo != null)
            {
                // The base-product picker is shown only for BaseProd and BaseProdRatio, and it is
                // hidden when no quantity type is set.
                if (QtyTypeInfo.Qty_type == (int)SettlePropertyEnum.BaseProd || QtyTypeInfo.Qty_type == (int)SettlePropertyEnum.BaseProdRatio)        //标基产品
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
            // A code of 0 is passed when no contract is selected.
            AccountViewModel.SetCodeInfo(SelectedContractCode == null ? 0 : SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);
            // Both the account grid and this model track whether ProductAssetPlus is active; a
            // null qtytype sets both to false.
            AccountViewModel.IsAssetChange = qtytype?.Qty_type == (int)SettlePropertyEnum.ProductAssetPlus;
            IsAssetChange = qtytype?.Qty_type == (int)SettlePropertyEnum.ProductAssetPlus;


            // The collateral buy or sell type is written to local config only for user-driven
            // changes (isChanged) and only when the quantity type is not locked. This keeps
            // programmatic resets from overwriting the saved preference.
            if(qtytype!=null && isChanged)
            {
                if (IsCollateralSelectBuy && !IsLockQtyType)
                {
                    _localConfig.CollateralBuyType = QtyTypeInfo.Qty_type;
                }
                else if (IsCollateralSelectSell && !IsLockQtyType)
                {
                    _localConfig.CollateralSellType = QtyTypeInfo.Qty_type;
                }
            }
            if (qtytype != null)
            {
                // RZRQ offers allocation for AOQ, NAV and MarginPlus, labelled by free margin.
                // HKHQ offers it only for AOQ and NAV, labelled by available cash for buys and
                // sellable quantity for sells. Every other combination hides allocation and shows
                // the shortcut-ratio label.
                if (IsRZRQChecked)
                {
                    if(qtytype.Qty_type==(int) SettlePropertyEnum.AOQ || qtytype.Qty_type == (int)SettlePropertyEnum.NAV
                                                                       || qtytype.Qty_type == (int)SettlePropertyEnum.MarginPlus)
                    {
                        IsShowAllot = true;
                        ShortCutName = "可用保证金";
                    }
                    else
                    {
                        IsShowAllot = false;
                        ShortCutName = "快捷比例";
                    }
                }
                else if (IsHKHQChecked && IsSelectBuy)
                {
                    if(qtytype.Qty_type == (int)SettlePropertyEnum.AOQ || qtytype.Qty_type == (int)SettlePropertyEnum.NAV)
                    {
                        IsShowAllot = true;
                        ShortCutName = "可用资金";
                    }
                    else
                    {
                        IsShowAllot = false;
                        ShortCutName = "快捷比例";
                    }
                }
                else if (IsHKHQChecked && IsSelectSell)
                {
                    if (qtytype.Qty_type == (int)SettlePropertyEnum.AOQ || qtytype.Qty_type == (int)SettlePropertyEnum.NAV)
                    {
                        IsShowAllot = true;
                        ShortCutName = "可卖数量";
                    }
                    else
                    {
                        IsShowAllot = false;
                        ShortCutName = "快捷比例";
                    }
                }
                else if(IsCollateralSelectBuy || IsCollateralSelectSell)
                {
                    // Collateral mode also allows MarginPlus, and its label follows the side.
                    if (qtytype.Qty_type == (int)SettlePropertyEnum.AOQ || qtytype.Qty_type == (int)SettlePropertyEnum.NAV
                                                                      || qtytype.Qty_type == (int)SettlePropertyEnum.MarginPlus)
                    {
                        IsShowAllot = true;
                        ShortCutName = IsCollateralSelectBuy ? "可用资金" : "可卖数量";
                    }
                    else
                    {
                        IsShowAllot = false;
                        ShortCutName = "快捷比例";
                    }

                }
                else
                {
                    // Reached when no mode flag matches, for example HKHQ with neither side
                    // selected.
                    IsShowAllot = false;
                    ShortCutName = "快捷比例";
                }

            }
        }


        //标基产品
        public Visibility BaseProdVisi
        {
            // Drives visibility of the base-product controls; OnQtyTypeChanged is what sets it.
            get
            {
                return _baseProdVisi;
            }
            set
            {
                // SetProperty stores the value and raises change notification so bound controls
                // update.
                SetProperty(ref _baseProdVisi, value);
            }
        }

        /// <summary>
        /// Bindable list of base-product options; setting it through SetProperty notifies the view.
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> BaseProdInfos
        {
            get
            {
                return _baseProdInfos;
            }
            set
            {
                SetProperty(ref _baseProdInfos, value);
            }
        }

        
    }
}
