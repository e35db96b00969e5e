/*
 * Turns rebalancing policy parameters into order quantities, clips them to cash, holdings and lot
 * sizes, splits product orders across accounts, and packs the results into risk-trial models and
 * command requests. CalcQty sends a row's SubItems through CalcOneQty, which prices them with
 * GetCalcPrice, applies the policy (with DistributeQty and the basket split helpers) and finishes
 * with QtyCheck and its CheckBuy, CheckSell and SellZeroDeal steps. CalculateParam works backwards
 * from a row's quantity to its displayed parameter. DistributeCommand expands rows per account,
 * and CalcEnable hands out the remainder. Results are written into the ProductSwitchInfo objects
 * themselves, and market and account data are read from the DC singletons.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.OperModel;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using TradeBase.BaseInfo;
using TradeBase.ProductSwitchTrade.Center;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    /// <summary>
    /// 产品调仓 数量计算类
    /// </summary>
    public class PdSwitchModel
    {
        /// <summary>
        /// Fills quantities for the children of each top-level row in place; the list is passed by
        /// ref but only its items are changed. With a null list or parameter set it returns without
        /// touching anything.
        /// </summary>
        public void CalcQty(ref List<ProductSwitchInfo> Infos, PolicyParam param)
        {
            if (Infos == null || param == null)
            {
                return;
            }

            foreach (var info in Infos)
            {
                //获取净值
                info.ReferNav = info.GetNavByType(param.PolicyType, param.AccountDimension);
                info.StrQtyTypeInfo = param.PolicyName;
                LogHelper.Logger.Debug(string.Format("产品调仓计算 产品净值获取:{0}_{1}_{2} {3}_{4}_{5}", info.ProductNo, info.AssetAccoNo, info.ExchGroupNo, param.PolicyType, param.AccountDimension, info.ReferNav));
                // Rows without SubItems keep their old quantity and direction, and raise no
                // property notifications.
                if (info.SubItems != null)
                {
                    foreach (var child in info.SubItems)
                    {
                        // Under SharesDimension 2 or 3 a child is only recalculated when it has
                        // its own SubItems; leaf children keep their current Qty.
                        if ((param.SharesDimension != 2 && param.SharesDimension != 3) || child.SubItems != null)
                        {
                            child.Qty = CalcOneQty(child, param);
                        }
                    }
                    // Under the target dimension the parent is marked TARGET, because its children
                    // may end up split between buy and sell by QtyCheck.
                    if (param.SharesDimension == 3) //数量维度为目标
                    {
                        info.Dir = Direction.TARGET;
                    }
                    else
                    {
                        info.Dir = param.Dir;
                    }
                    // The children were set through QuietSetQty and direct assignments, so these
                    // notifications let the parent's bound views refresh their totals.
                    info.NotifyPropertyChanged("Qty");
                    info.NotifyPropertyChanged("Amt");
                    info.NotifyPropertyChanged("RMBHoldingAmt");
                }
            }
            CheckAccountAvaliable(Infos);
        }

        private bool CheckAccountAvaliable(List<ProductSwitchInfo> infos)
        {
            foreach (var info in infos)
            {
                var mAmt = info.BuyAmt;
                var mMax = info.Available;
            }
            return false;
        }
        #region 加算

        /// <summary>
        /// Returns the checked quantity for one row. In basket views (SharesDimension other than 1)
        /// the policy writes the component quantities straight into SubItems and orderQty stays 0
        /// until QtyCheck sums them. Only the branches for dimension 1 fill orderQty directly.
        /// </summary>
        public long CalcOneQty(ProductSwitchInfo info, PolicyParam param)
        {
            var policyType = param.PolicyType;
            var orderQty = 0L;
            // In target mode a row whose direction differs from a buy or sell request is left
            // alone: it keeps its Qty, is flagged for a later quantity refresh, and skips pricing
            // and QtyCheck.
            if (param.SharesDimension == 3) //数量维度为目标
            {
                if (param.Dir != info.Dir && param.Dir != Direction.TARGET)
                {
                    info.IsNeedNotifyChangeOrderQty = true;
                    return info.Qty;
                }
            }
            else
            {
                // Outside target mode the requested direction replaces the row's own, so
                // GetCalcPrice and the checks below use the new side.
                info.Dir = param.Dir;
            }

            // The price is stored on the row because CalculateParam, QtyCheck and the later
            // command steps read info.CalcPrice.
            var calcPrice = GetCalcPrice(info, param, info.Dir);
            info.CalcPrice = calcPrice;
            //以下分配数量
            switch (policyType)
            {
                // Volume is used as a quantity shared among accounts. For example, with Volume
                // 10000, AllotType 1 and TotalAccountCount 4, amt is 2500. A component with weight
                // 3 out of a basket total of 10 then gets 750 from BasketQtyComposCalc, with no
                // price involved.
                case 1://金额加算 1
                    var amt = DistributeQty(info, param, param.Volume);
                    if (param.SharesDimension != 1)
                    {
                        //篮子分配
                        foreach (var subInfo in info.SubItems)
                        {
                            subInfo.QuietSetQty(BasketQtyComposCalc(amt, subInfo, param)); //成本比例
                        }
                    }
                    else
                    {
                        orderQty = CalculateHelper.ConvertToInt64(amt);
                    }
                    break;
                // Volume is scaled by 10000 and divided by the price to get a quantity. For
                // example, Volume 3 at calcPrice 50 gives 600, and AllotType 2 with weight 1 of
                // total 3 gives 200. A price at or below 0.0001 yields 0 instead of a division.
                case 2://市值加算 2
                    if (calcPrice > 0.0001)
                    {
                        var qty2 = param.Volume * 10000 / calcPrice; //亿元
                        qty2 = DistributeQty(info, param, qty2);
                        if (param.SharesDimension != 1)
                        {
                            //篮子分配
                            foreach (var subInfo in info.SubItems)
                            {
                                // In basket views the quantity is multiplied by BasketNav to get
                                // an amount, which BasketComposCalc then splits by component
                                // weight and prices per component.
                                subInfo.QuietSetQty(BasketComposCalc(qty2 * info.BasketNav, subInfo, param)); //成本比例
                            }
                        }
                        else
                        {
                            orderQty = CalculateHelper.ConvertToInt64(qty2);
                        }
                    }
                    else
                    {
                        orderQty = 0;
                    }
                    break;
                // These policy types share one rule: Volume is a percentage of the net value
                // returned by GetNavByType for that policy type and account dimension.
                case 3://净值加算 3
                case 8://单基金净值加算 8
                case 9://股票多空净值加算 9
                case 10://债券多空净值加算 10
                case 11://基金多空净值加算 11
                case 15://期货多空净值加算 15
                case 16://期权多空净值加算 16
                case 17://股票期权多空净值加算 17
                case 18://期货期权多空净值加算 18
                    double calcQty = 0;
                    // The nav is looked up again by policy type here, separately from the ReferNav
                    // that CalcQty stored on the parent.
                    var nav = info.GetNavByType(policyType, param.AccountDimension);//净值
                    LogHelper.Logger.Debug("nav:" + nav);
                    // Buy and sell use the same formula. For example, Volume 5, nav 1,000,000 and
                    // calcPrice 10 give 0.05 × 1,000,000 / 10 = 5000. If calcPrice fails
                    // ZeroJudge, calcQty stays 0.
                    if (info.Dir == Direction.BUY && CalculateHelper.ZeroJudge(calcPrice))
                    {
                        calcQty = (param.Volume / 100) * nav / calcPrice;
                    }
                    else if (info.Dir == Direction.SELL && CalculateHelper.ZeroJudge(calcPrice))
                    {
                        calcQty = (param.Volume / 100) * nav / calcPrice;
                    }
                    else if (info.Dir == Direction.TARGET && CalculateHelper.ZeroJudge(calcPrice))
                    {
                        // In target direction the percentage gives a target value. The quantity is
                        // the gap between that target and the current RMB holding value, so a
                        // negative result means reduce.
                        var target = (param.Volume / 100) * nav;
                        // The rate uses param.Dir, not info.Dir. For dimension 1 it converts
                        // LastPrice, which differs from calcPrice.
                        var rate = DC.HKRateDC.Ins.GetRate(new AccountKey(info.ProductNo, info.AssetAccoNo, info.ExchGroupNo), info.ExchangeNo, param.Dir, info.CurrencyType);
                        if (param.SharesDimension == 1)
                        {
                            // For example, Volume 10 and nav 2,000,000 give a target of 200,000.
                            // With RMBHoldingAmt 150,000, LastPrice 25 and rate 1, the result is
                            // 2000. QtyCheck later turns its sign into a buy or sell direction.
                            calcQty = (target - info.RMBHoldingAmt) / (info.LastPrice * rate); //四舍五入
                            // ZeroJudge is true for a positive result: the SellMore flag
                            // suppresses a buy (positive) result, and the BuyLess flag suppresses
                            // a sell (zero or negative) result, as in the other target screens.
                            if (CalculateHelper.ZeroJudge(calcQty) && param.SellMore) //只做多
                            {
                                calcQty = 0;
                            }
                            else if (!CalculateHelper.ZeroJudge(calcQty) && param.BuyLess)
                            {
                                calcQty = 0;
                            }
                        }
                        else
                        {
                            // In basket views the value gap is converted to a long before dividing
                            // by calcPrice (the basket price), so the result is a basket count
                            // that is scaled by BasketNav below.
                            calcQty = CalculateHelper.ConvertToInt64(target - info.RMBHoldingAmt) / (calcPrice); //整数
                        }
                        LogHelper.Logger.Debug("nav 净值比例计算:" + param.SharesDimension + "_" + nav + "_" + info.RMBHoldingAmt + "_" + info.LastPrice + "_" + calcPrice + "_" + rate + "_" + param.SellMore + "_" + param.BuyLess + "res:" + calcQty);
                    }
                    // SubItems is dereferenced without a null check in this and the other basket
                    // branches, so basket-view rows are expected to carry component lists.
                    if (param.SharesDimension != 1)//按篮子分配
                    {
                        foreach (var subInfo in info.SubItems)
                        {
                            // A Volume within ±0.00001 sets each component to minus its
                            // AvailableQty, so the basket is brought to zero. The negative sign
                            // lets QtyCheck turn it into a sell in target mode.
                            if (param.Volume > -0.00001 && param.Volume < 0.00001)
                            {
                                //归0算法
                                subInfo.QuietSetQty(CalculateHelper.ConvertToInt64(0 - subInfo.AvailableQty));
                                LogHelper.Logger.Debug("nav 净值比例篮子计算 Volume0:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + "res:" + subInfo.Qty);
                            }
                            else
                            {
                                //取整
                                subInfo.QuietSetQty(BasketComposCalc(calcQty * info.BasketNav, subInfo, param));

                                LogHelper.Logger.Debug("nav 净值比例篮子计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume
                                + "_" + info.RMBHoldingAmt + "_" + info.BasketNav + "_" + calcPrice + "_" + param.Volume + "res:" + subInfo.Qty);
                            }
                        }
                    }
                    else
                    {
                        // With SharesDimension 1 the result can be negative in target mode.
                        // QtyCheck with param.Dir TARGET flips it into a sell of its absolute
                        // value.
                        orderQty = CalculateHelper.ConvertToInt64(calcQty);
                    }
                    LogHelper.Logger.Debug("nav 净值比例计算:" + calcQty + "res:" + orderQty);
                    break;
                // Sells down to keep Volume percent of the opening position and does nothing for
                // buys. For example, CurrQty 10000, BeginQty 8000 and Volume 25 give 10000 − 2000
                // = 8000 to sell, leaving 2000. CalculateParam reverses this: (10000 − 8000) /
                // 8000 × 100 = 25.
                case 12://期初持仓预留比例
                    if (info.Dir == Direction.SELL && CalculateHelper.ZeroJudge(calcPrice))
                    {
                        if (param.SharesDimension == 1)
                        {
                            orderQty = CalculateHelper.ConvertToInt64(info.CurrQty - info.BeginQty * param.Volume / 100);
                            LogHelper.Logger.Debug("nav 期初持仓预留比例计算:" + param.SharesDimension + "_" + info.CurrQty + "_" + info.BeginQty + "_" + param.Volume + "res:" + orderQty);
                        }
                        else
                        {
                            foreach (var subInfo in info.SubItems)
                            {
                                if (subInfo != null)
                                {
                                    // The same rule is applied to each non-null component using
                                    // the component's own current and opening quantities.
                                    subInfo.QuietSetQty(CalculateHelper.ConvertToInt64(subInfo.CurrQty - subInfo.BeginQty * param.Volume / 100));
                                    LogHelper.Logger.Debug("nav 期初持仓预留比例计算:" + param.SharesDimension + "_" + subInfo.CurrQty + "_" + subInfo.BeginQty + "_" + param.Volume + "res:" + subInfo.Qty);
                                }
                            }
                        }
                    }
                    break;
                // Volume × 10000 is the target holding value, and the order covers the gap to
                // RMBHoldingAmt.
                case 13://目标市值
                    if (param.SharesDimension == 1)
                    {
                        // For example, Volume 50 gives 500,000. With a holding of 300,000 and
                        // calcPrice 20, the order is 10,000, and a holding above the target gives
                        // a negative quantity. Unlike the basket branch, this one does not test
                        // the price with ZeroJudge.
                        orderQty = CalculateHelper.ConvertToInt64((param.Volume * 10000 - info.RMBHoldingAmt) / calcPrice);
                        LogHelper.Logger.Debug("nav 目标市值计算:" + param.SharesDimension + "_" + info.RMBHoldingAmt + "_" + calcPrice + "_" + param.Volume + "res:" + orderQty);
                    }
                    else if (CalculateHelper.ZeroJudge(calcPrice))
                    {
                        // The gap is turned into basket units at the basket price, then scaled by
                        // TotalBaksketRatio and UnitBasketNav into the amount split among
                        // components.
                        var target = (param.Volume * 10000 - info.RMBHoldingAmt) / calcPrice;//亿元基金市值
                        foreach (var subInfo in info.SubItems)
                        {
                            // A zero target sets every component to minus its available quantity,
                            // the same zeroing rule as the net-value policies.
                            if (param.Volume > -0.00001 && param.Volume < 0.00001)
                            {
                                //归0算法
                                subInfo.QuietSetQty(CalculateHelper.ConvertToInt64(0 - subInfo.AvailableQty));
                                LogHelper.Logger.Debug("nav 目标市值篮子计算 Volume0:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + "_" + subInfo.AvailableQty + "_" + param.Volume
                                    + "res:" + subInfo.Qty);
                            }
                            else
                            {
                                //取整
                                subInfo.QuietSetQty(BasketComposCalc(target * info.TotalBaksketRatio * info.UnitBasketNav, subInfo, param)); //成本比例

                                LogHelper.Logger.Debug("nav 目标市值篮子计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume + "_" + info.RMBHoldingAmt + "_" + info.TotalBaksketRatio + "_" +
                            info.UnitBasketNav + "_" + calcPrice + "_" + param.Volume + "res:" + subInfo.Qty);
                            }
                        }
                    }
                    break;
                // Volume is a percentage of the current position. For example, 30 percent of 5000
                // gives 1500. The price and direction play no part here; QtyCheck still applies
                // the side's limits.
                case 4://持仓比例
                    if (param.SharesDimension == 1)
                    {
                        orderQty = CalculateHelper.ConvertToInt64(param.Volume / 100 * info.CurrQty);
                        LogHelper.Logger.Debug("nav 持仓比例计算:" + param.SharesDimension + "_" + info.CurrQty + "_" + param.Volume + "res:" + orderQty);
                    }
                    else
                    {
                        foreach (var subInfo in info.SubItems)
                        {
                            subInfo.QuietSetQty(CalculateHelper.ConvertToInt64(subInfo.CurrQty * param.Volume / 100));
                            LogHelper.Logger.Debug("nav 持仓比例篮子计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume
                            + "_" + subInfo.CurrQty + "_" + param.Volume + "res:" + subInfo.Qty);
                        }
                    }
                    break;
                // Percentage of what is available. Buys use cash (Available) divided by the price;
                // sells use the position available for commands. Rows in target direction get
                // nothing from this policy.
                case 5://可用比例
                    if (CalculateHelper.ZeroJudge(calcPrice) && info.Dir == Direction.BUY)
                    {
                        //买入，按账户可用
                        if (param.SharesDimension == 1)
                        {
                            // GetAvailable chooses by info.Dir, which is BUY here, so this reads
                            // the cash available. For example, Volume 20, available 100,000 and
                            // calcPrice 10 give 2000.
                            var available = GetAvailable(info, param);
                            orderQty = CalculateHelper.ConvertToInt64(param.Volume / 100 * available / calcPrice);
                            LogHelper.Logger.Debug("nav 可用比例计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume
                            + "_" + calcPrice + "_" + available + "_" + param.Volume + "res:" + orderQty);
                        }
                        else
                        {
                            // In basket views the buy quantity is computed at basket level from
                            // the parent's Available and then split by BasketComposCalc, not from
                            // each component's cash.
                            var totalQty = param.Volume / 100 * info.Available / calcPrice;
                            foreach (var subInfo in info.SubItems)
                            {
                                subInfo.QuietSetQty(BasketComposCalc(totalQty * info.TotalBaksketRatio * info.UnitBasketNav, subInfo, param)); //成本比例

                                LogHelper.Logger.Debug("nav 可用比例篮子计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume
                                + "_" + calcPrice + "_" + info.Available + "_" + info.TotalBaksketRatio + "_" + info.UnitBasketNav + "_" + param.Volume + "res:" + subInfo.Qty);
                            }
                        }
                    }
                    else if (CalculateHelper.ZeroJudge(calcPrice) && info.Dir == Direction.SELL)
                    {
                        //卖出，按证券可用
                        if (param.SharesDimension == 1)
                        {
                            var available = GetAvailable(info, param);
                            orderQty = CalculateHelper.ConvertToInt64(param.Volume / 100 * available);
                            LogHelper.Logger.Debug("nav 可用比例计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume
                            + "_" + calcPrice + "_" + available + "_" + param.Volume + "res:" + orderQty);
                        }
                        else
                        {
                            foreach (var subInfo in info.SubItems)
                            {
                                // The component's direction is forced to SELL first so
                                // GetAvailable reads its CommAvailableQty rather than cash.
                                subInfo.Dir = Direction.SELL;
                                var available = GetAvailable(subInfo, param);
                                subInfo.QuietSetQty(CalculateHelper.ConvertToInt64(param.Volume / 100 * available));

                                LogHelper.Logger.Debug("nav 可用比例篮子计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume
                            + "_" + calcPrice + "_" + available + "_" + subInfo.Dir + "_" + param.Volume + "res:" + subInfo.Qty);
                            }
                        }
                    }
                    break;
                // Same shape as policy 5, but it uses the opening cash (BeginAmt) for buys and the
                // opening position (BeginQty) for sells instead of current availability.
                case 23://期初可用比例
                    if (CalculateHelper.ZeroJudge(calcPrice) && info.Dir == Direction.BUY)
                    {
                        //买入，按账户期初可用
                        if (param.SharesDimension == 1)
                        {
                            var available = info.BeginAmt;
                            orderQty = CalculateHelper.ConvertToInt64(param.Volume / 100 * available / calcPrice);
                            LogHelper.Logger.Debug("nav 期初可用比例计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume
                            + "_" + calcPrice + "_" + available + "_" + param.Volume + "res:" + orderQty);
                        }
                        else
                        {
                            var totalQty = param.Volume / 100 * info.BeginAmt / calcPrice;
                            foreach (var subInfo in info.SubItems)
                            {
                                subInfo.QuietSetQty(BasketComposCalc(totalQty * info.TotalBaksketRatio * info.UnitBasketNav, subInfo, param)); //成本比例

                                LogHelper.Logger.Debug("nav 期初可用比例篮子计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume
                                + "_" + calcPrice + "_" + info.BeginAmt + "_" + info.TotalBaksketRatio + "_" + info.UnitBasketNav + "_" + param.Volume + "res:" + subInfo.Qty);
                            }
                        }
                    }
                    else if (CalculateHelper.ZeroJudge(calcPrice) && info.Dir == Direction.SELL)
                    {
                        //卖出，按期初持仓
                        if (param.SharesDimension == 1)
                        {
                            var available = info.BeginQty;
                            orderQty = CalculateHelper.ConvertToInt64(param.Volume / 100 * available);
                            LogHelper.Logger.Debug("nav 期初可用比例计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume
                            + "_" + calcPrice + "_" + available + "_" + param.Volume + "res:" + orderQty);
                        }
                        else
                        {
                            foreach (var subInfo in info.SubItems)
                            {
                                subInfo.Dir = Direction.SELL;
                                var available = subInfo.BeginQty;
                                subInfo.QuietSetQty(CalculateHelper.ConvertToInt64(param.Volume / 100 * available));

                                LogHelper.Logger.Debug("nav 期初可用比例篮子计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume
                            + "_" + calcPrice + "_" + available + "_" + subInfo.Dir + "_" + param.Volume + "res:" + subInfo.Qty);
                            }
                        }
                    }
                    break;
                // Buys spend down to a target cash balance: Volume × 10000 is the amount to leave.
                // For example, available 1,200,000, Volume 50 and calcPrice 10 give (1,200,000 −
                // 500,000) / 10 = 70,000. If the cash is below the target, the quantity is
                // negative.
                case 6://目标可用
                    var calcAvailable = 0d;
                    if (info.Dir == Direction.BUY)
                    {
                        calcAvailable = GetAvailable(info, param);
                        if (CalculateHelper.ZeroJudge(calcPrice))
                        {
                            orderQty = CalculateHelper.ConvertToInt64((calcAvailable - param.Volume * 10000) / calcPrice);
                            if (param.SharesDimension != 1)
                            {
                                foreach (var subInfo in info.SubItems)
                                {
                                    // In basket views orderQty is also left set here, but QtyCheck
                                    // at viewLevel 2 replaces the row's quantity with the sum of
                                    // its components.
                                    subInfo.QuietSetQty(BasketComposCalc(orderQty * info.TotalBaksketRatio * info.UnitBasketNav, subInfo, param)); //成本比例
                                }
                            }
                        }
                    }
                    else
                    {
                        // For sells, Volume is the number of units to keep, so the order is the
                        // command-available quantity minus Volume, or zero if that leaves nothing
                        // above 0.000001.
                        if (param.SharesDimension == 1)
                        {
                            if (info.CommAvailableQty - param.Volume > 0.000001)
                            {
                                orderQty = (long)(info.CommAvailableQty - param.Volume);
                            }
                            else
                            {
                                info.QuietSetQty(0);
                            }
                        }
                        else
                        {
                            foreach (var subInfo in info.SubItems)
                            {
                                if (subInfo.CommAvailableQty - param.Volume > 0.000001)
                                {
                                    subInfo.QuietSetQty((long)(subInfo.CommAvailableQty - param.Volume));
                                }
                                else
                                {
                                    subInfo.QuietSetQty(0);
                                }
                            }
                        }
                    }
                    break;
                // Volume is a percentage of the opening position. For example, 50 percent of
                // BeginQty 3000 gives 1500, per component in basket views.
                case 7://期初数量下达
                    if (param.SharesDimension == 1)
                    {
                        orderQty = CalculateHelper.ConvertToInt64((param.Volume / 100) * info.BeginQty);
                        LogHelper.Logger.Debug("nav 期初数量比例计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + "_" + info.ExchangeNo + "_" + info.StockCode + " " + param.Volume
                        + "_" + calcPrice + "_" + info.BeginQty + "_" + param.Volume + "res:" + orderQty);
                    }
                    else
                    {
                        foreach (var subInfo in info.SubItems)
                        {
                            subInfo.QuietSetQty(CalculateHelper.ConvertToInt64((param.Volume / 100) * subInfo.BeginQty));

                            LogHelper.Logger.Debug("nav 期初数量比例计算:" + subInfo.ProductNo + "_" + subInfo.AssetAccoNo + "_" + subInfo.ExchGroupNo + "_" + subInfo.ExchangeNo + "_" + subInfo.StockCode + " " + param.Volume
                            + "_" + subInfo.BeginQty + "_" + param.Volume + "res:" + subInfo.Qty);
                        }
                    }
                    break;
                // Unknown policy types leave orderQty at 0 but still pass through QtyCheck, so a
                // basket parent still gets the sum of its components.
                default:
                    break;
            }

            // QtyCheck applies direction, cash, position and lot rules and writes Qty and Amt onto
            // the row. Its return value, not the raw policy result, is what callers receive.
            orderQty = QtyCheck(info, param, orderQty, calcPrice);
            // Any exception from building the log line is swallowed so logging cannot stop the
            // calculation.
            try
            {
                LogHelper.Logger.Debug(string.Format("产品调仓计算 计算:账户:{0},净值:{1},持仓数量:{2},数量策略:{3},数量参数:{4},订单数量:{5},最新价:{6},订单价格:{7},可用金额:{8},分配方式:{9},市场:{10},证券代码:{11},订单方向:{12},参数数量:{13}。", info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo, info.Nav, info.CurrQty, param.PolicyType, policyType, orderQty, info.LastPrice, calcPrice, info.Available, param.AllotType, info.ExchangeNo, info.StockCode, info.Dir, param.Volume));
            }
            catch { }

            return orderQty;
        }

        /// <summary>
        /// 数量分配
        /// </summary>
        /// <param name="account"></param>
        /// <param name="param"></param>
        /// <param name="orderQty"></param>
        /// <returns></returns>
        private double DistributeQty(ProductSwitchInfo account, PolicyParam param, double orderQty)
        {
            // Splits a policy total among accounts by AllotType. An unknown AllotType or an unmet
            // guard returns 0, which gives the account no quantity. For example, with AllotType 2,
            // weight 2 of a total 8 and orderQty 1000, the result is 250.
            if (account == null)
            {
                return 0;
            }
            var calcQty = 0d;
            switch (param.AllotType)
            {
                // Equal split by TotalAccountCount; a count of zero or below gives 0.
                case 1:
                    if (param.TotalAccountCount > 0)
                    {
                        calcQty = orderQty / param.TotalAccountCount;
                    }
                    else
                    {
                        calcQty = 0;
                    }
                    break;
                case 2:
                    if (param.TotalWeightRatio != 0)
                    {
                        calcQty = account.WeightRatio / param.TotalWeightRatio * orderQty;
                    }
                    else
                    {
                        calcQty = 0;
                    }
                    break;
                // Net-value split. AccountDimension 1 uses the account's own Nav and other
                // dimensions use the product-level ProdNav, divided by the matching TotalNAV.
                case 3:
                    if (CalculateHelper.ZeroJudge(param.TotalNAV))
                    {
                        var nav = 0d;
                        if (param.AccountDimension == 1)
                        {
                            nav = account.Nav;
                        }
                        else
                        {
                            nav = account.ProdNav;
                        }
                        calcQty = nav / param.TotalNAV * orderQty;
                    }
                    break;
                // Position split. The share comes from the parent node's CurrQty over the buy or
                // sell position total, depending on the row's direction; a row without a parent
                // gets 0.
                case 4:
                    if (account.Dir == Direction.BUY)
                    {
                        if (CalculateHelper.ZeroJudge(param.TotalPosiQty))
                        {
                            calcQty = account._parentNode != null ? account._parentNode.CurrQty / param.TotalPosiQty * orderQty : 0;
                        }
                    }
                    else
                    {
                        if (CalculateHelper.ZeroJudge(param.TotalSellPosiQty))
                        {
                            calcQty = account._parentNode != null ? account._parentNode.CurrQty / param.TotalSellPosiQty * orderQty : 0;
                        }
                    }
                    break;
                // Opening-value split: buys weigh by BeginAmt and sells by the parent's opening
                // quantity.
                case 5:
                    if (account.Dir == Direction.BUY)
                    {
                        calcQty = account.BeginAmt / param.TotalBeginAmt * orderQty;
                    }
                    else
                    {
                        calcQty = account._parentNode != null ? account._parentNode.BeginQty / param.TotalSellBeginPosiQty * orderQty : 0;
                    }
                    break;
                // Availability split. Sells weigh by the parent's sell-available quantity. Buys,
                // and any direction that fails both guards, weigh by ReferAvailable over
                // TotalAvailableAmt.
                case 6:
                    if (account.Dir == Direction.SELL && param.TotalSellAvailableQty > 0)
                    {
                        calcQty = account._parentNode != null ? account._parentNode.CommSellAvailableQty / param.TotalSellAvailableQty * orderQty : 0;
                    }
                    else if (account.Dir == Direction.BUY && param.TotalAvailableAmt > 0)
                    {
                        calcQty = account.ReferAvailable / param.TotalAvailableAmt * orderQty;
                    }
                    else
                    {
                        calcQty = account.ReferAvailable / param.TotalAvailableAmt * orderQty;
                    }
                    break;
                default:
                    break;
            }
            return calcQty;
        }

        /// <summary>
        /// 获取计算价格
        /// </summary>
        /// <param name="info"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private double GetCalcPrice(ProductSwitchInfo info, PolicyParam param, int dir)
        {
            // Returns the per-unit price used for quantity maths, converted by the rate from
            // HKRateDC for this account, exchange, direction and currency. For example, a limit
            // Price of 10 with rate 0.9 gives 9.
            var calcPrice = 0d;
            var rate = DC.HKRateDC.Ins.GetRate(new AccountKey(info.ProductNo, info.AssetAccoNo, info.ExchGroupNo), info.ExchangeNo, dir, info.CurrencyType);
            // With SharesDimension 1 the row is priced as a single security: either the entered
            // limit price (PriceType 1) or the quote chosen by PriceType.
            if (param.SharesDimension == 1)
            {
                if (param.PriceType == 1) //限价
                {
                    calcPrice = param.Price * rate;
                }
                else //计算价
                {
                    calcPrice = GetPriceByType(info, param) * rate;
                }
            }
            else
            {
                // In basket views level-2 rows use BasketNav as their price without the rate, and
                // rows at level 3 or deeper use their quote times the rate. Other levels get 0,
                // which the callers' price guards turn into zero quantities.
                if (info.viewLevel == 2)
                {
                    calcPrice = info.BasketNav;
                }
                else if (info.viewLevel >= 3)
                {
                    var data = DC.QuotationDC.Instance.GetQuotationData(info.CodeNo);
                    calcPrice = DC.QuotationDC.Instance.GetPriceByType(data, param.PriceType) * rate;
                }
            }
            LogHelper.Logger.Debug("产品调仓计算 获取计算价格 方向目标的话传最新价:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + " " + param.PolicyType + "_" + param.SharesDimension + "_"
                + info.WeightType + "_" + info.ComposQty + "_" + info.ComposRatio + "_" + info.TotalBaksketRatio + "_" + info.CalcPrice + "_" + info.BasketNav + "_" + rate + "_" + param.Price
                + "res:" + calcPrice);
            return calcPrice;
        }

        /// <summary>
        /// 根据计算方式 获取价格
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static double GetPriceByType(ProductSwitchInfo info, PolicyParam param)
        {
            // Returns the quote for the row's code chosen by PriceType with no rate applied;
            // command building uses it as the limit price in the security's own currency.
            var data = DC.QuotationDC.Instance.GetQuotationData(info.CodeNo);
            return DC.QuotationDC.Instance.GetPriceByType(data, param.PriceType);
        }

        /// <summary>
        /// 篮子成分计算
        /// </summary>
        /// <param name="totalAmt"></param>
        /// <param name="info"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private long BasketComposCalc(double totalAmt, ProductSwitchInfo info, PolicyParam param)
        {
            // Splits an amount among basket components. The weight is ComposQty when WeightType is
            // 1 and ComposRatio otherwise. For example, an amount of 100,000, weight 20 of total
            // 100 and a price of 25 give 800.
            var weightRatio = info.WeightType == 1 ? info.ComposQty : info.ComposRatio;
            if (info == null || !CalculateHelper.ZeroJudge(info.TotalBaksketRatio))
            {
                return 0;
            }
            // The component's CalcPrice is recomputed and stored here, so after a basket split
            // each component carries the price its quantity was based on. A price at or below
            // 0.00001 gives 0.
            info.CalcPrice = GetCalcPrice(info, param, info.Dir);
            var qty = 0d;
            if (info.CalcPrice > 0.00001)
            {
                qty = totalAmt * weightRatio / info.TotalBaksketRatio / info.CalcPrice;
            }
            LogHelper.Logger.Debug("产品调仓计算 成本比例计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + " " + param.PolicyType + "_" + param.SharesDimension + "_"
                + info.WeightType + "_" + info.ComposQty + "_" + info.ComposRatio + "_" + info.TotalBaksketRatio + "_" + info.CalcPrice + "_" + totalAmt + "res:" + qty);
            return CalculateHelper.ConvertToInt64(qty);
        }

        /// <summary>
        /// 篮子成分计算
        /// </summary>
        /// <param name="totalQty"></param>
        /// <param name="info"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private long BasketQtyComposCalc(double totalQty, ProductSwitchInfo info, PolicyParam param)
        {
            // Same weight split as BasketComposCalc but for quantities, with no price. For
            // example, 1000 × 20 / 100 = 200.
            var weightRatio = info.WeightType == 1 ? info.ComposQty : info.ComposRatio;
            if (info == null || !CalculateHelper.ZeroJudge(info.TotalBaksketRatio))
            {
                return 0;
            }

            var qty = totalQty * weightRatio / info.TotalBaksketRatio;
            LogHelper.Logger.Debug("产品调仓计算 绝对数量计算:" + info.ProductNo + "_" + info.AssetAccoNo + "_" + info.ExchGroupNo + " " + param.PolicyType + "_" + param.SharesDimension + "_"
                + info.WeightType + "_" + info.ComposQty + "_" + info.ComposRatio + "_" + info.TotalBaksketRatio + "_" + totalQty + "res:" + qty);
            return CalculateHelper.ConvertToInt64(qty);
        }
        /// <summary>
        /// 计算参数
        /// </summary>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        public void CalculateParam(ProductSwitchInfo account, PolicyParam calcParam)
        {
            // 默认设置成false，表示不需要重新计算数量。
            account.IsNeedChangeQtyParameter = false;
            // Children of level-1 rows are handled first, so their QtyParameter values are already
            // set when the parent's own value is derived.
            if (account.viewLevel == 1 && account.SubItems != null)
            {
                foreach (var subInfo in account.SubItems)
                {
                    CalculateParam(subInfo, calcParam);
                }
            }
            // Unselected rows show a parameter of 0. Policy types without a branch below (1 and 6,
            // for example) leave the existing value, which is only made absolute at the end.
            if (account.IsSelected == false)
            {
                account.QtyParameter = 0;
            }
            else
            {
                var policyType = calcParam.PolicyType;
                // Inverts the market-value policy: the amount is divided by 10000, the same factor
                // CalcOneQty multiplies by.
                if (policyType == 2)
                {
                    // 市值加算 亿元
                    account.QtyParameter = (double)(account.Amt) / 10000;
                }
                else if (policyType == 3 || policyType == 8 || policyType == 9 || policyType == 10 || policyType == 11 || policyType == 15
                    || policyType == 16 || policyType == 17)
                {
                    //净值加算
                    //涉及多层嵌套计算净值的话，跟界面设置的净值口径有关了
                    var nav = account.ReferNav;
                    // Inverts the net-value policies into a percentage of nav. A nav of 0 or below
                    // gives 0 instead of a division.
                    if (nav > 0)
                    {
                        if (calcParam.SharesDimension != 3)
                        {
                            if (calcParam.Dir == Direction.TARGET)
                            {
                                // For target direction the percentage describes the position after
                                // the order: holding plus buys minus sells. For example, 150,000 +
                                // 50,000 − 0 over a nav of 2,000,000 gives 10.
                                account.QtyParameter = 100 * (double)(account.BuyAmt - account.SellAmt + account.RMBHoldingAmt) / nav;
                            }
                            else
                            {
                                account.QtyParameter = (100 * (double)account.Amt) / (double)nav;
                            }
                        }
                        else
                        {
                            if (calcParam.Dir == Direction.TARGET && account.viewLevel == 1)
                            {
                                // In target dimension a level-1 row may contain both buys and
                                // sells, so the larger of the two sides, as a percentage of nav,
                                // is shown.
                                account.QtyParameter = Math.Max(100 * (double)account.BuyAmt / nav, 100 * (double)account.SellAmt / nav);
                            }
                            else
                            {
                                account.QtyParameter = (100 * (double)account.Amt) / (double)nav;
                            }
                        }
                    }
                    else
                    {
                        account.QtyParameter = 0;
                    }
                }
                else if (policyType == 12)
                {
                    //期初持仓预留比例
                    if (calcParam.Dir == Direction.SELL)
                    {
                        // Gives back the percentage of the opening position that remains after the
                        // sell. For example, (10000 − 8000) / 8000 × 100 = 25. Buys show 0.
                        account.QtyParameter = (double)(account.CurrQty - account.Qty) / ((double)(account.BeginQty)) * 100;
                    }
                    else
                    {
                        account.QtyParameter = 0;
                    }
                }
                else if (policyType == 13)
                {
                    //目标市值
                    if (calcParam.Dir == Direction.TARGET)
                    {
                        // Target value after the order, in the same units as Volume for policy 13.
                        // Other directions keep their previous parameter.
                        account.QtyParameter = (double)(account.RMBHoldingAmt + account.BuyAmt - account.SellAmt) / 10000;//元转亿元
                    }
                }
                else if (policyType == 4)
                {
                    //持仓比例
                    if (CalculateHelper.ZeroJudge(account.CurrQty))
                    {
                        // Percentage of the current position that the order quantity represents.
                        // For example, Qty 1500 and CurrQty 5000 give 30.
                        account.QtyParameter = (double)(100L * account.Qty / account.CurrQty);
                    }
                    else
                    {
                        account.QtyParameter = 0;
                    }
                }
                else if (policyType == 5)
                {
                    //可用比例
                    if (account.Qty == 0)
                    {
                        account.QtyParameter = 0;
                    }
                    else if (calcParam.Dir == Direction.BUY)
                    {
                        // Buys show the amount as a percentage of cash available. Sells show the
                        // quantity as a percentage of AvailableQty; a sell with AvailableQty at or
                        // below 0 keeps its previous parameter.
                        account.QtyParameter = (double)(100 * account.Amt / account.Available);
                    }
                    else if (account.AvailableQty > 0 && calcParam.Dir == Direction.SELL)
                    {
                        account.QtyParameter = (double)(100L * account.Qty / account.AvailableQty);
                    }
                }
                else if (policyType == 23)
                {
                    //期初可用比例
                    if (account.Qty == 0)
                    {
                        account.QtyParameter = 0;
                    }
                    else if (calcParam.Dir == Direction.BUY)
                    {
                        // Buys use BeginAvailable as the base and sells use AvailableQty.
                        account.QtyParameter = (double)(100 * account.Amt / account.BeginAvailable);
                    }
                    else if (account.AvailableQty > 0 && calcParam.Dir == Direction.SELL)
                    {
                        account.QtyParameter = (double)(100L * account.Qty / account.AvailableQty);
                    }
                }
                else if (policyType == 7)
                {
                    //期初数量比例
                    if (CalculateHelper.ZeroJudge(account.BeginQty))
                    {
                        // Percentage of the opening position. For example, Qty 1500 and BeginQty
                        // 3000 give 50.
                        account.QtyParameter = (double)(100L * account.Qty / account.BeginQty);
                    }
                    else
                    {
                        account.QtyParameter = 0;
                    }
                }
            }
            // The parameter is shown as a magnitude, so sells and negative target gaps appear
            // positive. The flag is only set to true after the value is final.
            account.QtyParameter = Math.Abs((double)account.QtyParameter);
            account.IsNeedChangeQtyParameter = true;
        }
        /// <summary>
        /// 根据计算Dir 获取账户可用 证券可用
        /// </summary>
        /// <param name="info"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private double GetAvailable(ProductSwitchInfo info, PolicyParam param)
        {
            // Buys return the cash available. Every other direction, including TARGET, returns the
            // position available for commands.
            if (info.Dir == Direction.BUY)
            {
                return info.Available;
            }
            else
            {
                return info.CommAvailableQty;
            }
        }
        #endregion


        #region 数量校验
        /// <summary>
        /// 数量校验
        /// </summary>
        /// <param name="info"></param>
        /// <param name="param"></param>
        /// <param name="qty"></param>
        /// <param name="calcPrice"></param>
        /// <returns></returns>
        public long QtyCheck(ProductSwitchInfo info, PolicyParam param, long qty, double calcPrice, bool checkDir = true)
        {
            // At level 2 each component is checked at its own price and direction, and the parent
            // takes the sum of the components' quantities. The qty argument is ignored on this
            // path.
            if (info.viewLevel == 2)
            {
                if (info.SubItems == null)
                {
                    return 0;
                }
                foreach (var child in info.SubItems)
                {
                    var gCalcPrice = GetCalcPrice(child, param, child.Dir);
                    child.QuietSetQty(QtyCheck(child, param, child.Qty, gCalcPrice, checkDir));
                    child.CalcPrice = gCalcPrice;
                }

                info.QuietSetQty(info.GetSumSubItemQty());
                info.Amt = info.GetSumSubItemAmt();

            }
            else if (info.viewLevel >= 3)
            {
                // In target dimension, or when checkDir is false, each row keeps its own
                // direction; rows in TARGET direction are not clipped here. Otherwise the
                // requested direction is applied to the row.
                if (param.SharesDimension == 3 || !checkDir)
                {
                    if (info.Dir == Direction.BUY)
                    {
                        info.QuietSetQty(CheckBuy(info, param, qty, calcPrice));
                    }
                    else if (info.Dir == Direction.SELL)
                    {
                        info.QuietSetQty(CheckSell(info, param, qty));
                    }
                }
                else
                {
                    //买入 及对应的解释 作为买入
                    if (param.Dir == Direction.BUY)
                    {
                        info.Dir = Direction.BUY;
                        info.QuietSetQty(CheckBuy(info, param, qty, calcPrice));
                    }
                    //卖出 及对应的解释 作为卖出
                    else if (param.Dir == Direction.SELL)
                    {
                        info.Dir = Direction.SELL;
                        info.QuietSetQty(CheckSell(info, param, qty));
                    }
                    //目标 加算 及对应的解释
                    else if (param.Dir == Direction.TARGET)
                    {
                        // In target mode the sign picks the side. For example, −300 becomes a sell
                        // of 300 checked by CheckSell, and +300 becomes a buy; zero goes to the
                        // sell path.
                        if (qty > 0)
                        {
                            info.Dir = Direction.BUY;
                            info.QuietSetQty(CheckBuy(info, param, qty, calcPrice));
                        }
                        else
                        {
                            info.Dir = Direction.SELL;
                            qty = Math.Abs(qty);
                            info.QuietSetQty(CheckSell(info, param, qty));
                        }
                    }
                }
                
            }
            // The amount is always recomputed from the final quantity and the price passed in, so
            // callers must pass the price the quantity was based on.
            info.Amt = info.Qty * calcPrice;
            return info.Qty;
        }
        /// <summary>
        /// 买入
        /// </summary>
        /// <param name="info"></param>
        /// <param name="param"></param>
        /// <param name="qty"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        private long CheckBuy(ProductSwitchInfo info, PolicyParam param, long qty, double price)
        {
            //资金下达出去超过可用 取整
            var prod = DC.AccountDC.Ins.Prodc.FastFindFirst(info.ProductNo);
            // The cash cap applies only when the product's CheckValidCommandCapitl accepts the
            // operator's business configuration; rows with an unknown product are treated as
            // capped.
            var bValidCapital = true;
            if (prod != null)
            {
                bValidCapital = prod.CheckValidCommandCapitl(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
            }
            var maxQty = 0L;
            // A price at or below 0 leaves maxQty at 0, so with the cap active any positive
            // quantity is cut to 0.
            if (price > 0)
            {
                maxQty = CalculateHelper.ConvertToInt64(info.Available / price);
            }

            // An order above what the cash buys is scaled to EnableRatio percent of the maximum.
            // For example, Available 50,000 at price 10 gives maxQty 5000, and an order of 6000
            // with EnableRatio 90 becomes 4500. Without a ratio it becomes 0.
            if (maxQty < qty && bValidCapital)
            {
                if (param.EnableRatio > 0.0001)
                {
                    qty = CalculateHelper.ConvertToInt64(maxQty * param.EnableRatio / 100);
                }
                else
                {
                    qty = 0;
                }
            }
            var code = DC.CodeDC.Ins.FastFindFirst(info.CodeNo);
            // Codes missing from CodeDC fall back to a lot of 100 and skip the STAR check.
            var iMinUnit = code != null ? code.CodeInfo.MinUnit : 100;
            //科创板最小下单数量校验
            if (code != null && ContractCodeCenter.IsSTARMarketCode(info.ExchangeNo, info.StockCode) && qty < code.CodeInfo.MinQty)
            {
                // A STAR-market buy below the code's minimum size is dropped rather than rounded
                // up.
                qty = 0;
            }
            // Rounds down to whole lots with long division. For example, 4550 with a lot of 100
            // gives 4500. A negative result is then raised to 0.
            if (iMinUnit > 0)
            {
                qty = qty / iMinUnit * iMinUnit;
            }
            if (qty < 0)
            {
                qty = 0;
            }
            return qty;
        }
        /// <summary>
        /// 卖出
        /// </summary>
        /// <param name="info"></param>
        /// <param name="param"></param>
        /// <param name="qty"></param>
        /// <returns></returns>
        private long CheckSell(ProductSwitchInfo info, PolicyParam param, long qty)
        {
            //证券下达出去超过可用 取整
            var code = DC.CodeDC.Ins.FastFindFirst(info.CodeNo);
            // The lot and the minimum size both default to 100 when the code is not found.
            var iCodeMinUnit = code != null ? code.CodeInfo.MinUnit : 100;
            var iCodeMinQty = code != null ? code.CodeInfo.MinQty : 100;
            var prod = DC.AccountDC.Ins.Prodc.FastFindFirst(info.ProductNo);
            // The position cap applies only when the product's CheckValidCommandPosi accepts the
            // operator's configuration; unknown products are treated as capped.
            var bValidPosi = true;
            if (prod != null)
            {
                bValidPosi = prod.CheckValidCommandPosi(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
            }
            // An order over the command-available position is clipped.
            if (qty > info.CommAvailableQty && bValidPosi)
            {
                // If the excess is less than one lot, the whole available position is sold, odd
                // lot included. For example, with 1050 available an order of 1100 becomes 1050.
                if (qty - info.CommAvailableQty < iCodeMinUnit)
                {
                    qty = CalculateHelper.ConvertToInt64(info.CommAvailableQty);
                }
                else if (param.EnableRatio > 0.0001)
                {
                    // With a larger excess the order becomes EnableRatio percent of the available
                    // position, otherwise 0.
                    qty = CalculateHelper.ConvertToInt64(info.CommAvailableQty * param.EnableRatio / 100);
                }
                else
                {
                    qty = 0;
                }
            }
            //科创板最小下单数量非单笔售空限制校验
            if (ContractCodeCenter.IsSTARMarketCode(info.ExchangeNo, info.StockCode))
            {
                // STAR code: a holding below one lot is sold whole. With a holding at or above
                // the minimum size, a smaller order is dropped.
                if (info.CommAvailableQty < iCodeMinUnit && qty < iCodeMinUnit)
                {
                    qty = CalculateHelper.ConvertToInt64((info.CommAvailableQty / iCodeMinUnit) * iCodeMinUnit);
                }
                else if (info.CommAvailableQty >= iCodeMinQty && qty < iCodeMinQty)
                {
                    // A STAR holding at or above the minimum size cannot be sold in a piece
                    // smaller than that minimum.
                    qty = 0;
                }
                else
                {
                    // Other STAR sells are rounded down to whole lots.
                    qty = (qty / iCodeMinUnit) * iCodeMinUnit;
                }
            }
            else
            {
                // An order equal to the exact available position is kept as is, so an odd-lot
                // holding can be sold in full; other quantities go through lot rounding.
                if (qty != info.CommAvailableQty)
                {
                    qty = SellZeroDeal(qty, iCodeMinUnit, info, bValidPosi);
                }

                // Exchange numbers 3 and 4 get whole lots only: the order is capped at the
                // available position rounded down to lots, or else rounded down itself.
                if ((info.ExchangeNo == 3) || (info.ExchangeNo == 4)) //深圳债券、上海债券不支持尾数卖出 
                {
                    if (qty > info.CommAvailableQty)
                    {
                        qty = (((long)info.CommAvailableQty) / iCodeMinUnit) * iCodeMinUnit;
                    }
                    else
                    {
                        qty = (qty / iCodeMinUnit) * iCodeMinUnit;
                    }
                }
            }
            if (qty < 0)
            {
                qty = 0;
            }
            return qty;
        }
        /// <summary>
        /// 卖出计算
        /// </summary>
        /// <param name="orderQty"></param>
        /// <param name="minUnit"></param>
        /// <param name="info"></param>
        /// <param name="bValidPosi"></param>
        /// <returns></returns>
        private long SellZeroDeal(long orderQty, int minUnit, ProductSwitchInfo info, bool bValidPosi)
        {
            //卖出减归0
            int iSellZeroDeal = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(ConfigType.SystemParam, "sell_zero_deal", 0);
            // The system parameter sell_zero_deal selects the rounding: 1 rounds to the nearest
            // lot, 2 rounds up to a lot, and any other value rounds down.
            if (iSellZeroDeal == 1 || iSellZeroDeal == 2)
            {
                // Math.Round uses banker's rounding here, so 10.5 lots becomes 10 and 11.5 becomes
                // 12.
                orderQty = iSellZeroDeal == 1 ? (long)Math.Round((double)orderQty / minUnit, 0) *
                    minUnit : (long)Math.Ceiling((double)orderQty / minUnit) * minUnit;
                // If the rounded order ends within one lot of the available position and the
                // position cap is active, the whole position is sold. For example, with a lot of
                // 100 and 1080 available, an order of 1040 rounds to 1000 in mode 1 or 1100 in
                // mode 2, and either becomes 1080.
                if ((CalculateHelper.ZeroJudge(orderQty - info.CommAvailableQty) || Math.Abs(orderQty - info.CommAvailableQty) < minUnit) && bValidPosi)
                {
                    orderQty = (long)info.CommAvailableQty;
                }
            }
            else
            {
                // For example, 1040 becomes 1000 with a lot of 100.
                orderQty = orderQty / minUnit * minUnit;
            }
            return orderQty;
        }
        #endregion

        #region 分配
        /// <summary>
        /// 产品指令分配
        /// </summary>
        /// <param name="pdInfo"></param>
        /// <returns></returns>
        public List<ProductSwitchInfo> DistributeCommand(List<ProductSwitchInfo> pdInfos, PolicyParam param)
        {
            // Rows at product dimension 2 are expanded into one row per account. Other rows are
            // copied for their exact account. SendId on the copied rows counts only those copied
            // rows, and each product's expanded list numbers its own rows from 0.
            List<ProductSwitchInfo> bindingDatas = new List<ProductSwitchInfo>();
            var index = 0;
            foreach (var pdInfo in pdInfos)
            {
                if (pdInfo.MyAccountDimension == 2) //产品维度
                {
                    List<ProductSwitchInfo> datas = DistributeCommand(pdInfo, param);
                    bindingDatas.AddRange(datas);
                }
                else
                {
                    var data = DistributeExchgroupCommand(pdInfo, param);
                    if (data != null)
                    {
                        data.SendId = index;
                        index++;
                        bindingDatas.Add(data);
                    }
                }
            }
            return bindingDatas;
        }

        /// <summary>
        /// 分配多空产品的指令
        /// </summary>
        /// <param name="pdInfo"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private List<ProductSwitchInfo> DistributeCommand(ProductSwitchInfo pdInfo, PolicyParam param)
        {
            // Builds one row per visible account of the product, excluding asset-account type 2,
            // then splits the product's quantity among those rows.
            List<ProductSwitchInfo> bindingDatas = new List<ProductSwitchInfo>();

            //按单元获取账户
            var accounts = DC.AccountDC.Ins.FindAll(p => p.Product.No == pdInfo.ProductNo && p.AssetAccount.Type != 2 && p.IsShow);
            if (accounts == null || accounts.Count == 0)
            {
                return bindingDatas;
            }

            foreach (var account in accounts)
            {
                #region 期货产品分交易所组合及债券产品分交易所组合下达特殊处理  投资类型:股票[1], 债券[2], 期货[3], 期权[4]，股票期权[5]，记录[6], 现金[7], 现货[8], 期货持仓保护 [9]，期权持仓保护[10,ETF基金[14]
                // Rows with exchange numbers 21 to 23 go only to asset-account type 4, and type 4
                // accounts are dropped when FilterOTC is set.
                if ((pdInfo.ExchangeNo >= 21 && pdInfo.ExchangeNo <= 23) && account.AssetAccount.Type != 4)
                {
                    continue;
                }
                if (account.AssetAccount.Type == 4 && param.FilterOTC)
                {
                    continue;//需要过滤场外账户
                }
                #endregion

                // New rows start selected, pending, priced at the product row's calculation price,
                // with the product's direction, at view level 4.
                ProductSwitchInfo data = new ProductSwitchInfo(true);
                data.IsSelected = true;
                data.CalcPrice = pdInfo.CalcPrice;
                data.Price = pdInfo.CalcPrice;
                data.SendStatus = "待发送";
                data.Dir = pdInfo.Dir;
                data.viewLevel = 4; //设置视图层级为通道层

                // The position lookup uses invest type 10 for exchange numbers 21 to 23 and 1
                // otherwise.
                int invsetype = ((pdInfo.ExchangeNo >= 21 && pdInfo.ExchangeNo <= 23) ? 10 : 1); //期货产品取持仓的投资类型
                #region 根据维度获取账户行情
                var posi = DC.PosiDC.Ins.StockPosi.Find(p => p.Account.ExchGroup.No == account.ExchGroup.No &&
                p.Account.Product.No == account.Product.No && p.Account.AssetAccount.No == account.AssetAccount.No &&
                p.codeNo == pdInfo.CodeNo && p.InvestType == invsetype);
                // An account without a matching position gets code data instead. If the code is
                // unknown, the account gets no row at all.
                if (posi == null)
                {
                    var code = DC.CodeDC.Ins.FastFindFirst(pdInfo.CodeNo);
                    if (code == null)
                    {
                        continue;
                    }
                    data.UpdateAccountCodeInfo(code.CodeInfo, account);
                }
                else
                {
                    data.UpdateAccountPosition(posi, account);
                }
                #endregion
                bindingDatas.Add(data);
            }
            //分配数量
            var distType = param.DistType;
            // The split starts from the product row's already checked quantity.
            var orderQty = pdInfo.Qty;

            foreach (var d in bindingDatas)
            {
                var allotQty = 0L;
                switch (distType)
                {
                    case 1://平均分配
                        // Equal split by long division, with the remainder left for CalcEnable.
                        // For example, 1050 over 4 rows gives 262 each; QtyCheck rounds a buy down
                        // to 200 each, leaving 250 unassigned.
                        allotQty = orderQty / bindingDatas.Count;
                        break;
                    case 2://权重数分配
                        // The totals here are summed over all rows on every pass, so each split is
                        // proportional to a row's share of the whole.
                        var tWeightRatio = bindingDatas.Sum(p => p.WeightRatio);
                        allotQty = CalculateHelper.ConvertToInt64(orderQty * d.WeightRatio / tWeightRatio);
                        break;
                    case 3://净值分配
                        allotQty = CalculateHelper.ConvertToInt64(orderQty * d.Nav / bindingDatas.Sum(p => p.Nav));
                        break;
                    case 4://持仓比例分配
                        var tCurrQty = bindingDatas.Sum(p => p.CurrQty);
                        if (tCurrQty > 0)
                        {
                            allotQty = CalculateHelper.ConvertToInt64(orderQty * d.CurrQty / tCurrQty);
                        }
                        break;
                    case 5://期初持仓比例分配
                        var tBeginQty = bindingDatas.Sum(p => p.BeginQty);
                        if (tBeginQty > 0)
                        {
                            allotQty = CalculateHelper.ConvertToInt64(orderQty * d.BeginQty / tBeginQty);
                        }
                        break;
                    // Buys weigh by cash available. Sells weigh by the command-available quantity
                    // when the product row is a command, otherwise by the order-available
                    // quantity.
                    case 6://可用比例分配
                        var tAvailableQty = 0d;
                        var avaiAmt = 0d;
                        if (pdInfo.Dir == Direction.BUY)
                        {
                            tAvailableQty = bindingDatas.Sum(p => p.Available);
                            avaiAmt = d.Available;
                        }
                        else
                        {
                            if (pdInfo.IsCommand)
                            {
                                tAvailableQty = bindingDatas.Sum(p => p.CommAvailableQty);//可用扣剔指令
                                avaiAmt = d.CommAvailableQty;
                            }
                            else
                            {
                                tAvailableQty = bindingDatas.Sum(p => p.OrderAvailableQty);//可用扣剔指令
                                avaiAmt = d.OrderAvailableQty;
                            }
                        }
                        if (tAvailableQty > 0)
                        {
                            allotQty = CalculateHelper.ConvertToInt64(orderQty * avaiAmt / tAvailableQty);
                        }
                        break;
                    default:
                        break;
                }
                // Each row is checked with checkDir false, so it keeps the direction copied from
                // the product row, and it is checked against its own cash and position.
                double calcPrice = GetCalcPrice(d, param, d.Dir);
                d.Qty = QtyCheck(d, param, allotQty, calcPrice, false);
            }

            // CalcEnable tops rows up toward the product quantity in whole lots. A false result is
            // only logged, and the rows keep whatever was assigned.
            if (!CalcEnable(orderQty, bindingDatas, param))
            {
                LogHelper.Logger.Debug("CalcEnable failed");
            }
            var count = 0;
            // OldQty records the final split quantity. SendId numbers the rows from 0 within this
            // product.
            foreach (var info in bindingDatas) //系统级参数 &原有的List中的项
            {
                info.OldQty = info.Qty;
                info.SendId = count;
                info.ReMarkInfo = param.RemarkInfo;
                count++;
            }

            return bindingDatas;
        }

        /// <summary>
        /// 分配非多空产品的指令
        /// </summary>
        /// <param name="pdInfo"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private ProductSwitchInfo DistributeExchgroupCommand(ProductSwitchInfo pdInfo, PolicyParam param)
        {
            // Finds the account by the full product, asset-account and exchange-group key and
            // returns a copy of the row. The source row's SendStatus is also set to pending. The
            // same exchange and off-exchange filters as the per-account split apply.
            var account = DC.AccountDC.Ins.FastFindFirst(new AccountKey(pdInfo.ProductNo, pdInfo.AssetAccoNo, pdInfo.ExchGroupNo)); //账户精确查找
            if (account != null)
            {
                if (pdInfo.ExchangeNo >= 21 && pdInfo.ExchangeNo <= 23 && account.AssetAccount.Type != 4)
                {
                    return null;
                }
                if (account.AssetAccount.Type == 4 && param.FilterOTC)
                {
                    return null;//需要过滤场外账户
                }
                pdInfo.SendStatus = "待发送";//设置为发送类型

                ProductSwitchInfo routeData = new ProductSwitchInfo(true);
                routeData.Update(pdInfo);
                routeData.ReMarkInfo = param.RemarkInfo;
                return routeData;
            }
            return null;
        }

        /// <summary>
        /// Hands out the gap between the requested volume and the sum of the rows' quantities in
        /// whole lots, one account after another, until less than a lot remains or a full pass
        /// assigns nothing. It returns false only for an empty list.
        /// </summary>
        private bool CalcEnable(long inputvolume, List<ProductSwitchInfo> infos, PolicyParam param)
        {
            if (infos == null || infos.Count == 0)
            {
                return false;
            }
            var requestedQty = 0L;//需求量
            var volume = infos.Sum(p => p.Qty);//当前量 
            var remainQty = 0D;
            var firstNode = infos.FirstOrDefault();
            // The price comes from the first row and is used for all rows. If it is below 0.00001,
            // the last price times the rate for param.Dir is used instead.
            var calcPrice = GetCalcPrice(firstNode, param, firstNode.Dir);
            if (calcPrice < 0.00001)
            {
                calcPrice = firstNode.LastPrice * DC.HKRateDC.Ins.GetRate(new AccountKey(firstNode.ProductNo, firstNode.AssetAccoNo, firstNode.ExchGroupNo), firstNode.ExchangeNo, param.Dir, firstNode.CurrencyType);
            }
           
            if (firstNode == null)
            {
                return false;
            }
            var minunit = infos.FirstOrDefault().QtyMinUnit;
            // Capacity is the total cash divided by the price for buys, and the total available
            // quantity for sells. Nothing is topped up unless it covers the whole requested
            // volume.
            var available = firstNode.Dir == Direction.BUY ? infos.Sum(p => p.Available) / calcPrice : infos.Sum(p => p.AvailableQty);
            if (minunit == 0)
            {
                minunit = 100;
            }
            remainQty = inputvolume - volume;//需求减预留
            var loopCount = 0;
            // For example, with 1050 requested, 800 already assigned and a lot of 100, the gap of
            // 250 qualifies.
            if (remainQty >= minunit && available >= inputvolume && inputvolume > volume)
            {
                while (remainQty >= minunit)
                {
                    loopCount = 0;
                    foreach (var account in infos)
                    {
                        // Each share is the remaining gap divided by the accounts not yet skipped,
                        // rounded down to lots but at least one lot. In the example, the first two
                        // accounts get 100 each; the third computes 0 for the 50 left, so the pass
                        // ends with 50 unassigned.
                        requestedQty = CalculateHelper.ConvertToInt64(remainQty / (infos.Count - loopCount)) / minunit * minunit; //平均值 
                        if (requestedQty < minunit && remainQty >= minunit)
                        {
                            requestedQty = minunit;
                        }
                        //科创板最小下单数量校验
                        if (ContractCodeCenter.IsSTARMarketCode(account.ExchangeNo, account.StockCode))
                        {
                            // A STAR buy whose total would stay below the minimum size gets
                            // nothing.
                            if (account.Dir == Direction.BUY)
                            {
                                if ((account.Qty + requestedQty) < account.MinQty)
                                {
                                    requestedQty = 0;
                                }
                            }
                            else if (account.Dir == Direction.SELL)
                            {
                                // A STAR holding at or above the minimum can only take sell pieces
                                // of at least that size. A smaller holding can only be sold in
                                // full, when the piece equals CurrQty.
                                if (account.CurrQty >= account.MinQty)
                                {
                                    if (requestedQty < account.MinQty)
                                    {
                                        requestedQty = 0;
                                    }
                                    else
                                    {
                                        requestedQty = (requestedQty / minunit) * minunit;
                                    }
                                }
                                else
                                {
                                    if (requestedQty != account.CurrQty)
                                    {
                                        requestedQty = 0;
                                    }
                                    else
                                    {
                                        requestedQty = (requestedQty / minunit) * minunit;
                                    }
                                }
                            }
                        }
                        // Trims the piece to the account's cash or sell limit; only the trimmed
                        // quantity is used, not the return value.
                        IsAvailableEnough(calcPrice, ref requestedQty, account, param, minunit);
                        // A successful assignment resets loopCount, so loopCount counts
                        // consecutive failures and also shrinks the divisor for the next share.
                        if (requestedQty >= minunit)
                        {
                            account.Qty = account.Qty + requestedQty;
                            remainQty = remainQty - requestedQty;
                            loopCount = 0;//确认此时有分配行为，其他判断条件满足就应退出while循环
                        }
                        else
                        {
                            loopCount++;
                        }
                        if (remainQty <= 0)
                        {
                            break;
                        }
                    }
                    // When every account in a pass failed, the loop stops even if at least a lot
                    // is still unassigned.
                    if (loopCount == infos.Count) //当次轮询没有账户满足分配条件则退出
                    {
                        break;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Cuts calcQty so the account's total stays within its cash (buys) or available quantity
        /// (sells), when the product's capital or position checks are active. It returns false
        /// whenever it had to cut, or when the product is unknown.
        /// </summary>
        private bool IsAvailableEnough(double price, ref long calcQty, ProductSwitchInfo account, PolicyParam param, int minunit)
        {
            var prod = DC.AccountDC.Ins.Prodc.FastFindFirst(account.ProductNo);
            if (account == null || prod == null)
            {
                return false;
            }
            var bValidPosi = prod.CheckValidCommandPosi(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
            if (prod.CheckValidCommandCapitl(OperatorManager.Instance.GetOperatorInfo().Busi_config_str) && account.Dir == Direction.BUY && (account.Qty + calcQty) * price > account.ReferAvailable)
            {
                // For example, ReferAvailable 10,000, price 9.5, Qty 900 and calcQty 200 need
                // 10,450, so maxQty is about 1052 rounded down to 1000, and calcQty becomes 100.
                var maxQty = CalculateHelper.ConvertToInt64(account.ReferAvailable / price) / minunit * minunit;
                if (maxQty > account.Qty && maxQty > 0)
                {
                    calcQty = (maxQty - account.Qty) / minunit * minunit;
                }
                else
                {
                    calcQty = 0;
                }
                return false;
            }
            // Sells are capped at AvailableQty. If the account already holds that much or more,
            // calcQty becomes 0.
            if (bValidPosi && account.Dir == Direction.SELL && account.Qty + calcQty > account.AvailableQty)
            {
                var maxQty = account.AvailableQty;
                if (maxQty > account.Qty && maxQty > 0)
                {
                    calcQty = CalculateHelper.ConvertToInt64(maxQty - account.Qty) / minunit * minunit;
                }
                else
                {
                    calcQty = 0;
                }
                return false;
            }
            return true;
        }
        #endregion

        #region 试算相关
        /// <summary>
        /// 多条风险测算
        /// </summary>
        /// <param name="pdInfos"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public List<RiskCalcModel> GetMultiRiskInfos(List<ProductSwitchInfo> pdInfos, PolicyParam calcParam)
        {
            // One trade batch number is shared by every model in this call.
            var batchNo = DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.TradeBatchNo2);
            List<RiskCalcModel> models = new List<RiskCalcModel>();

            foreach (var account in pdInfos)
            {
                RiskCalcModel model = GetRiskInfo(account, batchNo, calcParam);
                models.Add(model);
            }
            return models;
        }

        /// <summary>
        /// Copies the row's identity, direction and quantity into a trial model. Trig_Stage_Type is
        /// 1 for commands, 4 for arithmetic trades and 2 otherwise. The amount uses the parameter's
        /// Price, not the row's calculation price.
        /// </summary>
        private RiskCalcModel GetRiskInfo(ProductSwitchInfo account, int bactchNo, PolicyParam calcParam)
        {
            RiskCalcModel model = new RiskCalcModel();
            model.Product_No = account.ProductNo;
            model.Exch_group_No = account.ExchGroupNo;
            model.Product_Name = account.ProductName;
            model.Exch_group_name = account.ExchGroupName;
            model.StockCode = account.StockCode;
            model.StockName = account.StockName;
            model.Exchange_no = account.ExchangeNo;
            model.CurrencyType = account.CurrencyType;
            model.AssetAccoNo = account.AssetAccoNo;
            model.Trig_Stage_Type = calcParam.IsCommand ? 1 : (calcParam.IsArithmeticTrade ? 4 : 2);
            model.Direction = account.Dir;
            model.OrderQty = account.Qty;
            model.LimitPrice = calcParam.Price;
            model.OrderAmt = model.OrderQty * calcParam.Price;
            model.RiskStatus = "正在试算";
            // Str_Temp joins the product, exchange-group and asset-account numbers with dashes,
            // e.g. 12-3-45.
            model.Str_Temp = account.ProductNo + "-" + account.ExchGroupNo + "-" + account.AssetAccoNo; //临时字段赋值
            return model;
        }
        #endregion

        #region 指令下达相关
        /// <summary>
        /// 指令下达 产品调仓指令
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public List<StockCommandInfo> GetCommandInfos(List<ProductSwitchInfo> infos, PolicyParam param, string volumeUnit)
        {
            // Builds one command per row that is not yet sent successfully, and each command gets
            // its own batch number.
            List<StockCommandInfo> list = new List<StockCommandInfo>();
            foreach (var account in infos)
            {

                if (account.SendStatus == "发送成功")
                {
                    continue;
                }
                var batchNo = DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.CommandBtachNo);

                StockCommandInfo comm = new StockCommandInfo()
                {
                    Product_No = account.ProductNo,
                    Exch_group_No = account.ExchGroupNo,
                    AssetAccoNo = account.AssetAccoNo,
                    Command_oper_way = "85",
                    Exchange_no = account.ExchangeNo,
                    StockCode = account.StockCode,
                    StockCodeNo = account.CodeNo,
                    Command_dir = account.Dir,
                    Command_qty = account.Qty,
                    Limit_price = param.PriceType == 4 ? 0 : GetPriceByType(account, param),
                    LimitActualPrice = GetPriceByType(account, param),
                    Command_begin_date = param.Command_begin_date,
                    Command_begin_time = param.Command_begin_time,
                    Command_end_date = param.Command_end_date,
                    Command_end_time = param.Command_end_time,
                    Batch_no = batchNo,
                    Command_executor = param.Command_operator,
                    sendId = account.SendId
                };
                // A non-blank row remark is prefixed with the current user name and today's date
                // as yyyyMMdd and ends with a semicolon and a newline. A blank remark stays empty.
                comm.Remark_Info = (string.IsNullOrWhiteSpace(account.ReMarkInfo) ? "" : ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + account.ReMarkInfo + ";" + Environment.NewLine); ;
                list.Add(comm);
            }
            return list;
        }


        /// <summary>
        /// 指令下达  产品调仓功能点
        /// </summary>
        /// <param name="account"></param>
        /// <param name="pd"></param>
        /// <returns></returns>
        public List<RequesttdsecuL_3_8> GetSwitchCommandInofs(List<ProductSwitchInfo> infos, PolicyParam param)
        {
            List<RequesttdsecuL_3_8> list = new List<RequesttdsecuL_3_8>();
            var opor = OperatorManager.Instance.GetOperatorInfo();
            // Each value is written followed by a semicolon, so a request's parallel strings line
            // up entry by entry.
            string regValue = "{0};";
            // Groups rows by asset account, exchange group, product and direction, because each
            // request carries one account and one product.
            foreach (var group in infos.GroupBy(p => new KEY4<int, int, int, int>(p.AssetAccoNo, p.ExchGroupNo, p.ProductNo, p.Dir)))
            {
                var sbExcNo = new StringBuilder();
                var sbStockCode = new StringBuilder();
                var sbDir = new StringBuilder();
                var sbLimitPrice = new StringBuilder();
                var sbQty = new StringBuilder();
                var sbAmt = new StringBuilder();
                var index = 0;
                // The count uses the same filter as the skip below, so the last sendable row in
                // the group always flushes a request.
                var sendCount = group.Count(p => p.Qty > 0 && p.SendStatus != "发送成功");
                foreach (var account in group)
                {
                    if (account.Qty <= 0 || account.SendStatus == "发送成功")
                    {
                        continue;
                    }
                    sbExcNo.AppendFormat(regValue, account.ExchangeNo);
                    sbStockCode.AppendFormat(regValue, account.StockCode);
                    sbDir.AppendFormat(regValue, account.Dir.ToString());
                    sbQty.AppendFormat(regValue, account.Qty.ToString());
                    sbAmt.AppendFormat(regValue, account.Amt.ToString());
                    sbLimitPrice.AppendFormat(regValue, param.PriceType == 4 ? 0 : GetPriceByType(account, param));
                    index++;
                    // Requests are cut every 150 entries. For example, 320 sendable rows give
                    // requests of 150, 150 and 20 entries.
                    if (index % 150 == 0 || sendCount == index)
                    {
                        var req = new RequesttdsecuL_3_8(opor.CommonDTO)
                        {
                            co_no = opor.CommonDTO.opor_co_no,
                            exch_group_no = account.ExchGroupNo,
                            asset_acco_no = account.AssetAccoNo,
                            exch_no_str = sbExcNo.ToString(),
                            pd_no = account.ProductNo,
                            stock_code_str = sbStockCode.ToString(),
                            comm_batch_no = opor.GetMaxCommandBatchNo(),
                            comm_executor = param.Command_operator,
                            comm_dir_str = sbDir.ToString(),
                            limit_price_str = sbLimitPrice.ToString(),
                            comm_qty_str = sbQty.ToString(),
                            comm_amt_str = sbAmt.ToString(),
                            comm_begin_date = param.Command_begin_date,
                            comm_end_date = param.Command_end_date,
                            comm_begin_time = param.Command_begin_time,
                            comm_end_time = param.Command_end_time,
                            comm_oper_way = "84"
                        };
                        // The remark JSON names the direction from Dir: 1 and 2 map to buy and
                        // sell text, and any other value to mixed.
                        req.comm_remark_info = WELVAVEX.Client.Commom.Helper.JSONHelper.CommandParamToJSON(param.AccountGroupName, null, 0, 0, 0, 0, account.Dir == 1 ? "买入" : (account.Dir == 2 ? "卖出" : "混合"), param.PolicyName, param.Volume.ToString(), null, param.DistTypeName, 0, 0, 0, null, null);
                        LogHelper.Logger.Debug(string.Format(req.comm_oper_way + "产品调仓指令下达,账户:{0},净值:{1},持仓数量:{2},市场:{3},证券代码:{4},指令批号:{5},指令执行人:{6},指令方向:{7},指令限价:{8},指令数量:{9},指令金额:{10},指令开始日期:{11},指令结束日期:{12},指令开始时间:{13},指令结束时间:{14}", account.ProductNo + "_" + account.AssetAccoNo + "_" + account.ExchGroupNo, account.Nav, account.AvailableQty, req.exch_no_str, req.stock_code_str, req.comm_batch_no, req.comm_executor, req.comm_dir_str, req.limit_price_str, req.comm_qty_str, req.comm_amt_str, req.comm_begin_date, req.comm_end_date, req.comm_begin_time, req.comm_end_time));
                        // The builders are reset after each flush so the next request starts
                        // empty.
                        sbExcNo = new StringBuilder("");
                        sbStockCode = new StringBuilder("");
                        sbDir = new StringBuilder("");
                        sbLimitPrice = new StringBuilder("");
                        sbQty = new StringBuilder("");
                        sbAmt = new StringBuilder("");
                        list.Add(req);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 获取操作员集合
        /// </summary>
        /// <param name="flows"></param>
        /// <param name="operatorModels"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public List<OperatorInfoModel> GetOperatorInfoModels(List<ProductSwitchInfo> accounts, Visibility IsOperatorVisiable)
        {
            // Returns the operators that are allowed for every listed account: the first
            // qualifying account fills the list and each later one removes operators it does not
            // allow. The list stays empty unless commands need a trader and the list has accounts.
            List<OperatorInfoModel> OperatorInfos = new List<OperatorInfoModel>();
            if (accounts != null && accounts.Count > 0 && ConfigDataCenter.IsCommandNeedTrader)
            {
                bool flag = false;
                // In the PB system the allowed operators come from the product workflow. Workflow
                // type 1 uses the key productNo-2 and other types except 4 use productNo-3. Type 4
                // products and products without a workflow are skipped.
                if (ConfigDataCenter.IsPBSystem)
                {
                    foreach (var account in accounts)
                    {
                        var v = DataToNoMap.Instance.GetProductWorkFlowByNo(account.ProductNo);
                        if (v != null && v.workflow_type == 1)
                        {
                            if (flag)
                            {
                                string key = String.Format("{0}-{1}", account.ProductNo, 2); //产品编号-指令下达业务
                                var worFlow = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                // Walking backwards keeps the indexes valid while removing items.
                                for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                {
                                    if (!worFlow.opor_noList.Contains(OperatorInfos[i].OperatorNo))
                                    {
                                        OperatorInfos.Remove(OperatorInfos[i]);
                                    }
                                }
                            }
                            else
                            {
                                flag = true;
                                string key = String.Format("{0}-{1}", account.ProductNo, 2); //产品编号-指令下达业务
                                var worFlow = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                foreach (var noTemp in worFlow.opor_noList)
                                {
                                    OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = noTemp, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(noTemp) });
                                }
                            }
                        }
                        else if (v != null && v.workflow_type != 4)
                        {
                            if (flag) //算每一个产品要下单需要选择的操作员
                            {
                                string key = String.Format("{0}-{1}", account.ProductNo, 3); //产品编号-现货单边交易
                                var worFlow = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                {
                                    if (!worFlow.opor_noList.Contains(OperatorInfos[i].OperatorNo))
                                    {
                                        OperatorInfos.Remove(OperatorInfos[i]);
                                    }
                                }
                            }
                            else
                            {
                                flag = true;
                                string key = String.Format("{0}-{1}", account.ProductNo, 3); //产品编号-现货单边交易
                                var worFlow = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                foreach (var noTemp in worFlow.opor_noList)
                                {
                                    OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = noTemp, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(noTemp) });
                                }
                            }
                        }
                    }
                    IsOperatorVisiable = (flag ? Visibility.Visible : Visibility.Collapsed);
                }
                else
                {
                    //某些产品选择了证券下达 又有某些产品选择了证券计划了交易 isOperatorVisible 联动显示
                    foreach (var account in accounts)
                    {
                        // Outside the PB system the allowed operators come from the exchange group
                        // whose number matches the account.
                        foreach (var temp in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas) //端口分组
                        {
                            if (temp.exch_group_no == account.ExchGroupNo)
                            {
                                if (flag)
                                {

                                    for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                    {
                                        //端口过滤回合制
                                        if (temp.OperatorInfoDatas.FirstOrDefault(p => p.OperatorNo == OperatorInfos.ElementAt(i).OperatorNo) == null)
                                        {
                                            OperatorInfos.Remove(OperatorInfos.ElementAt(i));
                                        }
                                    }
                                }
                                else
                                {
                                    // The first matching group seeds the list with its operators;
                                    // later matches only narrow it.
                                    foreach (var innerTemp in temp.OperatorInfoDatas)
                                    {
                                        OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = innerTemp.OperatorNo, Operator_name = innerTemp.Operator_name });
                                    }
                                    flag = true;
                                }
                            }
                        }

                    }
                }
            }
            return OperatorInfos;
        }

        #endregion
    }
}
