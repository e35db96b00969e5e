/*
 * Computes how many lots one selected account should trade in a multi-account futures order, and
 * records the price that account will order at. The ticket's price is moved by ShiftValue ticks
 * according to side. A raw amount is then derived according to intqtytype, either as a total
 * spread across accounts by intallottype or straight from a per-account base such as NAV, position
 * or available funds. That amount is converted to a whole count under the Futu_zero_deal setting.
 * It is capped by available funds or closeable volume for the selected side. The method reads
 * view-model state such as Price, Volume, the totals and the side flags, and writes minunit,
 * TotalAvailableAmt and several fields on the Account passed in.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Messages;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using System;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuOrderInputViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// Returns a non-negative lot count for one account. When IsAutoCalc is false and the
        /// account has its own QtyParameter, that value replaces the shared volumeforcalc. Besides
        /// the return value, it sets order_dir in aim-ratio modes, OrderPrice, and sometimes
        /// AccountInfo.LimitActualPrice on the account.
        /// </summary>
        private Int64 CalcOneQty(Account calcAccountInfo, bool IsAutoCalc = true)
        {
            // Without a contract or for an unselected account the result is 0, and no shared field
            // or account field is written.
            if (SelectedContractCode == null)
                return 0;
            if (!calcAccountInfo.IsSelect) return 0;
            // minunit is a shared field. It is used only for the close tolerance and for logging.
            // Every quantity formula below divides by SelectedContractCode.MinUnit directly, so
            // the default of 100 on the next lines does not reach them.
            minunit = SelectedContractCode.MinUnit;
            // Per-account parameter wins only for manual calculation. For example, with IsAutoCalc
            // false and QtyParameter 30, quantity is 30 even if volumeforcalc is 50.
            double quantity = (!IsAutoCalc && calcAccountInfo.QtyParameter != null) ? (double)calcAccountInfo.QtyParameter : volumeforcalc;
            LogHelper.Logger.Debug("期货多账户订单 计算,数量参数获取:" + volumeforcalc + "_" + calcAccountInfo.QtyParameter);
            // A zero contract unit would make the close tolerance below zero, so 100 is used in
            // its place.
            if (minunit == 0) minunit = 100;
            double price = (double)Price;
            // In aim-ratio modes the order direction is chosen per account by comparing its
            // current ratio, held as a fraction, against the target Volume, held as a percent.
            if (IsSelectLongAimRatio || IsSelectShortAimRatio)
            {
                if (intqtytype == 25)
                {
                    // Example: CurrMarginPropPdNav 0.12 gives 12. Against a target Volume of 20
                    // that is at or below target, so with the long aim selected order_dir becomes
                    // "110". At 25 it would become "220" instead.
                    if (calcAccountInfo.AccountInfo.CurrMarginPropPdNav * 100 <= Volume && IsSelectLongAimRatio)
                    {
                        calcAccountInfo.order_dir = "110";
                    }
                    else if (calcAccountInfo.AccountInfo.CurrMarginPropPdNav * 100 <= Volume && IsSelectShortAimRatio)
                    {
                        calcAccountInfo.order_dir = "210";
                    }
                    else if (calcAccountInfo.AccountInfo.CurrMarginPropPdNav * 100 > Volume && IsSelectLongAimRatio)
                    {
                        calcAccountInfo.order_dir = "220";
                    }
                    else if (calcAccountInfo.AccountInfo.CurrMarginPropPdNav * 100 > Volume && IsSelectShortAimRatio)
                    {
                        calcAccountInfo.order_dir = "120";
                    }
                }
                else if (intqtytype == 26)
                {
                    // Same four-way choice as the margin case, but measured with the market-value
                    // ratio for quantity type 26.
                    if (calcAccountInfo.AccountInfo.MarketValuePropPdNav * 100 <= Volume && IsSelectLongAimRatio)
                    {
                        calcAccountInfo.order_dir = "110";
                    }
                    else if (calcAccountInfo.AccountInfo.MarketValuePropPdNav * 100 <= Volume && IsSelectShortAimRatio)
                    {
                        calcAccountInfo.order_dir = "210";
                    }
                    else if (calcAccountInfo.AccountInfo.MarketValuePropPdNav * 100 > Volume && IsSelectLongAimRatio)
                    {
                        calcAccountInfo.order_dir = "220";
                    }
                    else if (calcAccountInfo.AccountInfo.MarketValuePropPdNav * 100 > Volume && IsSelectShortAimRatio)
                    {
                        calcAccountInfo.order_dir = "120";
                    }
                }

                // Runs once for each computed account while an aim-ratio side is selected, after
                // order_dir has been set for it.
                GetAssetMarginRatioAimSync(0);
            }

            // Buy sides, and aim-ratio accounts whose direction is "110" or "120", move the price
            // up by whole ticks. Every other case moves it down. Example: Price 3500, ShiftValue
            // 2, StepPrice 0.2 gives 3500.4 here and 3499.6 in the else branch. A fractional
            // ShiftValue such as 2.7 is truncated to 2 ticks by the cast.
            if (IsSelectBuyClose || IsSelectBuyOpen || IsSelectBuyCloseToday || calcAccountInfo.order_dir == "110" || calcAccountInfo.order_dir == "120")
            {
                LogHelper.Logger.Debug("期货多账户订单 计算,价格计算:" + price + "_" + ShiftValue + "_" + SelectedContractCode.StepPrice);
                price = price + (long)ShiftValue * (double)SelectedContractCode.StepPrice;
            }
            else
            {
                LogHelper.Logger.Debug("期货多账户订单 计算,价格计算:" + price + "_" + ShiftValue + "_" + SelectedContractCode.StepPrice);
                price = price - (long)ShiftValue * (double)SelectedContractCode.StepPrice;
            }

            Int64 TotalAllocatedQty = 0, AllocatedQty = 0;
            double AllocatedAmt = 0;

            // Futu_zero_deal picks the conversion used for quantities: 1 uses ConvertToRoundInt64
            // and 0 uses ConvertToInt64. With any other value the totals and the final
            // AllocatedQty stay 0.
            int Futu_zero_deal = ConfigCenter.Instance.GetConfigInt(ConfigType.期货, "Futu_zero_deal", 0);

            switch (intqtytype)
            {
                // These three types first compute one total lot count for the whole order. That
                // total is then shared out to this account by intallottype, so only AllocatedAmt
                // carries the account's share.
                case 1:
                case 2:
                case 14:
                    {
                        if (intqtytype == 1)
                        {
                            // Type 1 treats the parameter as a lot count directly.
                            TotalAllocatedQty = CalculateHelper.ConvertToRoundInt64(quantity);
                        }
                        else if (intqtytype == 2)
                        {
                            // The amount parameter is scaled by 1E4 before dividing by the value
                            // of one lot. Example: quantity 100, price 4000, MinUnit 10 gives
                            // 1,000,000 / 4000 / 10 = 25 lots.
                            double tmpQty = (quantity * 1E4) / price / SelectedContractCode.MinUnit;
                            if (Futu_zero_deal == 1)
                            {
                                TotalAllocatedQty = CalculateHelper.ConvertToRoundInt64(tmpQty);
                            }
                            else if (Futu_zero_deal == 0)
                            {
                                TotalAllocatedQty = CalculateHelper.ConvertToInt64(tmpQty);
                            }
                            LogHelper.Logger.Debug("期货多账户订单 计算,绝对金额数量计算:" + quantity + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + TotalAllocatedQty);
                        }
                        else
                        {
                            // Divides by the margin of one lot instead of its full value. Example:
                            // quantity 100, price 4000, MinUnit 10, MarginRatio 0.1 gives
                            // 1,000,000 / 4000 = 250 lots.
                            double tmpQtyy = (quantity * 1E4) / (price * SelectedContractCode.MinUnit * calcAccountInfo.MarginRatio);
                            if (Futu_zero_deal == 1)
                            {
                                TotalAllocatedQty = CalculateHelper.ConvertToRoundInt64(tmpQtyy);
                            }
                            else if (Futu_zero_deal == 0)
                            {
                                TotalAllocatedQty = CalculateHelper.ConvertToInt64(tmpQtyy);
                            }
                            LogHelper.Logger.Debug("期货多账户订单 计算,绝对保证金数量计算:" + quantity + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.MarginRatio + "_" + TotalAllocatedQty);
                        }
                        // Shares TotalAllocatedQty out by float balance (1), by closeable or
                        // available amount (2), by weight (3) or equally (4). Any other allocation
                        // type leaves AllocatedAmt at 0.
                        switch (intallottype)
                        {
                            case 1:
                                // The share stays 0 unless both the total and this account's float
                                // balance are positive. Example: 3,000,000 of 10,000,000 with a
                                // total of 25 lots gives 7.5.
                                if (TotalFloatBalance > 0 && calcAccountInfo.AccountInfo.FloatBalance > 0)
                                    AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.AccountInfo.FloatBalance / TotalFloatBalance) * TotalAllocatedQty);
                                break;
                            case 2:
                                // Rewrites the shared TotalAvailableAmt on every call, summing
                                // Available over selected accounts whose Available is not
                                // negative.
                                TotalAvailableAmt = Accounts.Where(o => o.IsSelect && o.AccountInfo.Available >= 0).Sum(o => o.AccountInfo.Available);
                                // For non-opening sides the share follows this account's
                                // CanCloseVolume over TotalAvailableQty. Example: 40 of 100
                                // closeable with 25 lots gives 10.
                                if (!IsSelectBuyOpen && !IsSelectSellOpen && TotalAvailableQty > 0 && calcAccountInfo.FutuPositionInfo.CanCloseVolume > 0)
                                {
                                    AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.FutuPositionInfo.CanCloseVolume / TotalAvailableQty) * TotalAllocatedQty);
                                }
                                else if (IsSelectBuyOpen || IsSelectSellOpen)
                                {
                                    // Opening sides share by available funds instead. An account
                                    // with zero or negative Available gets 0.
                                    if (TotalAvailableAmt > 0 && calcAccountInfo.AccountInfo.Available > 0)
                                    {
                                        AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.AccountInfo.Available / TotalAvailableAmt) * TotalAllocatedQty);
                                    }
                                }
                                break;
                            case 3:
                                // Example: WeightRatio 2 of TotalWeightRatio 5 with 25 lots gives
                                // 10. A zero total leaves the share at 0.
                                if (TotalWeightRatio != 0)
                                {
                                    AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.WeightRatio / TotalWeightRatio) * TotalAllocatedQty);
                                }
                                break;
                            case 4:
                                // Both operands of the division are integers, so the quotient is
                                // truncated before conversion. Example: 25 lots over 3 selected
                                // accounts gives 8 each.
                                AllocatedAmt = CalculateHelper.ConvertToDouble((double)(TotalAllocatedQty / Accounts.Where(o => o.IsSelect).Count()));
                                break;
                        }
                    }
                    break;
                case 3:
                case 8:
                case 9:
                case 10:
                case 11:
                    // These types read the parameter as a percent of a per-account or per-product
                    // base value, divided by the value of one lot. Type 3 uses NAV, 8 BeginNAV, 9
                    // BeginEvaluNAVAsset, 10 PD_Begin_Evalu_Nav_Asset and 11 Pd_Nav.
                    double volumeRatio = quantity / 100;
                    if (intqtytype == 3)
                    {
                        // Example: NAV 10,000,000 at 5 percent is 500,000. Divided by 4000 × 10
                        // per lot, that gives 12.5.
                        AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.AccountInfo.NAV * volumeRatio) / (price * SelectedContractCode.MinUnit));
                        LogHelper.Logger.Debug("期货多账户订单 计算,净值比例数量计算:" + quantity + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.AccountInfo.NAV + "_" + TotalAllocatedQty);
                    }
                    else if (intqtytype == 8)
                    {
                        AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.AccountInfo.BeginNAV * volumeRatio) / (price * SelectedContractCode.MinUnit));
                        LogHelper.Logger.Debug("期货多账户订单 计算,交易组昨日净值比例数量计算:" + quantity + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.AccountInfo.BeginNAV + "_" + TotalAllocatedQty);
                    }
                    else if (intqtytype == 9)
                    {
                        AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.AccountInfo.BeginEvaluNAVAsset * volumeRatio) / (price * SelectedContractCode.MinUnit));
                        LogHelper.Logger.Debug("期货多账户订单 计算,交易组昨日估值净值比例数量计算:" + quantity + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.AccountInfo.BeginEvaluNAVAsset + "_" + TotalAllocatedQty);
                    }
                    else if (intqtytype == 10)
                    {
                        AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.AccountInfo.PD_Begin_Evalu_Nav_Asset * volumeRatio) / (price * SelectedContractCode.MinUnit));
                        LogHelper.Logger.Debug("期货多账户订单 计算,产品昨日估值净值比例数量计算:" + quantity + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.AccountInfo.PD_Begin_Evalu_Nav_Asset + "_" + TotalAllocatedQty);
                    }
                    else if (intqtytype == 11)
                    {
                        AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.AccountInfo.Pd_Nav * volumeRatio) / (price * SelectedContractCode.MinUnit));
                        LogHelper.Logger.Debug("期货多账户订单 计算,产品净值比例数量计算:" + quantity + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.AccountInfo.Pd_Nav + "_" + TotalAllocatedQty);
                    }
                    break;
                case 20:
                    double volumeRatioo = quantity / 100;
                    // Same percent of NAV, but divided by one lot's margin. With MarginRatio 0.1
                    // the example above becomes 125.
                    AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.AccountInfo.NAV * volumeRatioo) / (price * SelectedContractCode.MinUnit * calcAccountInfo.MarginRatio));
                    LogHelper.Logger.Debug("期货多账户订单 计算,净值比例数量计算:" + quantity + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.AccountInfo.NAV + "_" + calcAccountInfo.MarginRatio + "_" + TotalAllocatedQty);
                    break;
                case 24:
                    double volumeRatioooo = quantity / 100;
                    // Percent of Pd_Nav over one lot's margin, the product-level form of type 20.
                    AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.AccountInfo.Pd_Nav * volumeRatioooo) / (price * SelectedContractCode.MinUnit * calcAccountInfo.MarginRatio));
                    LogHelper.Logger.Debug("期货多账户订单 计算,产品净值比例数量计算:" + quantity + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.AccountInfo.Pd_Nav + "_" + calcAccountInfo.MarginRatio + "_" + TotalAllocatedQty);
                    break;
                case 29:
                    double volumeRatioo1 = quantity / 100;
                    // Type 29 sizes from the product's stock holdings: stock_asset plus
                    // hk_thrgh_stock_asset minus hgt_fund_asset, taken as a percent and divided by
                    // one lot's value. If the product lookup finds nothing, the amount is 0.
                    var acc1 = DC.AccountDC.Ins.FindProduct(calcAccountInfo.AccountInfo.Product_No);
                    if (acc1 != null)
                    {
                        AllocatedAmt = CalculateHelper.ConvertToDouble(((acc1.Nav.stock_asset + acc1.Nav.hk_thrgh_stock_asset - acc1.Nav.hgt_fund_asset) * volumeRatioo1) / (price * SelectedContractCode.MinUnit));
                    }
                    else
                    {
                        AllocatedAmt = 0;
                    }
                    LogHelper.Logger.Debug("期货多账户订单 计算,股票市值比例数量计算:" + quantity + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.AccountInfo.NAV + "_" + calcAccountInfo.MarginRatio + "_" + TotalAllocatedQty);
                    break;
                case 25:
                    // The margin-ratio target sizes at the latest quote rather than the shifted
                    // order price. Without RealTimeData it uses 0.
                    double currPrice = RealTimeData == null ? 0 : RealTimeData.LastPrice;
                    // A target of zero, within 1E-5, means the matching position is sized to its
                    // full held quantity.
                    if (Volume > -0.00001 && Volume < 0.00001)
                    {
                        double qty = 0;
                        // Matches the position on contract, exchange group, product, asset
                        // account, exchange and hedge type. Long/short type 1 is required when
                        // buy-open, sell-close, sell-close-today or the long aim is selected, and
                        // 2 otherwise. Only the first match is used.
                        var posi = (from p in ((DictionaryDataCollection<FutuPosiKey, FutuPosiData>)DC.PosiDC.Ins.FutuPosi).AllData()
                                    where p.codeNo == SelectedContractCode.CodeNo && p.Account.ExchGroup.No == calcAccountInfo.AccountInfo.Exch_group_No && p.Account.Product.No == calcAccountInfo.AccountInfo.Product_No
                                    && p.Account.AssetAccount.No == calcAccountInfo.AccountInfo.AssetAccoNo && p.ExchNo == SelectedContractCode.ExchangeNo
                                    && ((this.IsSelectBuyOpen || this.IsSelectSellClose || this.IsSelectSellCloseToday || this.IsSelectLongAimRatio ? 1 : 2) == p.LngshtType)
                                    && SelectInvestmentType.Qty_type == p.HedgeType
                                    select p).FirstOrDefault();
                        if (posi != null)
                        {
                            qty = (int)posi.HoldQty;
                        }
                        // Stored negative here. The Math.Abs in the final conversion turns it back
                        // into the full held count, so a 30-lot holding yields 30.
                        AllocatedAmt = -CalculateHelper.ConvertToDouble(qty);
                        LogHelper.Logger.Debug("期货多账户订单 计算,保证金产品净值比例数量计算:" + Volume + "_" + price + "_" + qty + ":" + AllocatedQty);
                    }
                    else
                    {
                        try
                        {
                            var tmpposi2 = (from p in ((DictionaryDataCollection<FutuPosiKey, FutuPosiData>)DC.PosiDC.Ins.FutuPosi).AllData()
                                            where p.codeNo == SelectedContractCode.CodeNo && p.Account.ExchGroup.No == calcAccountInfo.AccountInfo.Exch_group_No && p.Account.Product.No == calcAccountInfo.AccountInfo.Product_No
                                            && p.Account.AssetAccount.No == calcAccountInfo.AccountInfo.AssetAccoNo && p.ExchNo == SelectedContractCode.ExchangeNo
                                            && ((this.IsSelectBuyOpen || this.IsSelectSellClose || this.IsSelectSellCloseToday || this.IsSelectLongAimRatio ? 1 : 2) == p.LngshtType)
                                            && SelectInvestmentType.Qty_type == p.HedgeType
                                            select p);
                            // Margin already used by every matching position, summed from ReceMain
                            // and TodayMain.
                            var tmpPosiFloat2 = tmpposi2 == null ? (double?)null : tmpposi2.Sum(o => o.ReceMain + o.TodayMain);
                            if (tmpPosiFloat2 == null)
                            {
                                tmpPosiFloat2 = 0;
                            }
                            // Margin needed for one lot at the latest price.
                            double marginprec = (currPrice * SelectedContractCode.MinUnit * calcAccountInfo.MarginRatio);
                            // The gap between target margin and margin in use, counted in lots.
                            // Example: Volume 20 on Pd_Nav 10,000,000 targets 2,000,000. With
                            // 1,500,000 in use and 4000 per lot that gives 125. A position above
                            // target gives a negative amount, which the later Math.Abs makes
                            // positive.
                            AllocatedAmt = CalculateHelper.ConvertToDouble(((((double)Volume / 100) * calcAccountInfo.AccountInfo.Pd_Nav - tmpPosiFloat2.Value) / marginprec));
                            LogHelper.Logger.Debug("期货多账户订单 计算,保证金产品净值比例数量计算:" + Volume + "_" + currPrice + "_" + calcAccountInfo.AccountInfo.Pd_Nav + "_"
                                + SelectedContractCode.MinUnit + "_" + calcAccountInfo.MarginRatio + "_" + calcAccountInfo.AccountInfo.CurrMarginPropPdNav + "_" + marginRatioPrefer + "_" + (tmpPosiFloat2 == null ? 0 : tmpPosiFloat2.Value) + ":" + AllocatedQty);
                        }
                        catch (Exception)
                        {

                        }
                    }
                    break;
                case 26:
                    // Type 26 also sizes from the latest quote, with 0 when no quote is available.
                    double currPrice1 = RealTimeData == null ? 0 : RealTimeData.LastPrice;
                    if (Volume > -0.00001 && Volume < 0.00001)
                    {
                        double qty = 0;
                        // Same position lookup and full-holding rule as the zero-target margin
                        // case above.
                        var posi = (from p in ((DictionaryDataCollection<FutuPosiKey, FutuPosiData>)DC.PosiDC.Ins.FutuPosi).AllData()
                                    where p.codeNo == SelectedContractCode.CodeNo && p.Account.ExchGroup.No == calcAccountInfo.AccountInfo.Exch_group_No && p.Account.Product.No == calcAccountInfo.AccountInfo.Product_No
                                    && p.Account.AssetAccount.No == calcAccountInfo.AccountInfo.AssetAccoNo && p.ExchNo == SelectedContractCode.ExchangeNo
                                    && ((this.IsSelectBuyOpen || this.IsSelectSellClose || this.IsSelectSellCloseToday || this.IsSelectLongAimRatio ? 1 : 2) == p.LngshtType)
                                    && SelectInvestmentType.Qty_type == p.HedgeType
                                    select p).FirstOrDefault();
                        if (posi != null)
                        {
                            qty = (int)posi.HoldQty;
                        }
                        AllocatedAmt = -CalculateHelper.ConvertToDouble(qty);
                        LogHelper.Logger.Debug("期货多账户订单 计算,市值产品净值比例数量计算:" + Volume + "_" + price + "_" + qty + ":" + AllocatedQty);
                    }
                    else
                    {
                        // The current market-value ratio is turned into a percent so it can be
                        // compared with Volume.
                        double percentPrefer = calcAccountInfo.AccountInfo.MarketValuePropPdNav * 100;
                        // Example: target 20 against current 15 leaves 5 percent of Pd_Nav
                        // 10,000,000, which is 500,000. Divided by MinUnit 10 and price 4000, that
                        // gives 12.5 lots.
                        AllocatedAmt = CalculateHelper.ConvertToDouble(((((double)Volume - percentPrefer) / 100) * calcAccountInfo.AccountInfo.Pd_Nav) / (SelectedContractCode.MinUnit) / (currPrice1));
                        LogHelper.Logger.Debug("期货多账户订单 计算,市值产品净值比例数量计算:" + Volume + "_" + currPrice1 + "_" + calcAccountInfo.AccountInfo.MarketValuePropPdNav + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.AccountInfo.Pd_Nav + ":" + AllocatedQty);
                    }
                    break;
                case 4:
                    // Percent of the account's total position. Example: 50 percent of 30 lots
                    // gives 15.
                    AllocatedAmt = CalculateHelper.ConvertToDouble((quantity / 100) * calcAccountInfo.FutuPositionInfo.TotalVolume);
                    LogHelper.Logger.Debug("期货多账户订单 计算,持仓比例数量计算:" + quantity + "_" + calcAccountInfo.FutuPositionInfo.TotalVolume + "_" + TotalAllocatedQty);
                    break;
                case 5:
                    double volumeRatiooo = quantity / 100;
                    if (IsSelectBuyOpen || IsSelectSellOpen)
                    {
                        // Opening sides spend the given percent of available funds at one lot's
                        // margin. Example: 40 percent of 1,000,000 over 4000 per lot gives 100.
                        AllocatedAmt = CalculateHelper.ConvertToDouble((calcAccountInfo.AccountInfo.Available * volumeRatiooo) / (price * SelectedContractCode.MinUnit * calcAccountInfo.MarginRatio));
                        LogHelper.Logger.Debug("期货多账户订单 计算,可用保证金比例数量计算:" + quantity + "_" + calcAccountInfo.AccountInfo.Available + "_" + price + "_" + SelectedContractCode.MinUnit + "_" + calcAccountInfo.MarginRatio + "_" + TotalAllocatedQty);
                    }
                    else if (IsSelectBuyClose || IsSelectSellClose)
                    {
                        // For ExchangeNo 12 only yesterday's closeable volume counts. Other
                        // exchanges use CanCloseVolume.
                        AllocatedAmt = CalculateHelper.ConvertToDouble(((SelectedContractCode.ExchangeNo == 12)
                            ? calcAccountInfo.FutuPositionInfo.YesterdayCanCloseVolume
                            : calcAccountInfo.FutuPositionInfo.CanCloseVolume) * volumeRatiooo);
                        LogHelper.Logger.Debug("期货多账户订单 计算,可用保证金比例数量计算:" + quantity + "_" + SelectedContractCode.ExchangeNo + "_" + calcAccountInfo.FutuPositionInfo.YesterdayCanCloseVolume +
                            "_" + calcAccountInfo.FutuPositionInfo.CanCloseVolume + "_" + TotalAllocatedQty);
                    }
                    else if (IsSelectBuyCloseToday || IsSelectSellCloseToday)
                    {
                        // For the close-today sides this sizes from TodayCanCloseVolume, the same
                        // volume the cap below uses.
                        AllocatedAmt = CalculateHelper.ConvertToDouble(calcAccountInfo.FutuPositionInfo.TodayCanCloseVolume * volumeRatiooo);
                        LogHelper.Logger.Debug("期货多账户订单 计算,可用保证金比例数量计算:" + quantity + "_" + calcAccountInfo.FutuPositionInfo.TodayCanCloseVolume + "_" + TotalAllocatedQty);
                    }
                    break;
            }
            // The sign is dropped here, so the negative amounts from the zero-target and
            // above-target cases become positive lot counts.
            if (Futu_zero_deal == 1)
            {
                AllocatedQty = Math.Abs(CalculateHelper.ConvertToRoundInt64(AllocatedAmt));
            }
            else if (Futu_zero_deal == 0)
            {
                AllocatedQty = Math.Abs(CalculateHelper.ConvertToInt64(AllocatedAmt));
            }
            Int64 calcAmt = 0;
            // Opening sides cannot exceed what Available buys at the shifted price. If the price
            // is not positive, the cap stays 0.
            if (IsSelectBuyOpen ||
                      IsSelectSellOpen)
            {
                if (price > 0)
                {
                    // Example: Available 1,000,000 at price 4000, MarginRatio 0.1 and MinUnit 10
                    // allows at most 250 lots.
                    calcAmt = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.Available / (price * calcAccountInfo.MarginRatio * SelectedContractCode.MinUnit));
                }
                LogHelper.Logger.Debug("期货多账户订单 可用金额校验:" + calcAmt);
                if (AllocatedQty > calcAmt)
                {
                    // With enable_false_type at 1 (the default) an oversized order is cut to the
                    // cap. Otherwise it is dropped to 0.
                    if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                        AllocatedQty = calcAmt;
                    else
                        AllocatedQty = 0;
                }
                // Negative Available makes the cap negative, and this keeps the result at 0.
                if (AllocatedQty < 0) AllocatedQty = 0;
            }
            else if (
                      IsSelectBuyClose ||
                      IsSelectSellClose)
            {
                // Closing sides are capped by closeable volume, counted the same way as in
                // quantity type 5.
                Int64 calcAmt1 = (SelectedContractCode.ExchangeNo == 12)
                            ? calcAccountInfo.FutuPositionInfo.YesterdayCanCloseVolume
                            : calcAccountInfo.FutuPositionInfo.CanCloseVolume;
                LogHelper.Logger.Debug("期货多账户订单 可平校验:" + calcAmt1);
                if (AllocatedQty > calcAmt1)
                {
                    // When enable_false_type is not 1, an excess smaller than minunit is still cut
                    // to the cap, and a larger one drops the order. Example: closeable 100 with
                    // minunit 10: 105 becomes 100, and 120 becomes 0.
                    if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                        AllocatedQty = calcAmt1;
                    else if (AllocatedQty - calcAmt1 < minunit)
                    {
                        AllocatedQty = calcAmt1;
                    }
                    else
                    {
                        AllocatedQty = 0;
                    }
                }
                if (AllocatedQty < 0) AllocatedQty = 0;
            }
            else if (
                     IsSelectBuyCloseToday ||
                     IsSelectSellCloseToday)
            {
                LogHelper.Logger.Debug("期货多账户订单 今仓可平校验:" + calcAccountInfo.FutuPositionInfo.TodayCanCloseVolume);
                // Close-today sides use TodayCanCloseVolume with the same cut-or-drop rule.
                if (AllocatedQty > calcAccountInfo.FutuPositionInfo.TodayCanCloseVolume)
                {
                    if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                        AllocatedQty = calcAccountInfo.FutuPositionInfo.TodayCanCloseVolume;
                    else if (AllocatedQty - calcAccountInfo.FutuPositionInfo.TodayCanCloseVolume < minunit)
                    {
                        AllocatedQty = calcAccountInfo.FutuPositionInfo.TodayCanCloseVolume;
                    }
                    else
                    {
                        AllocatedQty = 0;
                    }
                }
                if (AllocatedQty < 0) AllocatedQty = 0;
            }
            else if (
                IsSelectLongAimRatio
                )
            {
                // For the long aim, direction "110" gets the funds cap. Any other direction gets
                // the closeable-volume cap.
                if (calcAccountInfo.order_dir == "110")//多头开仓
                {
                    AllocatedQty = Math.Abs(AllocatedQty);
                    if (LastPrice > 0)
                    {
                        // Aim-ratio funds caps price one lot at LastPrice, not the shifted order
                        // price, and stay 0 when LastPrice is not positive.
                        calcAmt = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.Available / (LastPrice * calcAccountInfo.MarginRatio *
                            SelectedContractCode.MinUnit));
                    }
                    LogHelper.Logger.Debug("期货多账户订单 可用金额校验:" + calcAmt);
                    if (AllocatedQty > calcAmt)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                            AllocatedQty = calcAmt;
                        else
                            AllocatedQty = 0;
                    }
                    if (AllocatedQty < 0) AllocatedQty = 0;
                }
                else//空头平仓
                {
                    AllocatedQty = Math.Abs(AllocatedQty);
                    // Same closeable rule, ExchangeNo-12 case and minunit tolerance as the plain
                    // closing sides.
                    Int64 calcAmt1 = (SelectedContractCode.ExchangeNo == 12)
                                ? calcAccountInfo.FutuPositionInfo.YesterdayCanCloseVolume
                                : calcAccountInfo.FutuPositionInfo.CanCloseVolume;
                    LogHelper.Logger.Debug("期货多账户订单 可平校验:" + calcAmt1);
                    if (AllocatedQty > calcAmt1)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                            AllocatedQty = calcAmt1;
                        else if (AllocatedQty - calcAmt1 < minunit)
                        {
                            AllocatedQty = calcAmt1;
                        }
                        else
                        {
                            AllocatedQty = 0;
                        }
                    }
                    if (AllocatedQty < 0) AllocatedQty = 0;
                }
            }
            else if (
                IsSelectShortAimRatio
                )
            {
                // For the short aim the mapping is reversed: "120" gets the closeable cap and any
                // other direction gets the funds cap.
                if (calcAccountInfo.order_dir == "120")//空头平仓
                {
                    AllocatedQty = Math.Abs(AllocatedQty);
                    Int64 calcAmt1 = (SelectedContractCode.ExchangeNo == 12)
                                ? calcAccountInfo.FutuPositionInfo.YesterdayCanCloseVolume
                                : calcAccountInfo.FutuPositionInfo.CanCloseVolume;
                    LogHelper.Logger.Debug("期货多账户订单 可平校验:" + calcAmt1);
                    if (AllocatedQty > calcAmt1)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                            AllocatedQty = calcAmt1;
                        else if (AllocatedQty - calcAmt1 < minunit)
                        {
                            AllocatedQty = calcAmt1;
                        }
                        else
                        {
                            AllocatedQty = 0;
                        }
                    }
                    if (AllocatedQty < 0) AllocatedQty = 0;
                }
                else//多头开仓
                {
                    // Funds cap for the short aim, priced at LastPrice like the long-aim case.
                    AllocatedQty = Math.Abs(AllocatedQty);
                    if (LastPrice > 0)
                    {
                        calcAmt = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.Available / (LastPrice * calcAccountInfo.MarginRatio *
                            SelectedContractCode.MinUnit));
                    }
                    LogHelper.Logger.Debug("期货多账户订单 可用金额校验:" + calcAmt);
                    if (AllocatedQty > calcAmt)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                            AllocatedQty = calcAmt;
                        else
                            AllocatedQty = 0;
                    }
                    if (AllocatedQty < 0) AllocatedQty = 0;
                }
            }
            // The shifted price is stored per account, so accounts can carry different order
            // prices when their directions differ.
            calcAccountInfo.OrderPrice = price;
            // With no ticket price entered, the shifted price is also written as the account's
            // LimitActualPrice.
            if (this.Price < 0.00001)
            {
                calcAccountInfo.AccountInfo.LimitActualPrice = price;
            }
            // The summary log is built inside try/catch, so a failure while formatting it cannot
            // change the returned quantity.
            try
            {
                string tmpmsg = string.Format("期货多账户订单，账户：{0}，净值:{1},持仓数量{2},数量策略：{3} {4},数量参数：{5},订单数量{6},最新价{7},订单价格{8} ,合约代码：{9},最小单位：{10},方向：{11}。",
                    calcAccountInfo.AccountInfo.ToString(), calcAccountInfo.AccountInfo.NAV,
                    calcAccountInfo.StockPositionInfo == null ? 0 : calcAccountInfo.StockPositionInfo.OrderAvailableQty, intqtytype, intallottype, quantity, AllocatedQty, LastPrice, price, SelectedContractCode.Code,
                    minunit,
                    IsSelectBuyOpen ? "开仓买" : IsSelectSellOpen ? "开仓卖" :
                    IsSelectBuyClose ? "买平仓" : IsSelectSellClose ? "卖平仓" :
                    IsSelectBuyCloseToday ? "买平今" : IsSelectSellCloseToday ? "卖平今" : IsSelectBuyCloseToday ? "买平今" : IsSelectSellCloseToday ? "卖平今" :
                    IsSelectLongAimRatio ? "多头目标到" : IsSelectShortAimRatio ? "空头目标到" : "");
                LogHelper.Logger.Debug(tmpmsg);
            }
            catch
            {

            }

            // The returned count is never negative, whichever branch set it.
            return AllocatedQty;
        }
    }
}
