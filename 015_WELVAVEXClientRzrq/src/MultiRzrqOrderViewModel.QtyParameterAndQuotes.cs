/*
 * Keeps the select-all checkbox of a multi-account order form in step with the account list, and
 * turns each account's order quantity into a QtyParameter figure. DoChangeQtyParameter chooses a
 * formula by intqtytype and reads Price, RealTimeData, _calcParam.Dir, traderdir and the buy/sell
 * selection, so these must hold current values when it runs. OnReceivedQuotation is the path by
 * which a new quote reaches _calcParam, Price, the split-order model, the account model and the
 * strategy model. DoUpdateData rebinds position data for a snapshot of the current accounts.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using System;
using System.Collections.Generic;
using System.Linq;
using TradeBase;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqOrderViewModel : TradeBaseViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Derives a three-state value, stores it in IsAllSelected and returns it: true, false, or
        /// null for a partial selection.
        /// </summary>
        public bool? ReSetAllCheckBox()
        {
            // With no account model or no account list, false is returned and IsAllSelected is
            // left unchanged.
            if (this.AccountViewModel == null || this.AccountViewModel.Accounts == null)
            {
                return false;
            }
            // Applies when some but not all accounts are in ViewingInfos. For example, with 10
            // accounts, 4 of them in ViewingInfos and GetTotalAccountCount returning 4, the box
            // shows checked. Intersect uses the default equality of the elements.
            if (ViewingInfos.Count != 0 && ViewingInfos.Count != this.AccountViewModel.Accounts.Count
                && GetTotalAccountCount() == this.AccountViewModel.Accounts.Intersect(ViewingInfos).Count())
            {
                IsAllSelected = true;
            }
            else if (GetTotalAccountCount() == this.AccountViewModel.Accounts.Count)
            {
                // Also checked when GetTotalAccountCount matches the full account count, whatever
                // ViewingInfos holds.
                IsAllSelected = true;
            }
            else if (GetTotalAccountCount() == 0)
            {
                IsAllSelected = false;
            }
            else
            {
                IsAllSelected = null;//三态
            }

            return IsAllSelected;
        }

        /// <summary>
        /// Recomputes item.QtyParameter from item.OrderQty, an effective price and a per-account
        /// base chosen by intqtytype; most cases give a percentage.
        /// </summary>
        private void DoChangeQtyParameter(AccountItem item)
        {
            // Without a contract code, a price or an item, the method returns before touching the
            // item or its flag.
            if (this.SelectedContractCode == null)
                return;
            if (this.SelectedContractCode.Code == null)
                return;

            double price;
            if (this.Price == null) return;
            if (item == null) return;
            // The flag stays false while QtyParameter is written and is set back to true at the
            // end. An exception in the switch leaves it false.
            item.m_IsNeedChangeQtyParameter = false;

            price = this.Price.Value;
            // && binds tighter than ||, so this branch needs a Price below 0.00001 and a non-null
            // RealTimeData.
            if (this.Price == null || this.Price < 0.00001 && this.RealTimeData != null)
            {
                if (this.PriceText != "保护限价")
                {
                    // Only an exact zero is replaced: _calcParam.Dir 1, 5 or 8 takes
                    // UpperLimitPrice, 2, 6 or 7 takes LowerLimitPrice, and any other value takes
                    // LastPrice. A positive price below 0.00001 passes through as it is.
                    price = (price == 0) ? ((this.RealTimeData == null) ? 0 : (_calcParam.Dir == 1 || _calcParam.Dir == 5 || _calcParam.Dir == 8) ? this.RealTimeData.UpperLimitPrice : (_calcParam.Dir == 2 || _calcParam.Dir == 6 || _calcParam.Dir == 7) ? this.RealTimeData.LowerLimitPrice : this.RealTimeData.LastPrice) : price;
                    // If the limit price chosen is not positive, LastPrice is used instead, so the
                    // price is never left at zero when a quote exists.
                    if (price <= 0)
                    {
                        price = this.RealTimeData == null ? 0 : this.RealTimeData.LastPrice;
                    }
                }
                else
                {
                    //保护限价需保留空的状态
                    price = price == 0 ? ((this.RealTimeData == null) ? 0 : (_calcParam.Dir == 1 || _calcParam.Dir == 5 || _calcParam.Dir == 8) ? this.RealTimeData.UpperLimitPrice : (_calcParam.Dir == 2 || _calcParam.Dir == 6 || _calcParam.Dir == 7) ? this.RealTimeData.LowerLimitPrice : this.RealTimeData.LastPrice) : price;
                }
            }
            if (this.SelectedContractCode != null && this.SelectedContractCode.Code != null)
            {
                // Unlisted types reach default and keep the previous QtyParameter. Branches
                // guarded by price > 0 do the same when there is no usable price, whereas cases 9,
                // 10 and 27 reset it to 0.
                switch (intqtytype)
                {
                    case 1:
                        item.QtyParameter = item.OrderQty;
                        break;
                    case 2:
                        // Example: OrderQty 5000 at price 12.5 gives 62500 / 10000 = 6.25.
                        item.QtyParameter = (item.OrderQty * price) / 10000;
                        break;
                    case 14:
                        // The same amount as case 2, scaled by MarginLevelValue(item). A factor of
                        // 2 turns 6.25 into 12.5.
                        item.QtyParameter = (item.OrderQty * price) / 10000 * MarginLevelValue(item);
                        break;
                    case 3:
                    case 8:
                        // Case 3 divides by the current NAV and case 8 by BeginNAV. OrderQty 1000
                        // at price 10 against a NAV of 200000 gives 10000 / 200000 * 100 = 5.
                        double nav = intqtytype == 3 ? item.AccountInfo.NAV : item.AccountInfo.BeginNAV;
                        item.QtyParameter = item.OrderQty * price / nav * 100;
                        break;
                    case 4:
                        item.QtyParameter = item.OrderQty / item.StockPositionInfo.CurrentQty * 100;
                        break;
                    case 5:
                        // traderdir 5 or 6 is checked first and uses FreeMargin. After that, the
                        // buy selection or traderdir 1 uses Available funds, and the sell
                        // selection or traderdir 2 uses the orderable position quantity.
                        if ((traderdir == 5 || traderdir == 6) && price > 0)
                        {
                            item.QtyParameter = item.OrderQty * price / item.FreeMargin * 100;
                        }
                        else if (price > 0 && (this.IsSelectBuy || traderdir == 1))
                        {
                            item.QtyParameter = item.OrderQty * price / item.AccountInfo.Available * 100;
                        }
                        else if (price > 0 && (this.IsSelectSell || traderdir == 2))
                        {
                            item.QtyParameter = item.OrderQty / item.StockPositionInfo.OrderAvailableQty * 100;
                        }
                        break;
                    case 7:
                        item.QtyParameter = item.OrderQty / item.StockPositionInfo.BeginQty * 100;
                        break;
                    case 9:
                        var BeginEvaluNAVAsset = item.AccountInfo.BeginEvaluNAVAsset;
                        if (price > 0 && BeginEvaluNAVAsset > 0)
                            item.QtyParameter = item.OrderQty * price / BeginEvaluNAVAsset * 100;
                        else
                            item.QtyParameter = 0;
                        break;
                    case 10:
                        var ProductBeginEvaluNAVAsset = item.AccountInfo.ProductBeginEvaluNAVAsset;
                        if (price > 0 && ProductBeginEvaluNAVAsset > 0)
                            item.QtyParameter = item.OrderQty * price / ProductBeginEvaluNAVAsset * 100;
                        else
                            item.QtyParameter = 0;
                        break;
                    case 28:
                        if (price <= 0)
                            break;
                        // Example: OrderQty 100 at price 20 with a margin level of 0.5 and
                        // FreeMargin 50000 gives 100 * 20 * 0.5 * 100 / 50000 = 2.
                        item.QtyParameter = item.OrderQty * price * MarginLevelValue(item) * 100 / item.FreeMargin;
                        break;
                    case 12:
                        if (this.IsSelectBuy || traderdir == 1)
                        {
                            // On the buy side the price is not used: the quantity itself is taken
                            // as a percentage of MarginDebt.
                            item.QtyParameter = item.OrderQty * 100 / item.MarginDebt;
                        }
                        else if (price > 0)
                        {
                            item.QtyParameter = item.OrderQty * price * 100 / item.FinancingLiabilities;
                        }
                        break;
                    case 17:
                        if (price <= 0)
                            break;
                        item.QtyParameter = item.OrderQty * price * 100 / item.AccountInfo.AllAsset;
                        break;
                    case 11:
                        if (price <= 0)
                            break;
                        item.QtyParameter = item.OrderQty * price * 100 / item.AccountInfo.ProductNAV;
                        break;
                    case 19:
                        if (price <= 0)
                            break;
                        item.QtyParameter = item.OrderQty * price * 100 / item.AccountInfo.PdAllAsset;
                        break;
                    case 23://期初保证金
                        // Both money branches divide by BeginAmt, while the sell branch compares
                        // the quantity with BeginQty.
                        if ((traderdir == 5 || traderdir == 6) && price > 0)
                        {
                            item.QtyParameter = item.OrderQty * price * 100 / item.AccountInfo.BeginAmt;
                        }
                        else if (price > 0 && (this.IsSelectBuy || traderdir == 1))
                        {
                            item.QtyParameter = item.OrderQty * price * 100 / item.AccountInfo.BeginAmt;
                        }
                        else if (price > 0 && (this.IsSelectSell || traderdir == 2))
                        {
                            item.QtyParameter = item.OrderQty / item.StockPositionInfo.BeginQty * 100;
                        }
                        break;
                    case 27:
                        // The divisor is a per-product value looked up from the
                        // ProductAssetChangeDC instance. A non-positive result or price sets the
                        // parameter to 0.
                        var tmpValue = ProductAssetChangeDC.Ins.GetChangeValueByProductNo(item.AccountInfo.ProductNo);
                        if (price > 0 && tmpValue > 0)
                            item.QtyParameter = item.OrderQty * price / tmpValue * 100;
                        else
                            item.QtyParameter = 0;
                        break;
                    default:
                        break;
                }
            }
            item.m_IsNeedChangeQtyParameter = true;
        }

        #region 行情刷新  后货币重绘
        /// <summary>
        /// The base handler runs before the null check, so it also receives null quotes.
        /// </summary>
        public override void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice)
        {
            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
            if (marketData == null)
            {
                return;
            }
            if (_calcParam != null)
            {
                // The quote is stored in _calcParam only when _calcParam exists.
                _calcParam.RealTimeData = marketData;
            }
            // Price is recalculated from the selected price gear on every quote, so a price
            // already on the form is replaced.
            this.Price = GetPriceByGearSelected();
            // The trailing 0 is passed as it is to the split-order model's quote handler.
            SplitOrderParamModel.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice, 0);

            // Passes the quote's Volumes to the account model and then updates the strategy
            // model's price decimals from the same quote.
            AccountViewModel.SetStrikeQty(marketData.Volumes);
            StrategyParamModel.QuotSetPriceDecimal(marketData);
        }

        #endregion
        /// <summary>
        /// 数据刷新
        /// </summary>
        public void DoUpdateData()
        {
            if (AccountViewModel != null && AccountViewModel.Accounts != null)
            {
                List<AccountItem> accounts = new List<AccountItem>();
                // Copies the accounts into a new list, so the binding works on a snapshot and not
                // on the live collection.
                accounts.AddRange(AccountViewModel.Accounts.ToList());
                try
                {
                    Binding_Accounts2StockPositionInfosEx(accounts);

                }
                catch (Exception ex)
                {

                    // Failures are logged at Debug level with the message only and are not
                    // rethrown, so a failed refresh keeps the earlier bindings.
                    LogHelper.Logger.Debug(ex.Message);

                }


            }
        }

    }
}
