/*
 * Works out the order quantity for one account in a group order, where several accounts can share
 * one buy or sell target, and writes the result and its pricing back onto that account.
 * CentralizedTradeCalculateQty first settles a per-unit price (RMB) from the parameters, the
 * currency rate and the price limits. It then turns the parameter value into a raw quantity
 * according to the quantity type, subtracting what other accounts have already taken when
 * allotment type 10 (shared buy/sell) is used. After that it runs QtyCheck, adjusts the target
 * direction and price, and may split the quantity into financing and cash legs.
 * CheckRegistLimitContinAuction stores price bands and breach flags in instance fields that it
 * shares with the rest of the class. CalculateSubOrderSplits derives slice sizes from the
 * CalcOrderQty that the main method leaves behind.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.CodeCenter;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public partial class TradeBaseModel
    {
        /// <summary>
        /// 共同计算订单数量
        /// </summary>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        /// <param name="accounts">需要共担买卖约束的组合账户</param>
        /// <returns></returns>
        public long CentralizedTradeCalculateQty(AccountItem account, CalcParam calcParam, int buyDir, int sellDir, double otherAccountcalcQty = 0d, AccountItem[] accounts = null)
        {
            AccountItem itemAccount = account;
            // The remark is cleared first, so an account that leaves early through a later return
            // does not keep an old message.
            if (itemAccount != null) itemAccount.CalcRemarkInfo = string.Empty;
            long ret = 0;
            // A null parameter set or a null account returns 0 and leaves the account untouched.
            if (calcParam == null) return ret;
            if (itemAccount == null) return ret;
            // With no stock code or quantity type the account is given a zero quantity, and its
            // direction and flags are not copied.
            if (calcParam.Stockcode == null || calcParam.QtyTypeInfo == null)
            {
                itemAccount.CalcOrderQty = 0;
                return ret;
            }
            // These values are copied before the selection check because later steps read
            // itemAccount.Direction rather than calcParam.Dir, and the margin split and target
            // fix-up can change it.
            itemAccount.Direction = calcParam.Dir;
            itemAccount.StrQtyTypeInfo = calcParam.QtyTypeInfo.Name_type;
            itemAccount.IsHK = calcParam.IsHK;
            itemAccount.IsCommand = calcParam.IsCommand;
            // An account that is not selected is reset to zero and returns 0.
            // m_IsNeedChangeQtyParameter is always true on exit, whatever it was on entry.
            if (false == itemAccount.IsSelect)
            {
                itemAccount.CalcOrderQty = 0;
                itemAccount.OtherExchQty = 0;
                itemAccount.m_IsNeedChangeQtyParameter = false;
                itemAccount.QtyParameter = 0;
                itemAccount.m_IsNeedChangeQtyParameter = true;
                // An unselected account never keeps a TARGET direction; it is shown as BUY
                // instead.
                if (itemAccount.Direction == Direction.TARGET)
                {
                    itemAccount.Direction = Direction.BUY;
                }
                return 0;
            }
            long calcQty = 0;
            // The other-exchange quantity is reset here so the other-exchange amount written at
            // the end comes only from this calculation.
            account.OtherExchQty = 0;
            // The currency defaults to CNY; only the GroupTradeHK client type uses the stock's own
            // currency when looking up the rate.
            string crncyType = "CNY";

            if (WELVAVEX.Client.Commom.Enums.ClientType.GroupTradeHK == calcParam.ClientType)
            {
                crncyType = calcParam.Stockcode.CurrencyType;
            }

            // The rate converts an exchange-currency price into CNY for this product, asset
            // account and exchange, and it depends on direction. RMB below is the per-unit price
            // in CNY, while calcPrice stays in the parameter's own currency.
            double rate = DC.HKRateDC.Ins.GetRate(new WELVAVEX.Client.DataCenter.Data.AccountKey(itemAccount.PdNo, itemAccount.AssetAccoNo, itemAccount.ExchangeNo), calcParam.Stockcode.ExchangeNo, calcParam.Dir, crncyType);
            ///折算成人民币金额
            // 当指令价不为空时，折算价格使用指令价
            double RMB = calcParam.AllAMT * rate;
            // calcPrice is kept apart from RMB and ends up in CommActualLimitPrice.
            double calcPrice = calcParam.Price;

            // 根据需求10572
            if (calcParam.IsCommand && calcParam.Price <= 0)
            {
                RMB = calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.TARGET ? calcParam.LastPrice * rate :
                    (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.BUY ? (1 + itemAccount.CommNoLimitPriceRatio) * calcParam.LastPrice * rate : (1 - itemAccount.CommNoLimitPriceRatio) * calcParam.LastPrice * rate);

                calcPrice = calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.TARGET ? calcParam.LastPrice :
                    (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.BUY ? (1 + itemAccount.CommNoLimitPriceRatio) * calcParam.LastPrice : (1 - itemAccount.CommNoLimitPriceRatio) * calcParam.LastPrice);

                // The limit-price clamp applies only to stock types below 21, above 49, or equal
                // to 27.
                if (calcParam.Stockcode == null || calcParam.Stockcode.StockType < 21 || calcParam.Stockcode.StockType > 49 || calcParam.Stockcode.StockType == 27)
                {
                    if (calcParam.Dir == Direction.BUY)
                    {
                        // A zero upper limit means no limit data, so no cap is applied. Otherwise
                        // both RMB and calcPrice are capped at the upper limit times the rate.
                        if (calcParam.RealTimeData.UpperLimitPrice != 0)
                        {
                            RMB = Math.Min(RMB, calcParam.RealTimeData.UpperLimitPrice * rate);
                            calcPrice = Math.Min(calcPrice, calcParam.RealTimeData.UpperLimitPrice * rate);
                        }
                        // This call records the price it was given in CalcPrice and may set
                        // IfRegistMaxPriceLimit. The quantity is not changed here.
                        CheckRegistLimitContinAuction(RMB, calcParam, calcParam.Dir);
                    }
                    else if (calcParam.Dir == Direction.SELL)
                    {
                        // For a sell, a nonzero lower limit raises both prices to at least the
                        // lower limit times the rate.
                        if (calcParam.RealTimeData.LowerLimitPrice != 0)
                        {
                            RMB = Math.Max(RMB, calcParam.RealTimeData.LowerLimitPrice * rate);
                            calcPrice = Math.Max(calcPrice, calcParam.RealTimeData.LowerLimitPrice * rate);
                        }
                        CheckRegistLimitContinAuction(RMB, calcParam, calcParam.Dir);
                    }
                }
            }

            // The meaning of Volume depends on the quantity type: shares for type 1, tens of
            // thousands of currency for types 2, 6 and 13, and a percentage for the NAV, position,
            // capacity and opening-balance types.
            double qty = calcParam.Volume;//参数值

            int qtyType = calcParam.QtyTypeInfo.Qty_type;
            // allotType 10 is the shared buy/sell mode (共担买卖). In that mode otherAccountcalcQty is
            // what other accounts in the combination have already been given.
            int allotType = calcParam.AllotTypeInfo.Qty_type;
            switch (qtyType)
            {
                case 1://按股数
                    {
                        // DistributeQty first splits the share count for this account. For TARGET,
                        // this figure is the holding to reach, not the order size.
                        calcQty = DistributeQty(itemAccount, calcParam, CalculateHelper.ConvertToInt64(qty), RMB, buyDir);
                        if (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.TARGET)//目标持仓的情况
                        {
                            double posqty = 0;
                            // posqty is the combined current position of all the accounts that
                            // share the constraint. With no accounts passed it stays 0.
                            if (null != accounts && accounts.Length > 0)
                            {
                                posqty = accounts.Sum(o => o.StockPositionInfo.CurrentQty);
                            }
                            double aimqty = 0;
                            // The combined holding plus the other accounts' planned quantity is
                            // tested against the target. If it crosses the target, aimqty falls
                            // back to calcQty, which makes dif 0. Example: target 1000, posqty 800
                            // and other 300 give aimqty 1100 > 1000, so dif is 0.
                            if (allotType == 10)
                            {
                                //共担买卖按账户的现持仓加上和自己组合账户的其他账户的预计交易数量
                                aimqty = posqty + otherAccountcalcQty;//换后按参数计算的持仓
                                if (posqty < qty)
                                {
                                    if (aimqty > qty)
                                        aimqty = calcQty;
                                }
                                if (posqty > qty)
                                {
                                    if (aimqty < qty)
                                        aimqty = calcQty;
                                }
                            }
                            else
                            {
                                // Without shared mode the gap is measured against this account's
                                // own position alone. For example, target 1000 and position 600
                                // give dif 400.
                                aimqty = itemAccount.StockPositionInfo.CurrentQty;
                            }
                            double dif = -aimqty + calcQty;
                            // CalcTarget turns the signed gap between target and holding into an
                            // order quantity for this account.
                            calcQty = CalcTarget(itemAccount, calcParam, dif);
                        }
                        else
                        {
                            // In shared buy/sell, the share count is re-split after taking off
                            // what the others hold. Example: qty 1000 with other 300, or with
                            // other -300, gives 700. If |other| is at least qty, distQty stays 0
                            // and this account gets DistributeQty of 0.
                            if (allotType == 10 && otherAccountcalcQty != 0 && qty != 0)
                            {
                                double distQty = 0;
                                if (qty > System.Math.Abs(otherAccountcalcQty))
                                {
                                    distQty = otherAccountcalcQty > 0 ? qty - otherAccountcalcQty : qty + otherAccountcalcQty;
                                }
                                calcQty = DistributeQty(itemAccount, calcParam, CalculateHelper.ConvertToInt64(distQty), RMB, buyDir);
                            }
                        }
                        break;
                    }
                case 2://按金额
                    {
                        // An amount needs a positive price; with RMB at or below 0, calcQty stays
                        // 0.
                        if (RMB > 0)
                        {
                            // The amount is in units of 10,000. For example, qty 10 at RMB 20
                            // gives 100000/20 = 5000 shares before distribution.
                            calcQty = CalculateHelper.ConvertToInt64(qty * 10000 / RMB);
                            calcQty = DistributeQty(itemAccount, calcParam, calcQty, RMB, buyDir);
                            if (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.TARGET)//目标持仓的情况
                            {
                                double posqty = 0;
                                if (null != accounts && accounts.Length > 0)
                                {
                                    posqty = accounts.Sum(o => o.StockPositionInfo.CurrentQty);
                                }
                                double aimqty = 0;
                                if (allotType == 10)
                                {
                                    //共担买卖按账户的现持仓加上和自己组合账户的其他账户的预计交易数量
                                    aimqty = posqty + otherAccountcalcQty;//换后按参数计算的持仓
                                    // This is the same crossing test as in case 1, but the target
                                    // is the amount converted to shares rather than qty itself.
                                    if (posqty < CalculateHelper.ConvertToInt64(qty * 10000 / RMB) && aimqty > CalculateHelper.ConvertToInt64(qty * 10000 / RMB))
                                        aimqty = calcQty;
                                    if (posqty > CalculateHelper.ConvertToInt64(qty * 10000 / RMB) && aimqty < CalculateHelper.ConvertToInt64(qty * 10000 / RMB))
                                        aimqty = calcQty;
                                }
                                else
                                {
                                    aimqty = itemAccount.StockPositionInfo.CurrentQty;
                                }
                                double dif = -aimqty + calcQty;
                                calcQty = CalcTarget(itemAccount, calcParam, dif);
                            }
                            else
                            {
                                if (allotType == 10 && otherAccountcalcQty != 0 && qty != 0)
                                {
                                    double distQty = 0;
                                    // This is the same subtraction as in case 1, done on the
                                    // converted share count. Example: qty 10 at RMB 20 is 5000;
                                    // with other 1200, distQty is 3800.
                                    if (qty * 10000 / RMB > Math.Abs(otherAccountcalcQty))
                                    {
                                        if (otherAccountcalcQty > 0)
                                        {
                                            distQty = qty * 10000 / RMB - otherAccountcalcQty;
                                        }
                                        else
                                        {
                                            distQty = qty * 10000 / RMB + otherAccountcalcQty;
                                        }
                                    }
                                    calcQty = DistributeQty(itemAccount, calcParam, CalculateHelper.ConvertToInt64(distQty), RMB, buyDir);
                                }
                            }
                        }
                        break;
                    }
                // All of these types size the order as a percentage of an account value taken from
                // GetNAVByQtyType, which DistributeNavType then adjusts for this account.
                case 3: //按净值90A、90B、90
                case 8: //最优净值
                case 9: //盯住证金(融资)
                case 10://可用资金
                case 11://预估融资额度
                case 15://融券限额（融券保证金账户融券数量）
                case 16://查询可卖出股数++(融券偿还款)
                case 17://融券可用股数
                case 19://相对净值花冲
                case 21://上期结存花冲
                case 22://盯住证金(卖出偿还融资)
                case 27://相对持仓花冲
                    {
                        double nav = this.GetNAVByQtyType(itemAccount, qtyType);//金额
                        WELVAVEX.Client.Commom.LogHelper.Logger.Debug("nav get:" + nav);
                        nav = this.DistributeNavType(itemAccount, calcParam, nav);
                        WELVAVEX.Client.Commom.LogHelper.Logger.Debug("nav divi:" + nav);
                        // The discount coefficient scales the value. Type 22 ignores it by forcing
                        // it to 1.
                        double discoun = itemAccount.DiscountCoeffi;//折算率
                        // CalcHoldNavRatio is called for its effect on the account; nothing it
                        // returns is used here.
                        itemAccount.CalcHoldNavRatio(calcParam.Stockcode.CodeNo);
                        if (qtyType == 22)
                        {
                            discoun = 1;
                        }

                        // 买入
                        if (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.BUY)
                        {
                            // A quantity is only computed when CalculateHelper.ZeroJudge accepts
                            // RMB; otherwise calcQty stays 0.
                            if (CalculateHelper.ZeroJudge(RMB))
                            {
                                // Example: qty 5 (percent), nav 1,000,000, discount 1 and RMB 20
                                // give 0.05*1,000,000/20 = 2500 shares.
                                calcQty = CalculateHelper.ConvertToInt64(qty / 100 * nav * discoun / RMB);

                                if (allotType == 10 && qty != 0)//共担买卖
                                {
                                    // TotalNav is the combined value of all the sharing accounts,
                                    // adjusted by DistributeNavType in the same way as this
                                    // account's nav.
                                    double TotalNav = 0;
                                    if (null != accounts && accounts.Length > 0)
                                    {
                                        TotalNav = accounts.Sum(o => this.GetNAVByQtyType(o, qtyType));
                                    }
                                    TotalNav = this.DistributeNavType(itemAccount, calcParam, TotalNav);
                                    // The others' planned shares are turned back into a percentage
                                    // of the total value and taken off the parameter. Example:
                                    // TotalNav 2,000,000 at RMB 20 is 100,000 shares for 100%;
                                    // others 3000 is 3%, so 5% becomes 2%, and nav 1,000,000 gives
                                    // 1000 shares. A result at or below 0 is clamped to 0.
                                    double bQty = otherAccountcalcQty == 0 ? qty : (qty - Math.Abs(otherAccountcalcQty) / (TotalNav * discoun / RMB) * 100);
                                    if (bQty <= 0)
                                    {
                                        bQty = 0;
                                    }
                                    calcQty = CalculateHelper.ConvertToInt64(bQty / 100 * nav * discoun / RMB);
                                }
                            }
                        }
                        // 卖出
                        else if (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.SELL)
                        {
                            if (CalculateHelper.ZeroJudge(RMB))
                            {
                                calcQty = CalculateHelper.ConvertToInt64(qty / 100 * nav * discoun / RMB);

                                if (allotType == 10 && qty != 0)//共担买卖
                                {
                                    double TotalNav = 0;
                                    if (null != accounts && accounts.Length > 0)
                                    {
                                        TotalNav = accounts.Sum(o => this.GetNAVByQtyType(o, qtyType));
                                    }
                                    TotalNav = this.DistributeNavType(itemAccount, calcParam, TotalNav);
                                    // This mirrors the buy side, so selling in shared mode also
                                    // keeps the group at the same percentage of total value.
                                    double sQty = otherAccountcalcQty == 0 ? qty : (qty - Math.Abs(otherAccountcalcQty) / (TotalNav * discoun / RMB) * 100);
                                    if (sQty <= 0)
                                    {
                                        sQty = 0;
                                    }
                                    calcQty = CalculateHelper.ConvertToInt64(sQty / 100 * nav * discoun / RMB);
                                }
                            }
                        }
                        // 目标持仓
                        else if (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.TARGET)
                        {
                            // A command target is computed even when ZeroJudge rejects RMB.
                            if (CalculateHelper.ZeroJudge(RMB) || calcParam.IsCommand)
                            {
                                string aim = "最新价";
                                //香港市场下，目标持仓根据净值计算目标数量时，按配置计算价格；
                                //若配置为“最新价”，则用最新价计算；
                                //若配置为“昨收价”，则用昨收价计算；
                                if (qtyType == 8)
                                {
                                    string priceSet = ConfigCenter.Instance.GetConfigStr(ConfigType.TradeOrder, "PriceBeginNavInAim");
                                    aim = string.IsNullOrEmpty(priceSet) ? "最新价" : priceSet;
                                }
                                //股票交易现可用股数 default 0 非可用股数项 其他不变
                                double StkAvaHold = 0;

                                //判断如果是香港市场的产品的话
                                if (isHKProductNAV(calcParam.IsHK, calcParam.QtyTypeInfo.Qty_type, itemAccount.PdNo, calcParam.ConfigType))
                                {
                                    WELVAVEX.Client.DataCenter.Data.StockPosiData spd = WELVAVEX.Client.DataCenter.DC.PosiDC.Ins.StockPosi.Find(o => o.PdNo == itemAccount.PdNo
                                                                                                                            && o.ExchangeNo == calcParam.Stockcode.ExchangeNo
                                                                                                                            && o.PartNo == itemAccount.SeatNo
                                                                                                                            && o.AssetNo == itemAccount.AssetNo);

                                    //define股票交易现可用股数
                                    if (spd != null)
                                    {
                                        StkAvaHold = calcParam.IsCommand ? spd.CommAvailableQty : spd.OrderAvailableQty;
                                    }
                                }

                                // qtyOlder is the holding counted against the target, including
                                // other accounts' planned trades. subQtyOlder leaves those trades
                                // out, for the shared check below.
                                double qtyOlder = 0;
                                double subQtyOlder = 0;//分担交易其他账户的数量
                                if (allotType == 10)
                                {
                                    double u = 0;
                                    // Positions are summed across the product, exchange and fund
                                    // accounts. When nothing matches, the sum is 0.
                                    var pos = DC.PosiDC.Ins.StockPosi.AllData().Where(p => p.PdNo == itemAccount.PdNo
                                                                            && p.ExchangeNo == calcParam.Stockcode.ExchangeNo
                                                                            && p.FundAccounts == itemAccount.FundAccounts);
                                    if (null != pos || pos.Count() != 0)
                                    {
                                        u = pos.Sum(p => p.HoldQty);
                                    }
                                    qtyOlder = u + StkAvaHold + otherAccountcalcQty;
                                    subQtyOlder = u + StkAvaHold;
                                }
                                else
                                {

                                    //缺省不变
                                    qtyOlder = itemAccount.StockPositionInfo.CurrentQty + StkAvaHold;
                                }

                                WELVAVEX.Client.Commom.LogHelper.Logger.Debug("holdQty:" + qtyOlder + "pdHoldQty:" + subQtyOlder + "DiscountCoeffi:" + discoun + "HoldingAmt:" + itemAccount.StockPositionInfo.HoldingAmt);
                                if (aim.Equals("最新价"))
                                {
                                    // aimAmt is the target value minus the current holding valued
                                    // at the quote price. Example: qty 10, nav 1,000,000 and
                                    // discount 1 give 100,000; a holding of 3000 at 20 is 60,000,
                                    // so 40,000 remains. CalcTarget turns that amount into shares
                                    // and may update RMB through ref.
                                    double quotPrice = CalcHKSpecStockQuotPrice(calcParam, qtyType, RMB, itemAccount.PdNo);
                                    double aimAmt = qty / 100 * nav * discoun - qtyOlder * quotPrice;
                                    calcQty = CalcTarget(itemAccount, calcParam, qty, aimAmt, false, ref RMB, StkAvaHold);

                                    // If the gap measured without the others' trades needs fewer
                                    // shares than the others already plan, those trades cover the
                                    // target and this account gets 0.
                                    if (allotType == 10)
                                    {
                                        //分担交易其他账户的金额与净值差值
                                        double subAmt = qty / 100 * nav * discoun - subQtyOlder * quotPrice;
                                        if (Math.Abs(CalcTarget(itemAccount, calcParam, qty, subAmt, false, ref RMB, StkAvaHold)) - Math.Abs(otherAccountcalcQty) < 0 && qty != 0)
                                        {
                                            calcQty = 0;
                                        }
                                    }
                                }
                                else if (aim.Equals("昨收价"))
                                {
                                    //Aim_amount昨收价换算
                                    double quotPrice = CalcHKSpecStockQuotPrice(calcParam, qtyType, calcParam.RealTimeData.PrevClose, itemAccount.PdNo);
                                    // On the previous-close basis the holding value is multiplied
                                    // by the rate here, and CalcTarget is called with its flag set
                                    // to true.
                                    double aimAmt = qty / 100 * nav * discoun - qtyOlder * quotPrice * rate;

                                    calcQty = CalcTarget(itemAccount, calcParam, qty, aimAmt, true, ref RMB, StkAvaHold);
                                }
                            }
                        }
                        break;
                    }
                case 12://花冲期初
                    {
                        if (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.SELL)
                        {
                            if (CalculateHelper.ZeroJudge(RMB))
                            {
                                // Sells down to qty percent of the opening position. Example:
                                // current 1000, opening 800 and qty 50 give 1000 - 400 = 600.
                                calcQty = CalculateHelper.ConvertToInt64(itemAccount.StockPositionInfo.CurrentQty - itemAccount.StockPositionInfo.BeginQty * qty / 100);
                            }
                        }
                        break;
                    }
                case 13://目标净值
                    {
                        // The target amount is in tens of thousands, scaled by the discount, minus
                        // the current holding in CNY at the last price. Example: qty 10 and
                        // discount 0.9 give 90,000; 2000 shares at 20 with rate 1 is 40,000, so
                        // 50,000 remains.
                        double amt = qty * 10000 * itemAccount.DiscountCoeffi - itemAccount.StockPositionInfo.CurrentQty * calcParam.LastPrice * rate;//折算率
                        calcQty = CalcTarget(itemAccount, calcParam, qty, amt, false, ref RMB, 0);
                        break;
                    }
                case 4://按仓位
                    {
                        // Example: qty 30 on a position of 1000 gives 300.
                        calcQty = CalculateHelper.ConvertToInt64(qty / 100 * itemAccount.StockPositionInfo.CurrentQty);
                        break;
                    }
                case 5://按全部买入能力
                    {
                        // For a buy the available value is a cash figure and is divided by the
                        // price. For a sell it is used directly as a share count.
                        double availableValue = this.GetAvailable(itemAccount, calcParam, 0, 0);

                        // 买入
                        if (CalculateHelper.ZeroJudge(RMB) && calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.BUY)
                        {
                            calcQty = CalculateHelper.ConvertToInt64(qty / 100 * availableValue / RMB);
                        }
                        //卖出
                        else if (CalculateHelper.ZeroJudge(RMB) && calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.SELL)
                        {
                            calcQty = CalculateHelper.ConvertToInt64(qty / 100 * availableValue);
                        }
                        break;
                    }
                case 6://剩余可用金额和股数
                    {
                        if (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.BUY)
                        {
                            double availableValue = this.GetAvailableAmt(itemAccount, calcParam, 0);

                            if (CalculateHelper.ZeroJudge(RMB))
                            {
                                // The buy keeps qty*10,000 in reserve and spends the rest.
                                // Example: available 500,000 and qty 10 give 400,000/20 = 20,000
                                // shares at RMB 20.
                                calcQty = CalculateHelper.ConvertToInt64((availableValue - qty * 10000) / RMB);
                            }
                        }
                        else
                        {
                            // A sell keeps qty shares back. If no more than that is available
                            // (within 0.000001), the quantity is 0. The result is truncated toward
                            // zero rather than rounded.
                            if ((calcParam.IsCommand ? itemAccount.StockPositionInfo.CommandAvailableQty : itemAccount.StockPositionInfo.OrderAvailableQty) - qty > 0.000001)
                            {
                                calcQty = (long)((calcParam.IsCommand ? itemAccount.StockPositionInfo.CommandAvailableQty : itemAccount.StockPositionInfo.OrderAvailableQty) - qty);
                            }
                            else
                            {
                                calcQty = 0;
                            }
                        }
                        break;
                    }
                case 7://按期初
                    {
                        // Example: qty 50 on an opening position of 800 gives 400. Quantity types
                        // not handled by this switch leave calcQty at 0.
                        calcQty = CalculateHelper.ConvertToInt64(qty / 100 * itemAccount.StockPositionInfo.BeginQty);
                        break;
                    }
                case 23: //按期初可用(期初可用金额或股数)
                    {
                        // This works like case 5, but uses the availability at the start of the
                        // period instead of the current one.
                        double availableValue = this.GetBeginAvailable(itemAccount, calcParam);

                        // 买入
                        if (CalculateHelper.ZeroJudge(RMB) && calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.BUY)
                        {
                            calcQty = CalculateHelper.ConvertToInt64(qty / 100 * availableValue / RMB);
                        }
                        // 卖出
                        else if (CalculateHelper.ZeroJudge(RMB) && calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.SELL)
                        {
                            calcQty = CalculateHelper.ConvertToInt64(qty / 100 * availableValue);
                        }
                        break;
                    }
            }
            if (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.TARGET)
            {
                // A target command with no price has its RMB replaced by GetNotExeLimitPrice,
                // which is given the quantity just computed.
                if (calcParam.IsCommand && calcParam.Price <= 0)
                {
                    RMB = GetNotExeLimitPrice(calcParam, calcQty, RMB, itemAccount);
                }
            }

            WELVAVEX.Client.Commom.LogHelper.Logger.Debug(calcParam.ClientType + "订单:订单数量:" + calcQty);
            // The zero-quantity remark is based on the quantity before QtyCheck, so it is not
            // cleared if QtyCheck changes the result.
            if (calcQty == 0)
            {
                itemAccount.CalcRemarkInfo = itemAccount.ProductName + "-" + itemAccount.ExchGroupName + "计算订单数量为0";
            }
            // QtyCheck applies the account's constraints for the given buy and sell relation types
            // and returns the quantity to use.
            calcQty = this.QtyCheck(itemAccount, calcParam, calcQty, RMB, buyDir, sellDir, false);
            // A target that comes out at zero is shown as BUY for TargetType.BUYLESS or SELL for
            // TargetType.SELLMORE. Any other target type keeps the direction it already had.
            if (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.TARGET && calcQty == 0 && calcParam.TargetType == TargetType.BUYLESS)
            {
                itemAccount.Direction = Direction.BUY;
            }
            else
            {
                if (calcParam.Dir == WELVAVEX.Client.Commom.Enums.Direction.TARGET && calcQty == 0 && calcParam.TargetType == TargetType.SELLMORE)
                {
                    itemAccount.Direction = Direction.SELL;
                }
            }
            // The value returned is the quantity after QtyCheck. The financing/cash split further
            // down may lower CalcOrderQty without changing ret.
            ret = calcQty;

            // For a target in follow-the-book mode, the order price is rebuilt from the quote
            // named by the price type. A quote at or below 0 falls back to the last price.
            if (calcParam.Dir == Direction.TARGET && !calcParam.PriceMode && !calcParam.PriceMode && calcParam.PriceType != null)//当报价方式为随盘口跟定时
            {
                double var = !calcParam.FloatRatio.HasValue ? 0.0 : (double)calcParam.FloatRatio.Value;

                //获取上下限价格
                double lprice = calcParam.RealTimeData.GetPrice(false, true, calcParam.PriceType.ParamTag, calcParam.PriceType.ParamTag);
                if (lprice <= 0)
                {
                    lprice = calcParam.RealTimeData.LastPrice;
                }
                // The float is a percentage against the trade. Example: quote 10, FloatRatio 1 and
                // BUY give 10.1; SELL gives 9.9. The result is rounded to the stock's precision.
                double tmpPrice = Math.Round(lprice * (1 + (itemAccount.Direction == Direction.BUY ? 1 : -1) * var / 100), calcParam.Stockcode.Precision);
                // Non-bonds with both limits present are clamped into the band. Bonds, or stocks
                // missing a limit, keep the floated price.
                if (!calcParam.Stockcode.IsBond && calcParam.RealTimeData.LowerLimitPrice != 0 && calcParam.RealTimeData.UpperLimitPrice != 0)
                {
                    calcParam.Price = Math.Min(Math.Max(tmpPrice, calcParam.RealTimeData.LowerLimitPrice), calcParam.RealTimeData.UpperLimitPrice);
                }
                else
                {
                    calcParam.Price = tmpPrice;
                }
                // From here RMB is the plain order price, without the currency rate.
                RMB = calcParam.Price;
                calcPrice = calcParam.Price;

                /*
                 *  转债报价需要加上前置流程中计算得来的利息；仿照WindowControl中的GetAmount方法
                 */
                if (calcParam.BondBaseCode != null && calcParam.BondBaseCode.net_price_flag != (int)BondPriceType.Full)
                {
                    if (calcParam.BondBaseCode.net_price_flag == (int)BondPriceType.Clean && calcParam.BondBaseCode.bond_rate_type == (int)BondRateType.ZeroCoupon)
                    {
                        calcParam.AllAMT = Math.Round(calcParam.Price, calcParam.Stockcode.Precision);//AllAmt在可用余额的实现中需要赋值
                    }
                    else
                    {
                        calcParam.AllAMT = Math.Round(calcParam.Price + calcParam.BondBaseCode.bond_accr_intrst, calcParam.Stockcode.Precision);
                    }
                }
                else
                {
                    calcParam.AllAMT = Math.Round(calcParam.Price, calcParam.Stockcode.Precision);
                }
            }

            // Call-auction bands are checked against RMB. The continuous-auction check is then
            // repeated with the final order price and the account's actual direction, because a
            // target may by now be BUY or SELL.
            CheckRegistLimitCallAuction(RMB, calcParam);
            if (itemAccount.Direction == Direction.BUY || itemAccount.Direction == Direction.SELL)
            {
                CheckRegistLimitContinAuction(calcParam.Price, calcParam, itemAccount.Direction);
            }

            //融资融券需要分解订单数分解类型

            itemAccount.NormalQty = 0;
            // The split fields are zeroed so that an account outside the financing branch shows no
            // earlier split.
            itemAccount.NormalAmt = 0;
            itemAccount.MarginQty = 0;
            itemAccount.MarginAmt = 0;

            // The split is done only when the account direction equals 1 and buyDir is 3 or 4.
            if (itemAccount.Direction == 1)
            {
                if (buyDir == 3 || buyDir == 4)
                {
                    if (buyDir == 3)//先融资
                    {
                        // Financing first (buyDir 3): QtyCheck first sizes the financing leg, and
                        // any shortfall goes to a cash buy. Example: calcQty 1000 with 600 allowed
                        // on financing checks 400 as a cash buy.
                        itemAccount.MarginQty = this.QtyCheck(itemAccount, calcParam, calcQty, RMB, TransactionRelationType.FinancingBuy, sellDir, false);
                        // Without a price the amount uses RMB per share; otherwise it uses AllAMT,
                        // which includes accrued interest for bonds.
                        itemAccount.MarginAmt = calcParam.Price <= 0 ? itemAccount.MarginQty * RMB : calcParam.AllAMT * itemAccount.MarginQty;
                        if (itemAccount.MarginQty < calcQty)
                        {
                            itemAccount.NormalQty = this.QtyCheck(itemAccount, calcParam, calcQty - itemAccount.MarginQty, RMB, TransactionRelationType.Buy, sellDir, false);
                            itemAccount.NormalAmt = calcParam.Price <= 0 ? itemAccount.NormalQty * RMB : calcParam.AllAMT * itemAccount.NormalQty;
                        }
                    }
                    else if (buyDir == 4)//先买入
                    {
                        // Cash first (buyDir 4) reverses the order, and the financing leg's
                        // QtyCheck is called with its last flag set to true.
                        itemAccount.NormalQty = this.QtyCheck(itemAccount, calcParam, calcQty, RMB, TransactionRelationType.Buy, sellDir, false);
                        itemAccount.NormalAmt = calcParam.Price <= 0 ? itemAccount.NormalQty * RMB : calcParam.AllAMT * itemAccount.NormalQty;
                        if (itemAccount.NormalQty < calcQty)
                        {
                            itemAccount.MarginQty = this.QtyCheck(itemAccount, calcParam, calcQty - itemAccount.NormalQty, RMB, TransactionRelationType.FinancingBuy, sellDir, true);
                            itemAccount.MarginAmt = calcParam.Price <= 0 ? itemAccount.MarginQty * RMB : calcParam.AllAMT * itemAccount.MarginQty;
                        }
                    }
                    // The final quantity is what the two legs accepted, which can be less than the
                    // checked quantity.
                    calcQty = itemAccount.MarginQty + itemAccount.NormalQty;
                }
            }
            itemAccount.CommActualLimitPrice = calcPrice;
            // CalcOrderQty is always stored as a non-negative number, whatever the sign of the
            // computed quantity.
            itemAccount.CalcOrderQty = Math.Abs(calcQty);
            itemAccount.OrderPrice = calcParam.Price;//逻辑不变，下单价
            itemAccount.AllAMT = calcParam.AllAMT;
            itemAccount.ExchCrncyType = calcParam.Stockcode.CurrencyType;//币种
            // The order amount follows the same rule as the split legs: RMB per share when there
            // is no price, otherwise AllAMT.
            itemAccount.OrderAmt = calcParam.Price <= 0 ? itemAccount.CalcOrderQty.Value * RMB : calcParam.AllAMT * itemAccount.CalcOrderQty.Value; //买入金额
            itemAccount.OtherExchOrderAmt = calcParam.Price <= 0 ? (long)itemAccount.OtherExchQty * RMB : calcParam.AllAMT * (long)itemAccount.OtherExchQty;//其他交易所买入金额
            itemAccount.ExchangeNo = calcParam.Stockcode.ExchangeNo;
            itemAccount.OrderOtyMinUnit = calcParam.MinUnit;
            itemAccount.StrQtyTypeInfo = calcParam.QtyTypeInfo.Name_type;

            //订单日志
            string format = calcParam.ClientType + "订单，账户：{0}，净值:{1},持仓数量{2},数量策略：{3},数量参数：{4}{5} ,订单数量{6},最新价{7},订单价格{8} ,可用金额{9},分配方式:{10}，证券代码：{11}，订单方向：{12}。";
            // The log uses OrderQty and a fresh GetAvailableAmt call, so the logged figures can
            // differ from the quantity computed above.
            var text = string.Format(format, itemAccount.AccountInfo.ToString(), itemAccount.AccountInfo.NAV, itemAccount.StockPositionInfo == null ? 0 : itemAccount.StockPositionInfo.OrderAvailableQty, calcParam.QtyTypeInfo.Name_type,
                calcParam.Volume, calcParam.VolumeUnit, itemAccount.OrderQty, calcParam.LastPrice, calcParam.Price, this.GetAvailableAmt(itemAccount, calcParam, 0), calcParam.AllotTypeInfo == null ? "" : calcParam.AllotTypeInfo.Name_type, calcParam.Stockcode.StockCode, calcParam.DirName);

            WELVAVEX.Client.Commom.LogHelper.Logger.Debug(text);
            return ret;
        }

        /// <summary>
        /// 计算子委托
        /// </summary>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        private void CalculateSubOrderSplits(AccountItem account, CalcParam calcParam, double calcPrice)
        {
            // Slicing is switched off, with all fields zeroed, when there is no slice count or no
            // computed quantity.
            if (calcParam.SliceQuantity == 0 || account.CalcOrderQty.GetValueOrDefault() == 0)
            {
                account.SubOrderQty = 0;
                account.SubOrderQryMin = 0;
                account.SubOrderQryMax = 0;
                account.SubOrderAmountMin = 0;
                account.SubOrderAmountMax = 0;
            }
            else
            {
                // Slice sizes are rounded to multiples of 100. The floor is 100 unless the stock
                // has a nonzero MinUnit, in which case its MinQty is used.
                int unit = 100;
                int minVol = 100;
                if (calcParam.Stockcode != null && calcParam.Stockcode.MinUnit != 0)
                {
                    minVol = (int)calcParam.Stockcode.MinQty;
                }

                // SubOrderQty is the average slice found by integer division. The minimum is 60%
                // and the maximum 150% of it, rounded half away from zero to hundreds. Example:
                // 10,000 in 8 slices gives 1250; 750 rounds to 800 and 1875 to 1900.
                account.SubOrderQty = account.CalcOrderQty.Value / calcParam.SliceQuantity;
                int VolMin = (int)Math.Round((((double)account.CalcOrderQty.Value / calcParam.SliceQuantity) * 0.6) / unit, MidpointRounding.AwayFromZero) * unit;
                // The maximum is at least one unit above the floor, so the minimum and maximum
                // never become equal at the floor.
                account.SubOrderQryMin = Math.Max(minVol, VolMin);
                int VolMax = (int)Math.Round((((double)account.CalcOrderQty.Value / calcParam.SliceQuantity) * 1.5) / unit, MidpointRounding.AwayFromZero) * unit;
                account.SubOrderQryMax = Math.Max(minVol + unit, VolMax);
                // The amounts are the slice quantity times the price, in tens of thousands,
                // rounded to two decimals. Example: 800 at 12.34 is 9872, which becomes 0.99.
                account.SubOrderAmountMin = Math.Round((Decimal)account.SubOrderQryMin * (decimal)calcPrice / 100, MidpointRounding.AwayFromZero) / 100;
                account.SubOrderAmountMax = Math.Round((Decimal)account.SubOrderQryMax * (decimal)calcPrice / 100, MidpointRounding.AwayFromZero) / 100;
            }
        }

        /// <summary>
        /// Records calcPrice in CalcPrice. For slide-priced A-shares during continuous trading it
        /// refreshes the price bands, then flags a buy above the upper band or a sell below the
        /// lower band. The bands and flags are instance fields. Outside the trading windows the
        /// bands keep their last values and are still compared, and the flags are only ever set to
        /// true here.
        /// </summary>
        private void CheckRegistLimitContinAuction(double calcPrice, CalcParam calcParam, int iDir)
        {
            //暂存返回的参数值
            CalcPrice = calcPrice;
            //如果报价方式不是限价则直接返回不做判断
            if (calcParam.PriceTypeInfo == null || calcParam.PriceTypeInfo.Price_type != (int)WELVAVEX.Client.Commom.Enums.PriceType.Slide)
            {
                return;
            }
            //如果证券信息为空则直接返回
            if (calcParam.Stockcode == null)
            {
                return;
            }
            //如果不是沪深A股则直接返回
            if (calcParam.Stockcode.StockType != (int)WELVAVEX.Client.Commom.Enums.Stocktype.AStock)
            {
                return;
            }
            // The local clock is truncated to whole seconds. The bounds are exclusive, so exactly
            // 9:30:00 or 13:00:00 counts as outside the window.
            TimeSpan beginTime2 = new TimeSpan(DateTime.Now.TimeOfDay.Hours, DateTime.Now.TimeOfDay.Minutes, DateTime.Now.TimeOfDay.Seconds);//当前时间
            TimeSpan beginReal = new TimeSpan(9, 30, 0);    //连续竞价阶段的开始时间
            TimeSpan endReal1 = new TimeSpan(11, 30, 0);    //连续竞价阶段的结束时间
            TimeSpan beginReal2 = new TimeSpan(13, 0, 0);   //连续竞价阶段的开始时间
            TimeSpan endReal2 = new TimeSpan(14, 57, 00);   //连续竞价阶段的结束时间

            //如果在连续竞价阶段
            if ((beginTime2 > beginReal && beginTime2 < endReal1) || (beginTime2 > beginReal2 && beginTime2 < endReal2))
            {
                // With no quote or a halted stock, the main-board stocks of both exchanges get
                // call-limit bands of ±10% around the last price. STAR and the GEM-type codes are
                // skipped.
                if (calcParam.RealTimeData == null || calcParam.RealTimeData.StopFlag == (int)StopFlag.Stop)//暂停
                {
                    //如果证券属于主板
                    if (IfLimitPrice(calcParam) && ((calcParam.Stockcode.ExchangeNo == 1 && !ContractCodeCenter.IsSTARMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode))
                        || (calcParam.Stockcode.ExchangeNo == 2 && !ContractCodeCenter.IsSTARTSZGEMMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode))))
                    {
                        //上限=最新价*1.1
                        RegistCallLimitMaxPrice = (double)calcParam.RealTimeData.LastPrice * 1.1;
                        //下限=最新价*0.9
                        RegistCallLimitMinPrice = (double)calcParam.RealTimeData.LastPrice * 0.9;
                    }
                }
                else
                {
                    //如果证券属于科创板
                    double referencePrice = 0;
                    // STAR stocks use a ±2% band around the best opposite quote, widened to at
                    // least one price step. Example: reference 0.30 and step 0.01 give 0.306,
                    // which is under one step from the reference, so the band becomes 0.31.
                    if (calcParam.Stockcode.ExchangeNo == 1 && ContractCodeCenter.IsSTARMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode))
                    {
                        //买，上限=卖一价*1.02, 卖，下限=买一价*0.98；
                        //如果卖一价=0, 则使用买一价；如果买一价=0，则使用最新价
                        //如果最新价=0, 则使用昨收价
                        if (iDir == (int)Direction.BUY)
                        {
                            // The reference falls back in order: sell 1, then buy 1, then the last
                            // price, then the previous close. The sell side below starts from buy
                            // 1 instead.
                            referencePrice = calcParam.RealTimeData.SellPrice1 != 0 ? calcParam.RealTimeData.SellPrice1 :
                                calcParam.RealTimeData.BuyPrice1 != 0 ? calcParam.RealTimeData.BuyPrice1 :
                                calcParam.RealTimeData.LastPrice != 0 ? calcParam.RealTimeData.LastPrice : calcParam.RealTimeData.PrevClose;

                            RegistLimitMaxPrice = referencePrice * 1.02;

                            if (Math.Abs(RegistLimitMaxPrice - referencePrice) < calcParam.Stockcode.StepPrice)
                            {
                                RegistLimitMaxPrice = referencePrice + calcParam.Stockcode.StepPrice;
                            }

                        }
                        else if (iDir == (int)Direction.SELL)
                        {
                            referencePrice = calcParam.RealTimeData.BuyPrice1 != 0 ? calcParam.RealTimeData.BuyPrice1 :
                                calcParam.RealTimeData.SellPrice1 != 0 ? calcParam.RealTimeData.SellPrice1 :
                                calcParam.RealTimeData.LastPrice != 0 ? calcParam.RealTimeData.LastPrice : calcParam.RealTimeData.PrevClose;

                            RegistLimitMinPrice = referencePrice * 0.98;
                            if (Math.Abs(RegistLimitMinPrice - referencePrice) < calcParam.Stockcode.StepPrice)
                            {
                                RegistLimitMinPrice = referencePrice - calcParam.Stockcode.StepPrice;
                            }
                        }
                    }
                    else if (calcParam.Stockcode.ExchangeNo == 1 && !ContractCodeCenter.IsSTARMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode) ||
                             calcParam.Stockcode.ExchangeNo == 2)
                    {
                        //买，上限=max(卖一价*1.02, 卖一价+10个价位), 卖，下限=min(买一价*0.98, 买一价-10个价位)；
                        //如果卖一价=0, 则使用买一价；如果买一价=0，则使用最新价
                        //如果最新价=0, 则使用昨收价
                        if (iDir == (int)Direction.BUY)
                        {
                            referencePrice = calcParam.RealTimeData.SellPrice1 != 0 ? calcParam.RealTimeData.SellPrice1 :
                                calcParam.RealTimeData.BuyPrice1 != 0 ? calcParam.RealTimeData.BuyPrice1 :
                                calcParam.RealTimeData.LastPrice != 0 ? calcParam.RealTimeData.LastPrice : calcParam.RealTimeData.PrevClose;

                            // The wider of 2% or ten price steps is used. Example: sell 1 at 10.00
                            // and step 0.01 give max(10.20, 10.10) = 10.20.
                            RegistLimitMaxPrice = Math.Max(referencePrice * 1.02, referencePrice + (calcParam.Stockcode.StepPrice) * 10);

                        }
                        else if (iDir == (int)Direction.SELL)
                        {
                            referencePrice = calcParam.RealTimeData.BuyPrice1 != 0 ? calcParam.RealTimeData.BuyPrice1 :
                                calcParam.RealTimeData.SellPrice1 != 0 ? calcParam.RealTimeData.SellPrice1 :
                                calcParam.RealTimeData.LastPrice != 0 ? calcParam.RealTimeData.LastPrice : calcParam.RealTimeData.PrevClose;

                            RegistLimitMinPrice = Math.Min(referencePrice * 0.98, referencePrice - (calcParam.Stockcode.StepPrice) * 10);
                        }
                        // Both bands are rounded to two decimals, including the one left over from
                        // an earlier call.
                        RegistLimitMaxPrice = Math.Round(RegistLimitMaxPrice, 2, MidpointRounding.AwayFromZero);
                        RegistLimitMinPrice = Math.Round(RegistLimitMinPrice, 2, MidpointRounding.AwayFromZero);
                    }
                }
            }

            //买，上限先判断，不超过上限才判断下限
            if (iDir == (int)Direction.BUY)
            {
                // A zero band counts as unset and never flags. Reaching the band exactly is
                // allowed.
                if (RegistLimitMaxPrice != 0 && calcPrice > RegistLimitMaxPrice)
                {
                    this.IfRegistMaxPriceLimit = true;
                    return;
                }
            }
            else if (iDir == (int)Direction.SELL)
            {
                // On the sell side a zero price is never flagged, and reaching the band exactly is
                // allowed.
                if (calcPrice != 0 && RegistLimitMinPrice != 0 && calcPrice < RegistLimitMinPrice)
                {
                    this.IfRegistMinPriceLimit = true;
                }
            }
        }
    }
}
