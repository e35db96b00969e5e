/*
 * Sizes an order for one account on a trade ticket and checks a size against that account's cash
 * and position. TradeCalculateQty first prices the security in the account's currency. It then
 * picks a formula by quantity type (lots, amount, NAV share, position, available, remaining,
 * initial or product ratio) and lets DistributeQty, CalcTarget and related helpers split or adjust
 * the result before QtyCheck. Afterwards it may reprice TARGET tickets with a floating ratio, runs
 * the auction limit checks and writes quantity, price and amounts back onto the AccountItem, which
 * serves as the shared output. CheckEnable is a separate gate that rejects or trims a quantity and
 * records the reason in CalcRemarkInfo and the message log.
 */
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.TradingInfo;

using System;
using System.Linq;

using LDsdkDefineEx;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data.Key;
using Microsoft.Practices.Prism.PubSubEvents;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public partial class TradeBaseModel
    {
        /// <summary>
        /// Returns 0 to reject, with the reason in CalcRemarkInfo and usually an error message.
        /// Otherwise it returns a lot-trimmed quantity for some sells, account.CommandQty for the
        /// OrderDir31 branch, or qty unchanged. Buy checks run only while isRegulate holds and sell
        /// checks only while isPosiRegulate holds; the OrderDir31 branch ignores both flags.
        /// </summary>
        private long CheckEnable(AccountItem account, CalcParam calcParam, long qty)
        {
            // Zero or negative quantities are rejected before any lookup, so every later branch
            // sees qty above 0; the remark is cleared only after this guard passes.
            if (qty <= 0) // 计算订单数量为0
            {
                account.CalcRemarkInfo = "订单计算结果为0";
                return 0;
            }
            account.CalcRemarkInfo = string.Empty;

            // Both flags stay true for non-arithmetic trades; for arithmetic trades they follow
            // the operator's strategy amount and strategy position checks respectively.
            bool isRegulate = true;
            if (calcParam.IsArithmeticTrade && !OperatorManager.Instance.GetOperatorInfo().CheckValidStrategyAmt())
                isRegulate = false;
            bool isPosiRegulate = true;
            if (calcParam.IsArithmeticTrade && !OperatorManager.Instance.GetOperatorInfo().CheckValidStrategyPosi())
                isPosiRegulate = false;
            if (account.Dir == OrderDir.BUY && isRegulate)
            {
                // Capital is keyed by product, asset account and exchange group; without it the
                // buy cannot be compared against cash and is rejected.
                AccountData acctData = DC.AccountDC.Ins.FastFindFirst(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchGroupNo));
                if (acctData == null)
                {
                    MessageLogCenter.Instance.AddErrorMessage("无法获取" + account.ProductName + "-" + account.ExchGroupName + "账户信息");
                    return 0;
                }
                // Exchange numbers below 3 use the main available balance; any other exchange uses
                // the HK available balance.
                double availAmt = account.ExchangeNo < 3 ? acctData.Capital.Available : acctData.Capital.HkAvailable;
                //calcParam 计算参数的价格优先,
                double px = calcParam.Price;
                //判断价格
                if (calcParam != null && calcParam.RealTimeData != null)
                {
                    // Fallback chain while the price is below 1e-6: upper limit first, then last
                    // price, then previous close. It only runs with real-time data present, so
                    // otherwise px stays at calcParam.Price.
                    if ( px < 0.000001)
                    {
                        px = calcParam.RealTimeData.UpperLimitPrice;
                    }
                    if ( px < 0.000001)
                    {
                        px = calcParam.RealTimeData.LastPrice;
                    }
                    if ( px < 0.000001)
                    {
                        px = calcParam.RealTimeData.PrevClose;
                    }
                }
                // A MinUnit of 0 means a board lot of 100.
                int minUnit = calcParam.MinUnit == 0 ? 100 : calcParam.MinUnit;
                // Largest whole-lot quantity the cash covers at px. Example: 10,000 available at
                // px 12.5 in lots of 100 gives 10,000 / 12.5 / 100 = 8 lots, so buyQty is 800.
                long buyQty = ((availAmt / px) / minUnit).ConvertToInt64 () * minUnit;
                // An order above buyQty is rejected only when ZeroJudge accepts px; the remark
                // reports the frozen amount as px times qty.
                if (qty > buyQty && CalculateHelper.ZeroJudge(px))
                {
                    account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "买入可用资金不足" + ",账户可用:" + availAmt + ",可买数量:" + buyQty + ",订单冻结金额:" + px * qty + ",计算价格:" + px;
                    MessageLogCenter.Instance.AddErrorMessage(account.CalcRemarkInfo, 0, 0, null, null, false);
                    return 0;
                }
            }
            else if (account.Dir == OrderDir.SELL && isPosiRegulate)
            {
                // The sell check uses the position keyed by product, asset account, exchange group
                // and security code.
                StockPosiData posiData = DC.PosiDC.Ins.StockPosi.FastFindFirst(account.PdNo, account.AssetAccoNo,
                     account.ExchGroupNo, calcParam.Stockcode.CodeNo);
                if (posiData == null)
                {
                    // qty is always positive here because of the first guard, so a missing
                    // position always rejects the sell.
                    if (qty > 0)
                    {
                        account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足";
                        MessageLogCenter.Instance.AddErrorMessage(account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足" + ",账户持仓数量:" + "0" + ",订单数量:" + qty);
                        return 0;
                    }
                }
                else
                {
                    if (qty > 0)
                    {
                        // Selling more than the order-available quantity is rejected outright
                        // rather than trimmed.
                        if (qty > posiData.OrderAvailableQty)
                        {
                            account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足";
                            MessageLogCenter.Instance.AddErrorMessage(account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足" + ",账户可用数量:" + posiData.OrderAvailableQty + "，订单数量:" + qty);
                            return 0;
                        }
                        // As in the buy branch, a MinUnit of 0 falls back to a board lot of 100.
                        int minUnit = calcParam.MinUnit == 0 ? 100 : calcParam.MinUnit;
                        // isSmallPosi is true when the order and the available position leave the
                        // same remainder over one lot.
                        bool isSmallPosi = Math.Abs(qty % minUnit) == Math.Abs(posiData.OrderAvailableQty % minUnit);
                        bool isClearSell = ConfigCenter.Instance.GetConfigBool(ConfigType.Sys_Trade, "clear_sell");
                        // Because & binds tighter than ||, this reads as: the remainders differ,
                        // or the order is not the whole available position and clear_sell is on.
                        // Example with lots of 100 and 1,050 available: qty 730 (30 vs 50) returns
                        // 700. qty 1,050 falls through unchanged. qty 350 (50 vs 50) becomes 300
                        // only when clear_sell is on.
                        bool IsClearSell = !isSmallPosi || !(qty == posiData.OrderAvailableQty) & isClearSell;
                        if (IsClearSell)
                        {
                            // Integer division drops the part below one lot, leaving whole lots
                            // only.
                            return (qty / minUnit) * minUnit;
                        }
                    }
                }
            }
            else if (account.Dir == OrderDir.OrderDir31)
            {
                // This branch tests the whole available position rather than qty, and a missing
                // position rejects just as on the sell side.
                StockPosiData posiData = DC.PosiDC.Ins.StockPosi.FastFindFirst(account.PdNo, account.AssetAccoNo,
                     account.ExchGroupNo, calcParam.Stockcode.CodeNo);
                if (posiData == null)
                {
                    if (qty > 0)
                    {
                        account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足";
                        MessageLogCenter.Instance.AddErrorMessage(account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足" + ",账户持仓数量:" + "0" + ",订单数量:" + qty);
                        return 0;
                    }
                }
                else
                {
                    if (qty > 0)
                    {
                        // qty is replaced by the available position only for the remainder test.
                        // Example: 1,050 available with MinQty 100 leaves 50 and passes; 1,000
                        // divides evenly and is rejected.
                        qty = (long)posiData.OrderAvailableQty;
                        if (qty % posiData.Code.CodeInfo.MinQty == 0)
                        {
                            account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓没有零股";
                            MessageLogCenter.Instance.AddErrorMessage(account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓没有零股可用数量:" + posiData.OrderAvailableQty);
                            return 0;
                        }
                    }
                }
                // On success this branch returns account.CommandQty, not qty, and skips the
                // CommandStatus test below.
                return account.CommandQty;
            }
            // A command status of "7" zeroes the result even after the buy or sell checks pass or
            // were skipped.
            if (account.CommandStatus == "7")
            {
                return 0;
            }

            return qty;
        }
        /// <summary>
        /// Returns the order quantity for one account and stores sizing, prices and amounts on
        /// account. otherAccountcalcQty is subtracted from the volume or added to held quantities,
        /// and accounts supplies positions to sum; both matter only for allotment type 10 or
        /// TARGET. Returns 0 early for null inputs, missing security data or an unselected account.
        /// </summary>
        public long TradeCalculateQty(AccountItem account, CalcParam calcParam, double otherAccountcalcQty = 0, AccountItem[] accounts = null)
        {
            // The remark is cleared before the null checks, so an earlier reason is not left
            // behind when an early return follows.
            if (account != null) account.CalcRemarkInfo = string.Empty;
            long qty = 0;
            if (calcParam == null)
            {
                return qty;
            }
            if (account == null)
            {
                return qty;
            }

            // Without security or quantity-type data nothing can be sized; only CalcOrderQty is
            // reset, and the ticket fields below are not copied.
            if (calcParam.Stockcode == null || calcParam.QtyTypeInfo == null)
            {
                account.CalcOrderQty = 0;// 加载了账户，但TN服务还未加载证券数据，下单数量无法计算。
                return qty;
            }

            // Ticket settings are copied before the selection test, so even an unselected account
            // shows the current direction, quantity type and HK flag.
            account.Direction = calcParam.Dir;
            account.StrQtyTypeInfo = calcParam.QtyTypeInfo.Name_type;
            account.IsHK = calcParam.IsHK;

            account.IsCommand = calcParam.IsCommand;

            // An unselected account has its quantities and QtyParameter zeroed.
            // m_IsNeedChangeQtyParameter is held false while QtyParameter is reset and set back to
            // true afterwards.
            if (!account.IsSelect)
            {
                account.CalcOrderQty = 0;
                account.OtherExchQty = 0;
                account.m_IsNeedChangeQtyParameter = false;
                account.QtyParameter = 0;
                account.m_IsNeedChangeQtyParameter = true;
                if (account.Direction == 3)
                {
                    account.Direction = Direction.BUY;
                }
                return 0;
            }
            long calcQty = 0;
            account.OtherExchQty = 0;

            // Rates are looked up for CNY unless the client is IbLocalExchange, which uses the
            // security's own currency.
            string currencyType = "CNY";
            if (calcParam.ClientType == ClientType.IbLocalExchange)
            {
                currencyType = calcParam.Stockcode.CurrencyType;
            }

            double exchangeRate = DC.HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchangeNo), calcParam.Stockcode.ExchangeNo, calcParam.Dir, currencyType);

            // calcPrice is the per-unit amount in the account's currency that every formula below
            // divides by. AllAMT is the ticket's full per-unit amount; the floating-price block
            // further down builds it as price plus accrued interest for some bonds.
            double calcPrice = calcParam.AllAMT * exchangeRate;

            double orderPrice = calcParam.Price;
            #region 命令
            // A command without a limit price is sized off the last price shifted by
            // CommNoLimitPriceRatio: up for BUY, down for other non-TARGET directions and
            // unchanged for TARGET. Example: last 10.00, ratio 0.02 and rate 1 give 10.20 to buy
            // and 9.80 to sell; orderPrice gets the same value without the rate.
            if (calcParam.IsCommand && calcParam.Price <= 0)
            {
                calcPrice = calcParam.Dir == Direction.TARGET ? calcParam.LastPrice * exchangeRate :
                    calcParam.Dir == Direction.BUY ? (1 + account.CommNoLimitPriceRatio) * calcParam.LastPrice * exchangeRate :
                        (1 - account.CommNoLimitPriceRatio) * calcParam.LastPrice * exchangeRate;

                orderPrice = calcParam.Dir == Direction.TARGET ? calcParam.LastPrice :
                    calcParam.Dir == Direction.BUY ? (1 + account.CommNoLimitPriceRatio) * calcParam.LastPrice :
                        (1 - account.CommNoLimitPriceRatio) * calcParam.LastPrice;

                // Only security types outside 21–49, or exactly 27, are clamped to the daily
                // limits, and a limit of 0 counts as absent. Buys are capped at the upper limit
                // and sells floored at the lower one before CheckRegistLimitContinAuction runs on
                // the clamped calcPrice.
                if (calcParam.Stockcode == null || calcParam.Stockcode.StockType < 21 ||
                    calcParam.Stockcode.StockType > 49 || calcParam.Stockcode.StockType == 27)
                {
                    if (calcParam.Dir == Direction.BUY)
                    {
                        if (calcParam.RealTimeData.UpperLimitPrice != 0)
                        {
                            calcPrice = Math.Min(calcPrice, calcParam.RealTimeData.UpperLimitPrice * exchangeRate);
                            orderPrice = Math.Min(orderPrice, calcParam.RealTimeData.UpperLimitPrice);
                        }
                        CheckRegistLimitContinAuction(calcPrice, calcParam, calcParam.Dir);

                    }
                    else if (calcParam.Dir == Direction.SELL)
                    {
                        if (calcParam.RealTimeData.LowerLimitPrice != 0)
                        {
                            calcPrice = Math.Max(calcPrice, calcParam.RealTimeData.LowerLimitPrice * exchangeRate);
                            orderPrice = Math.Max(orderPrice, calcParam.RealTimeData.LowerLimitPrice);
                        }
                        CheckRegistLimitContinAuction(calcPrice, calcParam, calcParam.Dir);
                    }
                }
            }
            #endregion
            // Volume means different things per case: the amount cases multiply it by 10,000
            // currency units, and the NAV, position and available cases treat it as a percentage.
            // Cases 31 and 32 scale it by a product NAV ratio.
            double mulpOrdQty = calcParam.Volume;
            int qtyType = calcParam.QtyTypeInfo.Qty_type;
            int allotType = calcParam.AllotTypeInfo.Qty_type;
            double prodQd = 0;
            // Quantity types not listed leave calcQty at 0, which triggers the zero-quantity
            // remark below.
            switch (qtyType)
            {
                case 1:      //	手
                    // calcQty comes from DistributeQty on the whole volume; for TARGET this result
                    // is treated as the holding to reach.
                    calcQty = DistributeQty(account, calcParam, mulpOrdQty.ConvertToInt64(), calcPrice, 0);

                    #region
                    // For TARGET only the gap to what is already held goes to CalcTarget. Under
                    // allotment type 10, held is the accounts' total current quantity plus
                    // otherAccountcalcQty; if adding otherAccountcalcQty crosses the volume in
                    // either direction, held becomes calcQty and the gap is 0. Example: calcQty
                    // 600 and 400 held under another allotment type leave a gap of 200.
                    if (calcParam.Dir == Direction.TARGET)
                    {
                        double holdQty = 0;
                        if (accounts != null && accounts.Length > 0)
                        {
                            holdQty = accounts.Sum(o => o.StockPositionInfo.CurrentQty);
                        }
                        double holdQty2 = 0;
                        if (allotType == 10)
                        {
                            holdQty2 = holdQty + otherAccountcalcQty;
                            if (holdQty < mulpOrdQty && holdQty2 > mulpOrdQty)
                            {
                                holdQty2 = calcQty;
                            }
                            if (holdQty > mulpOrdQty && holdQty2 < mulpOrdQty)
                            {
                                holdQty2 = calcQty;
                            }
                        }
                        else
                        {
                            holdQty2 = account.StockPositionInfo.CurrentQty;
                        }
                        double pqty = calcQty - holdQty2;
                        calcQty = CalcTarget(account, calcParam, pqty);
                    }
                    else if (allotType == 10 && otherAccountcalcQty != 0 && mulpOrdQty != 0)
                    {
                        double remainQty = 0;
                        if (mulpOrdQty > Math.Abs(otherAccountcalcQty))
                        {
                            remainQty = otherAccountcalcQty > 0 ? (mulpOrdQty - otherAccountcalcQty) : (mulpOrdQty + otherAccountcalcQty);
                        }
                        calcQty = DistributeQty(account, calcParam, remainQty.ConvertToInt64(), calcPrice, 0);
                    }
                    #endregion

                    break;
                case 2:   //	金额
                    // The amount is in units of 10,000. Example: volume 5 at calcPrice 20 gives
                    // 50,000 / 20 = 2,500 before DistributeQty; a non-positive calcPrice leaves
                    // calcQty at 0.
                    if (calcPrice > 0)
                    {
                        calcQty = (mulpOrdQty * 10000 / calcPrice).ConvertToInt64();
                        calcQty = DistributeQty(account, calcParam, calcQty, calcPrice);

                        #region
                        // Same TARGET and type 10 logic as case 1, using volume × 10,000 /
                        // calcPrice in place of the raw volume.
                        if (calcParam.Dir == Direction.TARGET)
                        {
                            double holdQty = 0;
                            if (accounts != null && accounts.Length > 0)
                            {
                                holdQty = accounts.Sum(o => o.StockPositionInfo.CurrentQty);
                            }
                            double holdQty2 = 0;
                            if (allotType == 10)
                            {
                                holdQty2 = holdQty + otherAccountcalcQty;
                                if (holdQty < (mulpOrdQty * 10000 / calcPrice).ConvertToInt64() && holdQty2 > (mulpOrdQty * 10000 / calcPrice).ConvertToInt64())
                                {
                                    holdQty2 = calcQty;
                                }
                                if (holdQty > (mulpOrdQty * 10000 / calcPrice).ConvertToInt64() && holdQty2 < (mulpOrdQty * 10000 / calcPrice).ConvertToInt64())
                                {
                                    holdQty2 = calcQty;
                                }
                            }
                            else
                            {
                                holdQty2 = account.StockPositionInfo.CurrentQty;
                            }
                            double targetQty = calcQty - holdQty2;
                            calcQty = CalcTarget(account, calcParam, targetQty);
                        }
                        else if (allotType == 10 && otherAccountcalcQty != 0 && mulpOrdQty != 0)
                        {
                            double remainQty = 0;
                            if (mulpOrdQty * 10000 / calcPrice > Math.Abs(otherAccountcalcQty))
                            {
                                if (otherAccountcalcQty > 0)
                                {
                                    remainQty = mulpOrdQty * 10000 / calcPrice - otherAccountcalcQty;
                                }
                                else
                                {
                                    remainQty = mulpOrdQty * 10000 / calcPrice + otherAccountcalcQty;
                                }
                            }
                            calcQty = DistributeQty(account, calcParam, remainQty.ConvertToInt64(), calcPrice, 0);
                        }
                        #endregion

                    }
                    break;
                case 3:      //	净值
                case 8:      //	净值金额
                case 9:      //  份额
                case 10:     //	净值（可用倍数）
                case 11:     //	净值（持仓倍数）
                case 15:	 //不带杠杆的净值
                case 16:     //不带杠杆的净值金额
                case 17:     //不带杠杆的份额
                case 19:	 //净值比例
                case 21:     //持仓比(除数为一般账户净值)
                case 22:     //	自有管名义持仓净值
                case 27:     //	跟随管名义持仓净值
                    // NAV cases take the account's NAV for this type, pass it through
                    // DistributeNavType and apply the account's DiscountCoeffi, except type 22,
                    // which uses a coefficient of 1.
                    double nav = GetNAVByQtyType(account, qtyType);
                    Logger.Debug("nav get:" + nav);
                    nav = DistributeNavType(account, calcParam, nav);
                    Logger.Debug("nav divi:" + nav);
                    double DiscountCoeffi = account.DiscountCoeffi;

                    account.CalcHoldNavRatio(calcParam.Stockcode.CodeNo);
                    if (qtyType == 22)
                    {
                        DiscountCoeffi = 1;
                    }
                    if (calcParam.Dir == Direction.BUY && CalculateHelper.ZeroJudge(calcPrice))
                    {
                        // The buy quantity is volume percent of the discounted NAV divided by
                        // calcPrice. Example: 5% of 2,000,000 at coefficient 1 and calcPrice 20
                        // gives 100,000 / 20 = 5,000.
                        calcQty = (mulpOrdQty / 100 * nav * DiscountCoeffi / calcPrice).ConvertToInt64();
                        // Allotment type 10 deducts the percent already covered elsewhere and
                        // recomputes, flooring the rest at 0. That percent is
                        // |otherAccountcalcQty| over the quantity worth of the accounts' summed
                        // holding amount. Example: 400,000 held at coefficient 1 and price 20 is
                        // 20,000 units, so 2,000 elsewhere covers 10%, and a volume of 15 leaves
                        // 5%.
                        if (allotType == 10 && mulpOrdQty != 0)
                        {
                            double amt = 0;
                            if (accounts != null && accounts.Length > 0)
                            {
                                amt = accounts.Sum(o => o.StockPositionInfo.HoldingAmt);
                            }
                            amt = DistributeNavType(account, calcParam, amt);
                            double ord = otherAccountcalcQty == 0 ? mulpOrdQty : (mulpOrdQty - Math.Abs(otherAccountcalcQty) / (amt * DiscountCoeffi / calcPrice) * 100);
                            if (ord <= 0)
                            {
                                ord = 0;
                            }
                            calcQty = (ord / 100 * nav * DiscountCoeffi / calcPrice).ConvertToInt64();
                        }
                    }
                    else if (calcParam.Dir == Direction.SELL && CalculateHelper.ZeroJudge(calcPrice))
                    {
                        // Sells use the same formula and the same type 10 deduction as buys.
                        calcQty = (mulpOrdQty / 100 * nav * DiscountCoeffi / calcPrice).ConvertToInt64();
                        if (allotType == 10 && mulpOrdQty != 0)
                        {
                            double amt = 0;
                            if (accounts != null && accounts.Length > 0)
                            {
                                amt = accounts.Sum(o => o.StockPositionInfo.HoldingAmt);
                            }
                            amt = DistributeNavType(account, calcParam, amt);
                            double ord = otherAccountcalcQty == 0 ? mulpOrdQty : (mulpOrdQty - Math.Abs(otherAccountcalcQty) / (amt * DiscountCoeffi / calcPrice) * 100);
                            if (ord <= 0)
                            {
                                ord = 0;
                            }
                            calcQty = (ord / 100 * nav * DiscountCoeffi / calcPrice).ConvertToInt64();
                        }
                    }
                    else if (calcParam.Dir == Direction.TARGET)
                    {
                        // TARGET sizing runs when ZeroJudge accepts calcPrice or the ticket is a
                        // command. Type 8 may switch from latest price to previous close through
                        // PriceBeginNavInAim, and an empty setting keeps the latest price. Any
                        // other text matches neither branch below and leaves calcQty at 0.
                        if (CalculateHelper.ZeroJudge(calcPrice) || calcParam.IsCommand)
                        {
                            string specStockQuotPrice = "最新价"; ;
                            if (qtyType == 8)
                            {
                                string tempValue = ConfigCenter.Instance.GetConfigStr(ConfigType.Sys_Order, "PriceBeginNavInAim");
                                specStockQuotPrice = String.IsNullOrEmpty(tempValue) ? "最新价" : tempValue;
                            }
                            //港股特殊计算目标PD
                            double pdHoldQty = 0;
                            // When isHKProductNAV holds, pdHoldQty sums this security across the
                            // product's other asset accounts: command-available quantities for
                            // commands, order-available ones otherwise. It goes to CalcTarget and,
                            // outside allotment type 10, is added to holdQty.
                            bool isHKProductNAV = this.isHKProductNAV(calcParam.IsHK, calcParam.QtyTypeInfo.Qty_type, account.PdNo, calcParam.ConfigType);
                            if (isHKProductNAV)
                            {
                                //计算目标跟随，组合其他账户持仓
                                IList<StockPosiData> pdPosiArray = DC.PosiDC.Ins.StockPosi.FindAll(p => p.Key.PdNo == account.PdNo && p.Key.AssetAccoNo != account.AssetAccoNo && p.Key.StockCodeNo == calcParam.Stockcode.CodeNo);
                                if (pdPosiArray != null)
                                {
                                    pdHoldQty = calcParam.IsCommand ?
                                    pdPosiArray.Sum(o => o.CommAvailableQty) :
                                    pdPosiArray.Sum(o => o.OrderAvailableQty);
                                }
                            }
                            double holdQty = 0;
                            double pdHoldQty2 = 0;
                            // Under allotment type 10, holdQty is the product's total HoldQty in
                            // this security plus otherAccountcalcQty, and pdHoldQty2 keeps the
                            // total alone.
                            if (allotType == 10)
                            {
                                double holdQty3 = 0;
                                var positions = DC.PosiDC.Ins.StockPosi.AllData().Where(p => p.Key.PdNo == account.PdNo && p.Key.StockCodeNo == calcParam.Stockcode.CodeNo);
                                if (positions != null || positions.Count() != 0)
                                {
                                    holdQty3 = positions.Sum(p => p.HoldQty);
                                }
                                // holdQty3 already covers the product's other asset accounts, so
                                // pdHoldQty is not added again.
                                holdQty = holdQty3 + otherAccountcalcQty;
                                pdHoldQty2 = holdQty3;
                            }
                            else
                            {
                                holdQty = account.StockPositionInfo.CurrentQty + pdHoldQty;
                            }
                            Logger.Debug("holdQty:" + holdQty + "pdHoldQty:" + pdHoldQty2 + "DiscountCoeffi:" + DiscountCoeffi + "HoldingAmt:" + account.StockPositionInfo.HoldingAmt);
                            if (specStockQuotPrice.Equals("最新价"))
                            {
                                // Holdings are valued at CalcHKSpecStockQuotPrice of calcPrice,
                                // which already includes the exchange rate, and the remaining
                                // target amount goes to CalcTarget. Example: 10% of NAV 1,000,000
                                // is 100,000; 3,000 held at 20 leaves 40,000.
                                double price = CalcHKSpecStockQuotPrice(calcParam, qtyType, calcPrice, account.PdNo);//港股特殊计算目标PD多计算外围账户持仓

                                double amt = mulpOrdQty / 100 * nav * DiscountCoeffi - holdQty * price;


                                calcQty = CalcTarget(account, calcParam, mulpOrdQty, amt, false, ref calcPrice, pdHoldQty);

                                // A second target built on the product's holdings alone is
                                // compared with otherAccountcalcQty; when other accounts already
                                // cover more than that gap, this account gets 0.
                                if (allotType == 10)
                                {
                                    double amt2 = mulpOrdQty / 100 * nav * DiscountCoeffi - pdHoldQty2 * price;
                                    double tempCalcQty = CalcTarget(account, calcParam, mulpOrdQty, amt2, false, ref calcPrice, pdHoldQty);
                                    if ((Math.Abs(tempCalcQty) - Math.Abs(otherAccountcalcQty)) < 0 && mulpOrdQty != 0)
                                    {
                                        calcQty = 0;
                                    }
                                }


                            }
                            else if (specStockQuotPrice.Equals("昨收价"))
                            {
                                // Unlike calcPrice, PrevClose has no rate applied, so the holding
                                // value is multiplied by exchangeRate here, and CalcTarget is told
                                // with true that the previous close is used.
                                double price = CalcHKSpecStockQuotPrice(calcParam, qtyType, calcParam.RealTimeData.PrevClose, account.PdNo);//港股特殊计算目标PD多计算外围账户持仓
                                double amt = mulpOrdQty / 100 * nav * DiscountCoeffi - holdQty * price * exchangeRate;
                                calcQty = CalcTarget(account, calcParam, mulpOrdQty, amt, true, ref calcPrice, pdHoldQty);
                            }
                        }
                    }
                    break;
                case 12://	目标仓
                    // Case 12 only sells, taking the current holding's excess over volume percent
                    // of the initial holding. Example: initial 10,000, volume 30 and current 8,000
                    // give 8,000 − 3,000 = 5,000.
                    if (calcParam.Dir == Direction.SELL && CalculateHelper.ZeroJudge(calcPrice))
                    {
                        calcQty = (account.StockPositionInfo.CurrentQty - account.StockPositionInfo.BeginQty * mulpOrdQty / 100).ConvertToInt64();
                    }
                    break;
                case 13://	目标市值
                    // Case 13 targets volume × 10,000 scaled by DiscountCoeffi, minus the current
                    // holding valued at last price and exchange rate. CalcTarget turns that gap
                    // into a quantity with no product holding.
                    double amt1 = mulpOrdQty * 10000 * (account.DiscountCoeffi) - account.StockPositionInfo.CurrentQty * calcParam.LastPrice * exchangeRate;
                    calcQty = CalcTarget(account, calcParam, mulpOrdQty, amt1, false, ref calcPrice, 0);
                    break;

                case 4://仓位比例
                    // Case 4 takes volume percent of the current holding, regardless of direction.
                    calcQty = (mulpOrdQty / 100 * account.StockPositionInfo.CurrentQty).ConvertToInt64();
                    break;
                case 5:	//可用
                    // Volume percent of the available figure is divided by calcPrice for buys and
                    // taken directly as a quantity for sells; other directions give 0. Case 23
                    // repeats this with the initial available figure.
                    double avoQty = GetAvailable(account, calcParam);
                    if (CalculateHelper.ZeroJudge(calcPrice) && calcParam.Dir == Direction.BUY)
                    {
                        calcQty = (mulpOrdQty / 100 * avoQty / calcPrice).ConvertToInt64();
                    }
                    else if (CalculateHelper.ZeroJudge(calcPrice) && calcParam.Dir == Direction.SELL)
                    {
                        calcQty = (mulpOrdQty / 100 * avoQty).ConvertToInt64();
                    }
                    break;
                case 6:	    //剩余
                    // Case 6 keeps the volume back. Buys spend available cash minus volume ×
                    // 10,000. Sells take the command- or order-available quantity minus volume, or
                    // 0 when that is not positive. Example: 1,500 available and volume 500 sell
                    // 1,000.
                    if (calcParam.Dir == Direction.BUY)
                    {
                        var availAmt = GetAvailableAmt(account, calcParam);
                        if (CalculateHelper.ZeroJudge(calcPrice))
                        {
                            calcQty = ((availAmt - mulpOrdQty * 10000) / calcPrice).ConvertToInt64();
                        }
                    }
                    else
                    {
                        if ((calcParam.IsCommand ? account.StockPositionInfo.CommandAvailableQty : account.StockPositionInfo.OrderAvailableQty) - mulpOrdQty > 0.000001)
                        {
                            calcQty = (long)((calcParam.IsCommand ? account.StockPositionInfo.CommandAvailableQty
                                 : account.StockPositionInfo.OrderAvailableQty) - mulpOrdQty);
                        }
                        else
                        {
                            calcQty = 0;
                        }
                    }
                    break;
                case 7://初始仓
                    // Case 7 takes volume percent of the initial holding.
                    calcQty = (mulpOrdQty / 100 * account.StockPositionInfo.BeginQty).ConvertToInt64();
                    break;
                case 23://初始可用
                    double avoQty1 = GetBeginAvailable(account, calcParam);
                    if (CalculateHelper.ZeroJudge(calcPrice) && calcParam.Dir == Direction.BUY)
                    {
                        calcQty = (mulpOrdQty / 100 * avoQty1 / calcPrice).ConvertToInt64();
                    }
                    else if (CalculateHelper.ZeroJudge(calcPrice) && calcParam.Dir == Direction.SELL)
                    {
                        calcQty = (mulpOrdQty / 100 * avoQty1).ConvertToInt64();
                    }
                    break;
                case 31:
                    // The ratio is this account's product NAV over the base account's, or 0 with
                    // no base account or a base NAV below 1e-6. Example: 200,000,000 against
                    // 100,000,000 with volume 1,000 gives 2,000 before DistributeProdQty.
                    prodQd = calcParam.BaseAcco == null || calcParam.BaseAcco.AccountInfo.ProductNAV < 0.000001 ?
                        0 : (account.AccountInfo.ProductNAV / calcParam.BaseAcco.AccountInfo.ProductNAV);
                    calcQty = DistributeProdQty(account, calcParam, (mulpOrdQty * prodQd).ConvertToInt64(), calcPrice);
                    break;
                case 32:
                    prodQd = calcParam.BaseAcco == null || calcParam.BaseAcco.AccountInfo.ProductNAV < 0.000001 ?
             0 : (account.AccountInfo.ProductNAV / calcParam.BaseAcco.AccountInfo.ProductNAV);
                    // Case 32 converts volume × 10,000 × ratio into a quantity at calcPrice before
                    // DistributeProdQty.
                    calcQty = (mulpOrdQty * prodQd * 10000 / calcPrice).ConvertToInt64();
                    calcQty = DistributeProdQty(account, calcParam, calcQty, calcPrice);
                    break;
               
            }
            // A TARGET command without a price re-derives calcPrice from the computed quantity, so
            // QtyCheck and the amounts below use that price.
            if (calcParam.Dir == Direction.TARGET && calcParam.IsCommand && calcParam.Price <= 0)
            {
                calcPrice = GetNotExeLimitPrice(calcParam, calcQty, calcPrice, account);
            }
            Logger.Debug(calcParam.ClientType + "订单:订单数量:" + calcQty);
            if (calcQty == 0)
            {
                account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "计算订单数量为0";
            }
            // QtyCheck gets the quantity with the possibly adjusted calcPrice; its result is what
            // is stored and returned.
            calcQty = QtyCheck(account, calcParam, calcQty, calcPrice);
            //计算目标多空确认
            if (calcParam.Dir == Direction.TARGET && calcQty == 0 && calcParam.TargetType == TargetType.BUYLESS)
            {
                account.Direction = (byte)1;
            }
            else if (calcParam.Dir == Direction.TARGET && calcQty == 0 && calcParam.TargetType == TargetType.SELLMORE)
            {
                account.Direction = (byte)2;
            }
            // The return value is captured here, so the floating-price block below changes prices
            // and amounts but never the quantity.
            qty = calcQty;
            // TARGET tickets outside price mode with a price type are repriced and write
            // calcParam.Price and AllAMT back onto the ticket. The quote for ParamTag, or last
            // price if it is not positive, moves by FloatRatio percent: up when the account's
            // direction is BUY, down otherwise. It is rounded to the security's precision and
            // clamped to the limits for non-bonds. Example: quote 10.00 and ratio 1 give 10.10 to
            // buy and 9.90 to sell.
            if ((calcParam.Dir == Direction.TARGET)
                && (!calcParam.PriceMode)
                && (!calcParam.PriceMode)
                && (calcParam.PriceType != null))
            {
                #region 浮动价 vs Recover之后修改
                double floatingRatio = calcParam.FloatRatio == null ? 0 : (double)calcParam.FloatRatio;
                double marketPrice = calcParam.RealTimeData.GetPrice(false, true, calcParam.PriceType.ParamTag, calcParam.PriceType.ParamTag);
                if (marketPrice <= 0)
                {
                    marketPrice = calcParam.RealTimeData.LastPrice;
                }
                double calcPrxice = Math.Round(marketPrice * (1 + (account.Direction == Direction.BUY ? 1 : -1) * floatingRatio / 100), calcParam.Stockcode.Precision);
                if (!calcParam.Stockcode.IsBond && calcParam.RealTimeData.LowerLimitPrice != 0 && calcParam.RealTimeData.UpperLimitPrice != 0)
                {
                    calcParam.Price = Math.Min(Math.Max(calcPrxice, calcParam.RealTimeData.LowerLimitPrice), calcParam.RealTimeData.UpperLimitPrice);
                }
                else
                {
                    calcParam.Price = calcPrxice;
                }
                calcPrice = calcParam.Price;
                orderPrice = calcParam.Price;
                // AllAMT includes accrued interest unless there is no bond data, net_price_flag is
                // 2, or flag 1 comes with bond_rate_type 3.
                if (calcParam.BondBaseCode != null && calcParam.BondBaseCode.net_price_flag != 2 &&
                    !(calcParam.BondBaseCode.net_price_flag == 1 && calcParam.BondBaseCode.bond_rate_type == 3))
                {
                    calcParam.AllAMT = Math.Round(calcParam.Price + calcParam.BondBaseCode.bond_accr_intrst, calcParam.Stockcode.Precision);
                }
                else
                {
                    calcParam.AllAMT = Math.Round(calcParam.Price, calcParam.Stockcode.Precision);
                }
                #endregion
            }
            // The call auction check runs on every path; the continuous auction check runs only
            // for BUY or SELL and uses calcParam.Price.
            CheckRegistLimitCallAuction(calcPrice, calcParam);
            if (account.Direction == Direction.BUY || account.Direction == Direction.SELL)
            {
                CheckRegistLimitContinAuction(calcParam.Price, calcParam, account.Direction);
            }
            account.CommActualLimitPrice = orderPrice;//以流控约束后的报价为准计算1.5*YJ和0.5*YJ

            // CalcOrderQty stores the magnitude, while the returned qty keeps the sign QtyCheck
            // produced.
            account.CalcOrderQty = Math.Abs(calcQty);
            account.OrderPrice = calcParam.Price;
            account.AllAMT = calcParam.AllAMT;
            account.ExchCrncyType = calcParam.Stockcode.CurrencyType;
            //订单金额以委托价格为准
            account.OrderAmt = calcParam.Price <= 0 ? account.CalcOrderQty.Value * calcPrice : calcParam.AllAMT * account.CalcOrderQty.Value;
            // Amounts use calcPrice when the ticket has no price and AllAMT otherwise, so bond
            // interest counts only once a price is set.
            account.OtherExchOrderAmt = calcParam.Price <= 0 ? (long)account.OtherExchQty * calcPrice : calcParam.AllAMT * (long)account.OtherExchQty;
            account.ExchangeNo = calcParam.Stockcode.ExchangeNo;
            account.OrderOtyMinUnit = calcParam.MinUnit;
            account.StrQtyTypeInfo = calcParam.QtyTypeInfo.Name_type;

            // GetAvailableAmt is called again here only to put the available amount into the debug
            // line.
            var message = string.Format(calcParam.ClientType + "订单，账户：{0}，净值:{1},持仓数量{2},数量策略：{3},数量参数：{4}{5} ,订单数量{6},最新价{7},订单价格{8} ,可用金额{9},分配方式:{10}，证券代码：{11}，订单方向：{12}。", account.AccountInfo.ToString(),
                account.AccountInfo.NAV,
                account.StockPositionInfo == null ? 0 : account.StockPositionInfo.OrderAvailableQty,
                calcParam.QtyTypeInfo.Name_type,
                calcParam.Volume,
                calcParam.VolumeUnit,
                account.OrderQty,
                calcParam.LastPrice, calcParam.Price,
                GetAvailableAmt(account, calcParam),
                calcParam.AllotTypeInfo == null ? "" : calcParam.AllotTypeInfo.Name_type,
                calcParam.Stockcode.StockCode,
                calcParam.DirName);
            Logger.Debug(message);
            return qty;
        }
    }
}
