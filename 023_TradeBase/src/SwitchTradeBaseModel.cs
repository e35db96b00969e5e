/*
 * Computes per-account order quantities and their display parameters for basket and position
 * rebalancing, and turns imported DataTable rows into CalcPositionInfo entries. CalcQty and the
 * public CalcAccountQty both run the private CalcAccountQty and then CalcParam. The private method
 * works out a price from the quote, the command discount, the daily limits, HK tick snapping and
 * the exchange rate. It then branches on param.CreatePolicy to get a signed raw quantity, chooses
 * the direction and sends the magnitude to QtyCheck for lot rounding. CalcParam reads the
 * resulting CalcQty and CalcAmt, so it must run after that step. GenerationFileImportList builds
 * one entry per row and account through CalcFileImportInfo, prices it with CalcPrice, and reprices
 * entries once a batch quote request for uncached stocks returns. The CalcQtyByHoldRatio overloads
 * set a command item's Qty from a target share of NAV; the class keeps no fields of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract.LDproto;
using System.Data;
using WELVAVEX.Client.MessageManager;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    /// <summary>
    /// 
    /// 篮子交易基础功能
    /// 
    /// </summary>
    public class SwitchTradeBaseModel
    {
        /// <summary>
        /// 计算所有账户的数量
        /// </summary>
        /// <param name="param"></param>
        /// <param name="accounts"></param>
        public void CalcQty(SwitchParam param, ref List<CalcPositionInfo> accounts)
        {
            // Null input changes nothing. Otherwise each entry in the list is updated in place, so
            // the caller reads the results from the same objects.
            if (param == null || accounts == null)
            {
                return;
            }
            foreach (var f in accounts)
            {

                // ProductNAV and PositionQty start as the entry's own NAV and current quantity.
                // The quantity step may later overwrite ProductNAV with the NAV base of the chosen
                // policy.
                f.ProductNAV = f.NAV;
                f.PositionQty = f.Current_qty;
                //新显示：标识，类型，单位，分配策略
                f.QtyTypeName = param.QtyTypeName;
                // QtyTypeValue is the raw Volume as text, for example a Volume of 5 shows as "5".
                // Its meaning comes from QtyTypeUnit and the policy.
                f.QtyTypeValue = param.Volume.ToString();
                f.QtyTypeUnit = param.QtyTypeUnit;
                f.AllotType = param.AllotType;
                f.BasketName = param.BasketName;

                // The five plain target-ratio policies do no quantity work here. Volume is stored
                // as the target percent on the matching field, and CalcParam returns early for
                // these policies, so CalcQty and CalcAmt keep their previous values.
                // TargetCostRatio is not among them and goes through the full calculation.
                if (param.CreatePolicy == CreatePolicy.TargetNavRatio)
                {
                    f.Target_hold_nav_ratio = param.Volume;
                    LogHelper.Logger.Debug("调仓计算数量:" + param.CreatePolicy + ":" + param.Volume);
                }
                else if (param.CreatePolicy == CreatePolicy.TargetBeginEvaluNavRatio)
                {
                    f.Target_hold_begin_evalu_nav_ratio = param.Volume;
                    LogHelper.Logger.Debug("调仓计算数量:" + param.CreatePolicy + ":" + param.Volume);
                }
                else if (param.CreatePolicy == CreatePolicy.TargetProdNavRatio)
                {
                    f.Prod_Target_hold_nav_ratio = param.Volume;
                    LogHelper.Logger.Debug("调仓计算数量:" + param.CreatePolicy + ":" + param.Volume);
                }
                else if (param.CreatePolicy == CreatePolicy.TargetProdBeginNavRatio)
                {
                    f.Prod_Target_hold_begin_nav_ratio = param.Volume;
                    LogHelper.Logger.Debug("调仓计算数量:" + param.CreatePolicy + ":" + param.Volume);
                }
                else if (param.CreatePolicy == CreatePolicy.TargetProdBeginEvaluNavRatio)
                {
                    f.Prod_Target_hold_begin_evlua_nav_ratio = param.Volume;
                    LogHelper.Logger.Debug("调仓计算数量:" + param.CreatePolicy + ":" + param.Volume);
                }
                else
                {
                    // The private overload also reports the price and the account record through
                    // ref arguments. CalcQty reads its results from the fields set on the entry
                    // instead.
                    AccountData accInfo = null;
                    double accPrice = 0;
                    CalcAccountQty(param, f, ref accPrice, ref accInfo);
                }
                //调仓对当前委托与期初持仓的价格份额影响
                this.CalcParam(param, f);
            }
        }

        /// <summary>
        /// 计算账户数量
        /// </summary>
        /// <param name="param"></param>
        /// <param name="account"></param>
        /// <param name="accPrice"></param>
        /// <param name="accountInfo"></param>
        /// <returns></returns>
        private long CalcAccountQty(SwitchParam param, CalcPositionInfo account, ref double accPrice, ref AccountData accountInfo)
        {
            // Returns the absolute raw quantity before lot rounding. The rounded quantity goes to
            // account.CalcQty and its money value to account.CalcAmt. accPrice comes back as the
            // rate-converted price per share, and accountInfo as the account record found for the
            // entry's product, asset account and group numbers.
            long orderQty = 0;
            double tdy_curr_total_nav_asset = 0;
            // CalcQty and CalcAmt are zeroed first, so every early return leaves the entry with no
            // quantity and no amount.
            account.CalcQty = 0;
            account.CalcAmt = 0;
            accountInfo = DC.AccountDC.Ins.FastFindFirst(new AccountKey(account.Product_No, account.AssetAccoNo, account.Exch_group_No));
            // Without the account record or its product nothing more is computed, and the result
            // is 0.
            if (accountInfo == null || accountInfo.Product == null)
            {
                return orderQty;
            }

            //验证该账户该证券是否与设置方向冲突，不支持则跳过该账户
            if (!Valide(account, param))
            {
                // When Valide rejects the entry, only the direction is set, for display. It is
                // SELL for a sell whose negative direction is short sell or sell-to-repay, and BUY
                // for a buy whose positive direction is margin buy or one of the buy-to-return
                // codes. Otherwise it is 0, and the quantity stays 0.
                if (param.Dir == (int)Direction.SELL && (param.NegativeDir == (int)RZRQDirection.融券卖出 || param.NegativeDir == (int)RZRQDirection.卖券还款))
                {
                    account.Dir = (int)Direction.SELL;
                }
                else if (param.Dir == (int)Direction.BUY && (param.PositiveDir == (int)RZRQDirection.融资买入 || param.PositiveDir == (int)RZRQDirection.买券还券 || param.PositiveDir == (int)RZRQDirection.买券还券专项))
                {
                    account.Dir = (int)Direction.BUY;
                }
                else
                {
                    account.Dir = 0;
                }
                return orderQty;
            }

            // The cached quote is read up front because the command-price clamp below needs it
            // even when Last_price is already set.
            QuotationData quot = QuotationDataCenter.Instance.GetLastQuotation(account.StockCodeNo, account.Exchange_no, account.StockCode);
            // A Last_price below 1E-06 counts as missing. The quote is then requested
            // synchronously if the cache has none. The previous close stands in when the new price
            // is 0, and quote prices are divided by PriceUnit, for example 1234 with a unit of 100
            // gives 12.34.
            if (account.Last_price < 1E-06)
            {
                if (quot == null)
                {
                    quot = QuotationDataCenter.Instance.SyncRequestStockQuotation(account.Exchange_no, account.StockCode);
                }
                if (quot != null)
                    account.Last_price = quot.stockData.NewPrice == 0 ? (quot.stockData.PrevClose / (double)quot.stockData.PriceUnit) : (quot.stockData.NewPrice / (double)quot.stockData.PriceUnit);
            }

            // In command mode the working price is Last_price lowered by the product's
            // CommNoLimitPriceRatio, for example 10.00 with a ratio of 0.02 gives 9.80, and it is
            // then kept inside the daily limits. Outside command mode it is simply Last_price.
            if (param.IsCommand)
            {
                double no_limit_price_ratio = accountInfo.Product.CommNoLimitPriceRatio;
                double priceSell = account.Last_price * (1 - no_limit_price_ratio);
                //下面是涨停跌停限价,不包括688
                if (quot != null)
                {
                    // Stock types 21 to 45 inclusive skip the limit clamp. A limit of 0 in the
                    // quote disables that side of the clamp.
                    if (account.Stock_type < 21 || account.Stock_type > 45)
                    {
                        // Example: a 9.80 working price with a down limit of 9.90 is raised to
                        // 9.90. A price above the up limit is lowered to it in the same way.
                        if (priceSell > quot.stockData.UpPrice / (double)quot.stockData.PriceUnit && quot.stockData.UpPrice > 0)
                            priceSell = quot.stockData.UpPrice / (double)quot.stockData.PriceUnit;
                        if (priceSell < quot.stockData.DownPrice / (double)quot.stockData.PriceUnit && quot.stockData.DownPrice > 0)
                            priceSell = quot.stockData.DownPrice / (double)quot.stockData.PriceUnit;
                    }
                }
                account.FloatPrice = priceSell;
            }
            else
                account.FloatPrice = account.Last_price;
            account.NewCalculateHoldPandl();
            // For HKGT and HSGT the price is snapped to the tick from the HK minimum-price table.
            // The row must match the stock type and hold begin_price <= price < end_price, and the
            // tick defaults to 0.001 when no row matches. The tick is kept in step_price; other
            // exchanges are just rounded to the entry's Precision.
            if (account.Exchange_no == (int)StockExchangeType.HKGT || account.Exchange_no == (int)StockExchangeType.HSGT)
            {
                float priceUnit;
                var data = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= account.FloatPrice && account.FloatPrice < o.end_price && account.Stock_type == o.stock_type);
                if (data != null)
                {
                    priceUnit = (float)data.step_price;
                }
                else
                {
                    priceUnit = 0.001f;
                }
                int precision = CalculateHelper.GetPrecision(priceUnit);
                account.FloatPrice = CalculateHelper.GetHKPrice(account.FloatPrice, priceUnit, precision);
                account.step_price = priceUnit;
            }
            else
            {
                account.FloatPrice = Math.Round(account.FloatPrice, account.Precision);
            }
            // accPrice converts the snapped price with the rate for this account, exchange,
            // direction and currency. Every amount below is divided by it, so with a rate of 1 it
            // equals FloatPrice.
            accPrice = account.FloatPrice * DC.HKRateDC.Ins.GetRate(new AccountKey(account.Product_No, account.AssetAccoNo, account.Exch_group_No), account.Exchange_no, param.Dir, account.CurrencyType);
            // A stock in the special quotation list has accPrice divided by its quot_calc_unit,
            // for example 100 / 10 = 10, and the unit is kept on the entry.
            var baseQuot = SystemFunctionCenter.Instance.SpecStockQuotList.FirstOrDefault(p => p.stock_code == account.StockCode);
            if (baseQuot != null)
            {
                accPrice = accPrice / baseQuot.quot_calc_unit;
                account.QuotCalcUnit = baseQuot.quot_calc_unit;
            }

            //处理打折系数
            var discountCoeffi = account.DiscountCoeffi < 1E-06 ? 1 : account.DiscountCoeffi;
            // A DiscountCoeffi below 1E-06 counts as 1, so an unset coefficient does not zero the
            // NAV-based quantities. BasketTotalAmt scales Volume by 10000 into money, splits it
            // across accounts with GetAllotRatio, and weights it by the stock's share of the
            // account's basket sum. Example: ComposRatio 20, sum 100, allot ratio 0.5, Volume 100,
            // accPrice 10 gives 0.2 × 0.5 × 1,000,000 / 10 = 10,000 shares.
            if (param.CreatePolicy == CreatePolicy.BasketTotalAmt)
            {
                //篮子金额（比例算法）
                //篮子金额（平均算法）
                if (param.BasketInfo != null && param.DicAccountSumValue != null && CalculateHelper.ZeroJudge(accPrice))
                {
                    double accSumValue = 0;
                    // The basket sum is looked up by the account record's asset account number. A
                    // missing key leaves 0, and the quantity is then 0.
                    param.DicAccountSumValue.TryGetValue(accountInfo.AssetAccount.No, out accSumValue);
                    if (accSumValue != 0)
                    {
                        //按名义指定数量
                        if (param.BasketInfo.WeightType == (int)BasketWeightType.BasketQty)
                        {
                            // For quantity weights the stock's weight is its file value FileQty ×
                            // accPrice over the sum, for example 500 shares at 10 against 20,000
                            // gives 0.25. The price cancels in the formula, so the result follows
                            // FileQty.
                            orderQty = Convert.ToInt64((account.FileQty * accPrice / accSumValue * GetAllotRatio(param, account) * param.Volume * 10000 / accPrice));
                        }
                        else
                        {
                            orderQty = Convert.ToInt64((account.ComposRatio / accSumValue * GetAllotRatio(param, account) * param.Volume * 10000 / accPrice));
                        }
                    }
                    else
                    {
                        orderQty = 0;
                    }
                    // The log line lists every input of the formula, so a surprising quantity can
                    // be traced from the debug log alone.
                    LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓篮子计算,账户:{0},权重类型:{1},总持仓:{2},文件数量:{3},计算价格:{4},分配方式:{5},账户总数:{6},持仓总数{7},账户权重{8},账户总权重{9},净资产:{10},账户总净资产:{11},数量参数:{12},成分比例:{13},结果:{14}。",
                        account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, param.BasketInfo.WeightType, accSumValue, account.FileQty, accPrice, param.AllotTye, param.AccountCount, param.PosiCount, account.AccountWeight, param.TotalAccountWeight, account.NAV, param.TotalAccountNav, param.Volume, account.ComposRatio, orderQty));
                }
            }
            else if (param.CreatePolicy == CreatePolicy.BasketAmount)
            {
                // BasketAmount treats Volume as a basket count: each file quantity is multiplied
                // by it, for example 300 × 2 = 600 shares, with no price or account weighting.
                orderQty = Convert.ToInt64(account.FileQty * param.Volume);
                account.OtherStr = string.Format("篮子数量:{0}", account.FileQty);
                LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓篮子计算," + account.FileQty + "_" + param.Volume + ":" + orderQty));
            }
            else if (param.CreatePolicy == CreatePolicy.BasketAmt)
            {
                // BasketAmt is BasketTotalAmt without the GetAllotRatio split, so each account
                // gets the full Volume × 10000 amount, weighted by the stock's share of its basket
                // sum.
                if (param.BasketInfo != null && param.DicAccountSumValue != null && CalculateHelper.ZeroJudge(accPrice))
                {
                    double accSumValue = 0;
                    param.DicAccountSumValue.TryGetValue(accountInfo.AssetAccount.No, out accSumValue);
                    if (accSumValue != 0)
                    {
                        if (param.BasketInfo.WeightType == (int)BasketWeightType.BasketQty)
                        {
                            orderQty = Convert.ToInt64((account.FileQty * accPrice / accSumValue * param.Volume * 10000 / accPrice));
                            account.OtherStr = string.Format("文件数量:{0}, 总持仓:{1}", account.FileQty, accSumValue);
                        }
                        else
                        {
                            orderQty = Convert.ToInt64((account.ComposRatio / accSumValue * param.Volume * 10000 / accPrice));
                            account.OtherStr = string.Format("成分比例:{0}, 总持仓:{1}", account.ComposRatio, accSumValue);
                        }
                    }
                    else
                    {
                        orderQty = 0;
                    }

                    LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓篮子计算,账户:{0},权重类型:{1},总持仓:{2},文件数量:{3},计算价格:{4},数量参数:{5},成分比例:{6},结果:{7}。",
                        account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, param.BasketInfo.WeightType, accSumValue, account.FileQty, accPrice, param.Volume, account.ComposRatio, orderQty));
                }
            }
            else if (param.CreatePolicy == CreatePolicy.BasketNavRatio || param.CreatePolicy == CreatePolicy.BasketBeginEvaluNavRatio ||
               param.CreatePolicy == CreatePolicy.BasketProdNavRatio || param.CreatePolicy == CreatePolicy.BasketProdBeginNavRatio || param.CreatePolicy == CreatePolicy.BasketProdBeginEvaluNavRatio)
            {
                //篮子净值比例（比例算法）
                var nav = GetNavByCreatePolicy(accountInfo, param.CreatePolicy);
                // The NAV-ratio basket policies take their base from GetNavByCreatePolicy, so one
                // branch covers the group, product, beginning and evaluated NAV variants. Example:
                // nav 10,000,000, discount 1, Volume 5, share 0.2, accPrice 20 gives 10,000,000 ×
                // 0.05 × 0.2 / 20 = 5,000 shares.
                account.ProductNAV = nav;
                if (param.BasketInfo != null && param.DicAccountSumValue != null && CalculateHelper.ZeroJudge(accPrice))
                {
                    double accSumValue = 0;
                    param.DicAccountSumValue.TryGetValue(accountInfo.AssetAccount.No, out accSumValue);
                    if (accSumValue != 0)
                    {
                        if (param.BasketInfo.WeightType == (int)BasketWeightType.BasketQty)
                        {
                            orderQty = Convert.ToInt64((account.FileQty * accPrice / accSumValue * nav * discountCoeffi * param.Volume / 100 / accPrice));
                        }
                        else
                        {
                            orderQty = Convert.ToInt64((account.ComposRatio / accSumValue * nav * discountCoeffi * param.Volume / 100 / accPrice));
                        }
                    }
                    else
                    {
                        orderQty = 0;
                    }
                    LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓篮子计算,账户:{0},权重类型:{1},总持仓:{2},文件数量:{3},计算价格:{4},净资产:{5},数量参数:{6},成分比例:{7},结果:{8}。",
                        account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, param.BasketInfo.WeightType, accSumValue, account.FileQty, accPrice, nav, param.Volume, account.ComposRatio, orderQty));
                }
            }
            else if (param.CreatePolicy == CreatePolicy.BasketTargetNavRatio || param.CreatePolicy == CreatePolicy.BasketTargetBeginEvaluNavRatio ||
                param.CreatePolicy == CreatePolicy.BasketTargetProdNavRatio || param.CreatePolicy == CreatePolicy.BasketTargetProdBeginNavRatio ||
                param.CreatePolicy == CreatePolicy.BasketTargetProdBeginEvaluNavRatio)
            {
                //目标到篮子净值比例(普通交易)（比例算法）
                //目标到篮子特殊情况处理期初
                if (param.DicAccountSumValue != null && CalculateHelper.ZeroJudge(accPrice))
                {
                    // Target-to-basket policies subtract the current holding amount, so the sign
                    // of orderQty gives the direction. fileQtyOrRatio is FileQty × accPrice for
                    // quantity weights and ComposRatio otherwise. Example: nav 1,000,000, share
                    // 0.3, Volume 50, holding 100,000, accPrice 10 gives (150,000 − 100,000) / 10
                    // = 5,000 to buy.
                    var nav = GetNavByCreatePolicy(accountInfo, param.CreatePolicy);
                    double accSumValue = 0;
                    // This branch looks the sum up by account.AssetAccoNo, while the other basket
                    // branches use the account record's asset account number.
                    param.DicAccountSumValue.TryGetValue(account.AssetAccoNo, out accSumValue);
                    var fileQtyOrRatio = param.BasketInfo.WeightType == (int)BasketWeightType.BasketQty ? account.FileQty * accPrice : account.ComposRatio;
                    if (accSumValue != 0)
                    {
                        orderQty = Convert.ToInt64((fileQtyOrRatio / accSumValue * nav * discountCoeffi * param.Volume / 100 - account.CalcHolding_amt) / accPrice);
                        account.ProductNAV = nav;
                    }
                    else if (fileQtyOrRatio == 0)
                    {
                        // With a zero basket sum and a zero weight the whole holding is sold, for
                        // example a 60,000 holding at 10 gives −6,000. ProductNAV is set to the
                        // negative holding amount, and a zero sum with a nonzero weight gives 0.
                        orderQty = Convert.ToInt64((0 - account.CalcHolding_amt) / accPrice);
                        account.ProductNAV = 0 - account.CalcHolding_amt;

                    }
                    else
                    {
                        orderQty = 0;
                    }
                    LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓篮子计算,账户:{0},权重类型:{1},总持仓:{2},文件数量:{3},计算价格:{4},净资产:{5},市值:{6},数量参数:{7},成分比例:{8},结果:{9}。",
                        account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, param.BasketInfo.WeightType, accSumValue, account.FileQty, accPrice, nav, account.CalcHolding_amt, param.Volume, account.ComposRatio, orderQty));
                }
            }
            else if (param.CreatePolicy == CreatePolicy.BasketPosiRatio)
            {
                //篮子当前持仓比例(普通交易)
                orderQty = Convert.ToInt64(account.Current_qty * param.Volume / 100);
                // BasketPosiRatio takes Volume percent of the current quantity, for example 2,000
                // × 30 / 100 = 600. Convert.ToInt64 rounds half to even, so 2.5 becomes 2.
                account.PositionQty = account.Current_qty;
                LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓篮子计算," + account.Current_qty + "_" + param.Volume + ":" + orderQty));
            }
            else if (param.CreatePolicy == CreatePolicy.BasketSingleNavRatio || param.CreatePolicy == CreatePolicy.BasketSingleBeginEvaluNavRatio
                || param.CreatePolicy == CreatePolicy.BasketSingleProductAssetChange)
            {
                //篮子净值比例（直接计算）
                var nav = GetNavByCreatePolicy(accountInfo, param.CreatePolicy);
                // The single NAV-ratio policies skip basket weighting and use nav × discount ×
                // Volume / 100 / accPrice. Example: 2,000,000 × 1 × 3 / 100 / 15 = 4,000 shares;
                // when ZeroJudge(accPrice) is false the quantity stays 0.
                account.ProductNAV = nav;
                if (CalculateHelper.ZeroJudge(accPrice))
                {
                    orderQty = Convert.ToInt64(nav * discountCoeffi * param.Volume / 100 / accPrice);
                }
                LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓篮子计算," + nav + "_" + param.Volume + "_" + accPrice + ":" + orderQty));
            }
            else if (param.CreatePolicy == CreatePolicy.BasketSingleTargetNavRatio || param.CreatePolicy == CreatePolicy.BasketSingleTargetBeginEvaluNavRatio
                || param.CreatePolicy == CreatePolicy.BasketSingleTargetProdNavRatio || param.CreatePolicy == CreatePolicy.BasketSingleTargetProdBeginNavRatio ||
                param.CreatePolicy == CreatePolicy.BasketSingleTargetProdBeginEvaluNavRatio)
            {
                //目标到篮子净值比例(普通交易)（直接计算）
                //目标到篮子特殊情况处理期初
                accPrice = GetCalcPrice(account,param);
                // accPrice is replaced by GetCalcPrice, which for these target policies is
                // Last_price times the rate. The command discount, tick snapping and
                // quot_calc_unit division above therefore do not apply to this branch.
                if (CalculateHelper.ZeroJudge(accPrice))
                {
                    var nav = GetNavByCreatePolicy(accountInfo, param.CreatePolicy);
                    orderQty = Convert.ToInt64((nav * discountCoeffi * param.Volume / 100 - account.CalcHolding_amt) / accPrice);
                    account.ProductNAV = nav;
                    LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓篮子计算," + nav + "_" + param.Volume + "_" + account.CalcHolding_amt + "_" + accPrice + ":" + orderQty));
                }
            }
            else if (param.CreatePolicy == CreatePolicy.BasketBeginRatio)
            {
                //篮子上日总资产比例（比例算法）
                if (param.BasketInfo != null && param.DicAccountSumValue != null && CalculateHelper.ZeroJudge(accPrice))
                {
                    double accSumValue = 0;
                    param.DicAccountSumValue.TryGetValue(accountInfo.AssetAccount.No, out accSumValue);
                    if (accSumValue != 0)
                    {
                        // BasketBeginRatio handles a buy whose positive direction is neither
                        // margin buy nor short sell by spending Volume percent of the beginning
                        // capital, weighted by basket share. Example: share 0.25, Volume 40,
                        // BeginAmt 1,000,000, accPrice 10 gives 10,000 shares. A sell takes the
                        // same fraction of Begin_qty, and any other direction gives 0.
                        if (param.Dir == Direction.BUY && param.PositiveDir != (int)RZRQDirection.融资买入 && param.PositiveDir != (int)RZRQDirection.融券卖出)
                        {
                            if (param.BasketInfo.WeightType == (int)BasketWeightType.BasketQty)
                            {
                                orderQty = Convert.ToInt64((account.FileQty * accPrice / accSumValue * (param.Volume / 100)) * accountInfo.Capital.BeginAmt / accPrice);
                            }
                            else
                            {
                                orderQty = Convert.ToInt64((account.ComposRatio / accSumValue * (param.Volume / 100)) * accountInfo.Capital.BeginAmt / accPrice);
                            }
                        }
                        else if (param.Dir == Direction.SELL && param.NegativeDir != (int)RZRQDirection.融资买入 && param.NegativeDir != (int)RZRQDirection.融券卖出)
                        {
                            if (param.BasketInfo.WeightType == (int)BasketWeightType.BasketQty)
                            {
                                orderQty = Convert.ToInt64((account.FileQty * accPrice / accSumValue * (param.Volume / 100)) * account.Begin_qty);
                            }
                            else
                            {
                                orderQty = Convert.ToInt64((account.ComposRatio / accSumValue * (param.Volume / 100)) * account.Begin_qty);
                            }
                        }
                        else
                        {
                            orderQty = 0;
                        }
                    }
                    else
                    {
                        orderQty = 0;
                    }
                    LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓篮子计算,账户:{0},权重类型:{1},总持仓:{2},文件数量:{3},计算价格:{4},方向:{5},正方向:{6},负方向:{7},期初资金:{8},期初数量:{9},数量参数:{10},成分比例:{11},结果:{12}。",
                        account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, param.BasketInfo.WeightType, accSumValue, account.FileQty, accPrice, param.Dir, param.PositiveDir, param.NegativeDir, accountInfo.Capital.BeginAmt, account.Begin_qty, param.Volume, account.ComposRatio, orderQty));
                }

            }
            else if (param.CreatePolicy == CreatePolicy.BasketSingleBeginRatio)
            {
                //篮子上日总资产比例（直接计算）
                if (param.Dir == Direction.BUY && param.PositiveDir != (int)RZRQDirection.融资买入 && param.PositiveDir != (int)RZRQDirection.融券卖出)
                {
                    // BasketSingleBeginRatio reprices buys with GetCalcPrice, which is FloatPrice
                    // times the rate for this non-target policy. Availableamt records how many
                    // shares the whole beginning capital would buy, for example 1,000,000 / 20 =
                    // 50,000. A sell records Begin_qty instead.
                    accPrice = GetCalcPrice(account, param);
                    if (accPrice == 0)
                    {
                        orderQty = 0;
                    }
                    else
                    {
                        orderQty = Convert.ToInt64(param.Volume / 100 * accountInfo.Capital.BeginAmt / accPrice);
                        account.Availableamt = Convert.ToInt64(accountInfo.Capital.BeginAmt / accPrice);
                    }
                }
                else if (param.Dir == Direction.SELL && param.NegativeDir != (int)RZRQDirection.融资买入 && param.NegativeDir != (int)RZRQDirection.融券卖出)
                {
                    orderQty = Convert.ToInt64(param.Volume / 100 * account.Begin_qty);
                    account.Availableamt = account.Begin_qty;
                }
                else
                {
                    orderQty = 0;
                }
                LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓篮子计算,账户:{0},计算价格:{1},方向:{2},正方向:{3},负方向:{4},期初资金:{5},期初数量:{6},数量参数:{7},结果:{8}。",
                    account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, accPrice, param.Dir, param.PositiveDir, param.NegativeDir, accountInfo.Capital.BeginAmt, account.Begin_qty, param.Volume, orderQty));
            }
            else if (param.CreatePolicy == CreatePolicy.TargetBasketAmount)
            {
                //目标到篮子数量(普通交易) 
                orderQty = Convert.ToInt64(account.FileQty * param.Volume - account.Current_qty);
                // TargetBasketAmount aims at FileQty × Volume shares, so the order is the
                // difference to the current quantity: 500 × 4 − 1,200 = 800 to buy. A negative
                // result means a sell.
                account.OtherStr = string.Format("文件数量:{0},当前数量:{1}", account.FileQty, account.Current_qty);
                LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓篮子计算," + account.FileQty + "_" + param.Volume + "_" + account.Current_qty + ":" + orderQty));
            }
            //持仓
            else if (param.CreatePolicy == CreatePolicy.TotalAmt)
            {
                //初始总金额数量（比例算法）
                if (CalculateHelper.ZeroJudge(accPrice))
                {
                    // TotalAmt splits Volume × 10000 of money. The Average allot type uses
                    // GetAllotRatio alone, for example 1/4 × 2,000,000 / 25 = 20,000 with four
                    // positions, Volume 200 and accPrice 25. Other types also weight by the
                    // entry's holding amount over the account total.
                    if (param.AllotTye == (int)AllotType.Average)
                    {
                        orderQty = Convert.ToInt64((GetAllotRatio(param, account) * param.Volume * 10000 / accPrice));
                    }
                    else
                    {
                        // A missing account key leaves the total at 0, and a total below 0.0001
                        // gives a zero quantity rather than a division.
                        param.DicAccountSumValue.TryGetValue(account.AssetAccoNo, out tdy_curr_total_nav_asset);
                        if (tdy_curr_total_nav_asset < 0.0001)
                        {
                            orderQty = 0;
                        }
                        else
                        {
                            orderQty = Convert.ToInt64((account.CalcHolding_amt / tdy_curr_total_nav_asset * GetAllotRatio(param, account) * param.Volume * 10000 / accPrice));
                        }
                    }
                    LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓持仓计算,账户:{0},计算价格:{1},分配方式:{2},账户总数:{3},持仓总数{4},账户权重{5},账户总权重{6},净资产:{7},账户总净资产:{8},数量参数:{9},结果:{10}。",
                        account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, accPrice, param.AllotTye, param.AccountCount, param.PosiCount, account.AccountWeight, param.TotalAccountWeight, account.NAV, param.TotalAccountNav, param.Volume, orderQty));
                }
            }
            else if (param.CreatePolicy == CreatePolicy.TotalQty)
            {
                //初始总数量(比例算法) 
                if (param.AllotTye == (int)AllotType.Average)
                {
                    // TotalQty splits Volume as shares, so the Average case needs no price: a
                    // quarter of 1,000 is 250. The weighted case needs ZeroJudge(accPrice) to hold
                    // and uses holding amount over the account total.
                    orderQty = Convert.ToInt64((GetAllotRatio(param, account) * param.Volume));
                }
                else
                {
                    if (CalculateHelper.ZeroJudge(accPrice))
                    {
                        param.DicAccountSumValue.TryGetValue(account.AssetAccoNo, out tdy_curr_total_nav_asset);
                        if (tdy_curr_total_nav_asset < 0.0001)
                        {
                            orderQty = 0;
                        }
                        else
                        {
                            orderQty = Convert.ToInt64((account.CalcHolding_amt / tdy_curr_total_nav_asset * GetAllotRatio(param, account) * param.Volume));
                        }
                    }
                }
                LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓持仓计算,账户:{0},总持仓:{1},持仓金额:{2},计算价格:{3},分配方式:{4},账户总数:{5},持仓总数:{6},账户权重:{7},账户总权重{8},净资产:{9},账户总净资产:{10},数量参数:{11},结果:{12}。",
                        account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, tdy_curr_total_nav_asset, account.CalcHolding_amt, accPrice, param.AllotTye, param.AccountCount, param.PosiCount, account.AccountWeight, param.TotalAccountWeight, account.NAV, param.TotalAccountNav, param.Volume, orderQty));
            }
            else if (param.CreatePolicy == CreatePolicy.PositionRatio)
            {
                //当前持仓比例(普通交易)
                orderQty = Convert.ToInt64(account.Current_qty * param.Volume / 100);
                // PositionRatio is the same percent-of-current-quantity rule as BasketPosiRatio,
                // for example 1,000 × 25 / 100 = 250.
                account.PositionQty = account.Current_qty;
                LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓持仓计算," + account.Current_qty + "_" + param.Volume + ":" + orderQty));
            }
            else if (param.CreatePolicy == CreatePolicy.ProdNavRatio)
            {
                //产品净值比例（比例算法；直接可重复计算）
                var nav = GetNavByCreatePolicy(accountInfo, param.CreatePolicy);
                if (CalculateHelper.ZeroJudge(accPrice))
                {
                    if (param.AllotTye == (int)AllotType.Average)
                    {
                        // ProdNavRatio with Average splits the NAV share over the account's
                        // position count, looked up under AssetAccoNo + "-" + Exch_group_No.
                        // Example: nav 5,000,000, Volume 6, count 3, accPrice 10 gives 10,000
                        // shares. Position weights by holding amount over the account total, and
                        // other allot types take the whole share.
                        int mark = param.DicAccountPosiCount[account.AssetAccoNo + "-" + account.Exch_group_No];
                        orderQty = Convert.ToInt64(nav * discountCoeffi * param.Volume / mark / 100 / accPrice);
                    }
                    else if (param.AllotTye == (int)AllotType.Position)
                    {
                        param.DicAccountSumValue.TryGetValue(account.AssetAccoNo, out tdy_curr_total_nav_asset);
                        if (tdy_curr_total_nav_asset < 0.0001)
                        {
                            orderQty = 0;
                        }
                        else
                        {
                            orderQty = Convert.ToInt64(account.CalcHolding_amt / tdy_curr_total_nav_asset * nav * discountCoeffi * param.Volume / 100 / accPrice);
                        }
                    }
                    //比例算法不涉及总数量分配
                    else if (CalculateHelper.ZeroJudge(accPrice))
                    {
                        orderQty = Convert.ToInt64(nav * discountCoeffi * param.Volume / 100 / accPrice);
                        account.ProductNAV = nav;
                    }

                    account.ProductNAV = nav;
                }
                LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓持仓计算," + nav + "_" + param.Volume + "_" + param.AllotTye + "_" + accPrice + ":" + orderQty));
            }
            else if (param.CreatePolicy == CreatePolicy.NavRatio || param.CreatePolicy == CreatePolicy.BeginEvaluNavRatio ||
               param.CreatePolicy == CreatePolicy.ProdBeginNavRatio || param.CreatePolicy == CreatePolicy.ProdBeginEvaluNavRatio || param.CreatePolicy == CreatePolicy.ProductAssetChange)
            {
                //产品净值比例(普通交易)（比例算法，直接可重复计算）
                var nav = GetNavByCreatePolicy(accountInfo, param.CreatePolicy);
                // The group, beginning, product-beginning and asset-change bases all use nav ×
                // discount × Volume / 100 / accPrice. ProductNAV is updated only when the price
                // check passes.
                if (CalculateHelper.ZeroJudge(accPrice))
                {
                    orderQty = Convert.ToInt64(nav * discountCoeffi * param.Volume / 100 / accPrice);
                    account.ProductNAV = nav;
                }
                LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓持仓计算," + nav + "_" + param.Volume + "_" + accPrice + ":" + orderQty));
            }
            else if (param.CreatePolicy == CreatePolicy.SingleAccountAmt)
            {
                //按账户初始总金额(普通交易)（比例算法）
                if (CalculateHelper.ZeroJudge(accPrice))
                {
                    param.DicAccountSumValue.TryGetValue(account.AssetAccoNo, out tdy_curr_total_nav_asset);
                    if (tdy_curr_total_nav_asset < 0.0001)
                    {
                        orderQty = 0;
                    }
                    else
                    {
                        // SingleAccountAmt gives each account the full Volume × 10000, split
                        // across its stocks by holding amount. Example: a 100,000 holding of a
                        // 400,000 total, Volume 20, accPrice 25 gives 0.25 × 200,000 / 25 = 2,000.
                        orderQty = Convert.ToInt64(account.CalcHolding_amt / tdy_curr_total_nav_asset * param.Volume * 10000 / accPrice);
                    }
                    LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓持仓计算,账户:{0},总持仓:{1},持仓金额:{2},计算价格:{3},数量参数:{4},结果:{5}。",
                        account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, tdy_curr_total_nav_asset, account.CalcHolding_amt, accPrice, param.Volume, orderQty));
                }
            }
            else if (param.CreatePolicy == CreatePolicy.SingleAccountReservationAmtRatio)
            {
                //预留账户可用金额比例（比例算法）
                if (CalculateHelper.ZeroJudge(accPrice))
                {
                    // Command mode uses AvailableCommand in full, and otherwise Available ×
                    // AvliableRatio; the conditional binds before the multiplication, so the ratio
                    // only touches the non-command side.
                    double avliable = param.IsCommand ? accountInfo.Capital.AvailableCommand : accountInfo.Capital.Available * param.AvliableRatio;
                    param.DicAccountSumValue.TryGetValue(account.AssetAccoNo, out tdy_curr_total_nav_asset);
                    if (tdy_curr_total_nav_asset == 0)
                    {
                        orderQty = 0;
                    }
                    else
                    {
                        // Volume is the percent to keep in reserve. Example: 1,000,000 available,
                        // holding share 0.5, Volume 20, accPrice 10 gives 1,000,000 × 0.5 × 0.8 /
                        // 10 = 40,000.
                        orderQty = Convert.ToInt64(avliable * (account.CalcHolding_amt / tdy_curr_total_nav_asset) * (1 - param.Volume / 100) / accPrice);
                        account.OtherStr = string.Format("总持仓:{0},持仓金额:{1},可用:{2}",tdy_curr_total_nav_asset,account.CalcHolding_amt,avliable);
                    }
                    LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓持仓计算,账户:{0},总持仓:{1},持仓金额:{2},计算价格:{3},数量参数:{4},是否指令:{5},可用:{6},指令可用:{7},交易可用:{8},可用比例:{9},结果:{10}。",
                        account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, tdy_curr_total_nav_asset, account.CalcHolding_amt, accPrice, param.Volume, param.IsCommand, avliable, accountInfo.Capital.AvailableCommand, accountInfo.Capital.Available, param.AvliableRatio, orderQty));
                }
            }
            else if (param.CreatePolicy == CreatePolicy.TargetNavRatio || param.CreatePolicy == CreatePolicy.TargetBeginEvaluNavRatio ||
               param.CreatePolicy == CreatePolicy.TargetProdNavRatio || param.CreatePolicy == CreatePolicy.TargetProdBeginNavRatio || param.CreatePolicy == CreatePolicy.TargetProdBeginEvaluNavRatio)
            {
                //目标到净值比例(普通交易)（比例算法）
                accPrice = GetCalcPrice(account, param);
                if (CalculateHelper.ZeroJudge(accPrice))
                {
                    var nav = GetNavByCreatePolicy(accountInfo, param.CreatePolicy);
                    // Target NAV ratio example: (1,000,000 × 10 / 100 − 60,000) / 10 = 4,000 to
                    // buy. This branch is reached through the public single-entry CalcAccountQty,
                    // because CalcQty only stores these targets.
                    orderQty = Convert.ToInt64((nav * discountCoeffi * param.Volume / 100 - account.CalcHolding_amt) / accPrice);
                    account.ProductNAV = nav;
                    LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓持仓计算,账户:{0},净值:{1},持仓金额:{2},计算价格:{3},数量参数:{4},结果:{5}。",
                        account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, nav, account.CalcHolding_amt, accPrice, param.Volume, orderQty));
                }
            }
            else if (param.CreatePolicy == CreatePolicy.TargetCostRatio)
            {
                //目标到成本比例(普通交易)（比例算法）
                accPrice = GetCalcPrice(account, param);
                if (CalculateHelper.ZeroJudge(accPrice))
                {
                    var nav = GetNavByCreatePolicy(accountInfo, param.CreatePolicy);
                    // TargetCostRatio measures the gap against Current_cost_amt instead of the
                    // holding amount, with the product NAV as base. GetCalcPrice treats it as
                    // non-target and prices it at FloatPrice.
                    orderQty = Convert.ToInt64((nav * discountCoeffi * param.Volume / 100 - account.Current_cost_amt) / accPrice);
                    account.ProductNAV = nav;
                    LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓持仓计算,账户:{0},净值:{1},成本金额:{2},计算价格:{3},数量参数:{4},结果:{5}。",
                        account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, nav, account.Current_cost_amt, accPrice, param.Volume, orderQty));
                }
            }
            else if (param.CreatePolicy == CreatePolicy.BeginRatio)
            {
                //上日总资产比例(普通交易) 
                if (param.AllotTye == (int)AllotType.Average)
                {
                    // With Average allotment a qualifying buy spends Volume percent of beginning
                    // capital, for example 1,000,000 × 5 / 100 / 10 = 5,000. When the buy test
                    // fails, any negative direction other than margin buy or short sell sells
                    // Volume percent of Begin_qty, whatever param.Dir is.
                    if (param.Dir == Direction.BUY && param.PositiveDir != (int)RZRQDirection.融资买入 && param.PositiveDir != (int)RZRQDirection.融券卖出)
                    {
                        orderQty = CalculateHelper.ZeroJudge(accPrice) ? Convert.ToInt64(accountInfo.Capital.BeginAmt * param.Volume / 100 / accPrice) : 0;
                    }
                    else if (param.NegativeDir != (int)RZRQDirection.融资买入 && param.NegativeDir != (int)RZRQDirection.融券卖出)
                    {
                        orderQty = Convert.ToInt64(account.Begin_qty * param.Volume / 100);
                    }
                    else
                    {
                        orderQty = 0;
                    }
                }
                else
                {
                    if (CalculateHelper.ZeroJudge(accPrice))
                    {
                        param.DicAccountSumValue.TryGetValue(account.AssetAccoNo, out tdy_curr_total_nav_asset);
                        if (tdy_curr_total_nav_asset < 0.0001)
                        {
                            orderQty = 0;
                        }
                        else
                        {
                            // The other allot types first weight by holding amount over the
                            // account total. They then apply the buy rule or the sell rule with an
                            // explicit SELL check, and give 0 for anything else.
                            if (param.Dir == Direction.BUY && param.PositiveDir != (int)RZRQDirection.融资买入 && param.PositiveDir != (int)RZRQDirection.融券卖出)
                            {
                                orderQty = Convert.ToInt64((account.CalcHolding_amt / tdy_curr_total_nav_asset * (param.Volume / 100)) * accountInfo.Capital.BeginAmt / accPrice);
                            }
                            else if (param.Dir == Direction.SELL && param.NegativeDir != (int)RZRQDirection.融资买入 && param.NegativeDir != (int)RZRQDirection.融券卖出)
                            {
                                orderQty = Convert.ToInt64((account.CalcHolding_amt / tdy_curr_total_nav_asset * (param.Volume / 100)) * account.Begin_qty);
                            }
                            else
                            {
                                orderQty = 0;
                            }
                        }
                    }
                }
                LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓持仓计算,账户:{0},总持仓:{1},方向:{2},正方向:{3},负方向:{4},计算价格:{5},分配方式:{6},期初金额:{7},期初数量:{8},持仓金额:{9},数量参数:{10},结果:{11}。",
                    account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, tdy_curr_total_nav_asset, param.Dir, param.PositiveDir, param.NegativeDir, accPrice, param.AllotTye, accountInfo.Capital.BeginAmt, account.Begin_qty, account.CalcHolding_amt, param.Volume, orderQty));
            }
            else if (param.CreatePolicy == CreatePolicy.SingleBeginRatio)
            {
                //上日总资产比例（直接计算）
                if (param.Dir == Direction.BUY && param.PositiveDir != (int)RZRQDirection.融资买入 && param.PositiveDir != (int)RZRQDirection.融券卖出)
                {
                    // SingleBeginRatio buys at the accPrice computed above, while
                    // BasketSingleBeginRatio reprices with GetCalcPrice. Availableamt here gets
                    // the beginning capital amount itself.
                    if (accPrice == 0)
                    {
                        orderQty = 0;
                    }
                    else
                    {
                        orderQty = Convert.ToInt64(param.Volume / 100 * accountInfo.Capital.BeginAmt / accPrice);
                        account.Availableamt = accountInfo.Capital.BeginAmt;
                    }
                }
                else if (param.Dir == Direction.SELL && param.NegativeDir != (int)RZRQDirection.融资买入 && param.NegativeDir != (int)RZRQDirection.融券卖出)
                {
                    orderQty = Convert.ToInt64(param.Volume / 100 * account.Begin_qty);
                    account.Availableamt = account.Begin_qty;
                }
                else
                {
                    orderQty = 0;
                }
                LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓持仓计算,账户:{0},方向:{1},正方向:{2},负方向:{3},计算价格:{4},期初金额:{5},期初数量:{6},数量参数:{7},结果:{8}。",
                    account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, param.Dir, param.PositiveDir, param.NegativeDir, accPrice, accountInfo.Capital.BeginAmt, account.Begin_qty, param.Volume, orderQty));
            }
            // BUY and SELL take the dialog's positive or negative direction. Any other Dir, such
            // as a target, picks by sign: 5,000 takes PositiveDir, while −6,000 and 0 take
            // NegativeDir.
            if (param.Dir == Direction.BUY)
            {
                account.Dir = param.PositiveDir;
            }
            else if (param.Dir == Direction.SELL)
            {
                account.Dir = param.NegativeDir;
            }
            else
            {
                account.Dir = orderQty > 0 ? param.PositiveDir : param.NegativeDir;
            }
            // Only the magnitude continues, because the direction now carries the sign.
            orderQty = Math.Abs(orderQty);
            // QtyCheck applies lot rounding by direction, and the log records the raw and the
            // rounded quantity side by side.
            account.CalcQty = QtyCheck(orderQty, account, param, accountInfo);
            LogHelper.Logger.Debug(string.Format(param.CreatePolicy + "调仓零股处理,账户:{0},原数量:{1},计算数量:{2}", account.Product_No + "_" + account.AssetAccoNo + "_" + account.Exch_group_No, orderQty, account.CalcQty));
            // CalcAmt uses accPrice when ZeroJudge(LimtPrice) is false and LimtPrice otherwise,
            // for example 1,200 shares at 10.5 give 12,600.
            if (!CalculateHelper.ZeroJudge(account.LimtPrice))
            {
                account.CalcAmt = account.CalcQty * accPrice;
            }
            else
            {
                account.CalcAmt = account.CalcQty * account.LimtPrice;
            }
            // The value returned is the unrounded magnitude, not CalcQty.
            return orderQty;
        }

        /// <summary>
        /// 根据分配策略获取该账户的分配比例
        /// </summary>
        /// <param name="param"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        private double GetAllotRatio(SwitchParam param, CalcPositionInfo account)
        {
            // Returns the fraction of Volume given to this account. It is 0 for null input or an
            // allot type not handled below.
            if (param == null || account == null)
            {
                return 0;
            }
            double ratio = 0;

            switch (param.AllotTye)
            {
                case (int)AllotType.Average:
                    // Average divides by AccountCount for BasketTotalAmt and by PosiCount
                    // otherwise, so 4 gives 0.25.
                    if (param.CreatePolicy == CreatePolicy.BasketTotalAmt)
                    {
                        ratio = 1.0 / param.AccountCount;
                    }
                    else
                    {
                        ratio = 1.0 / param.PosiCount;
                    }
                    break;
                case (int)AllotType.UserWeight:
                    // UserWeight is the account weight over the total, for example 3 of 12 gives
                    // 0.25, and it stays 0 when the total is not positive.
                    if (param.TotalAccountWeight > 0)
                    {
                        ratio = account.AccountWeight / param.TotalAccountWeight;
                    }
                    break;
                case (int)AllotType.NetAssetWeight:
                    // NetAssetWeight is NAV over TotalAccountNav, for example 2,000,000 of
                    // 8,000,000 gives 0.25.
                    ratio = account.NAV / param.TotalAccountNav;
                    break;
            }
            return ratio;
        }

        /// <summary>
        /// Public entry for a single entry that runs the quantity step and then CalcParam. It does
        /// not copy display fields or store target ratios the way CalcQty does, so the five plain
        /// target-ratio policies reach their quantity branch through here.
        /// </summary>
        public void CalcAccountQty(SwitchParam param, CalcPositionInfo account)
        {
            double accPrice = 0;
            AccountData accountInfo = null;
            CalcAccountQty(param, account, ref accPrice, ref accountInfo);
            //调仓对当前委托与期初持仓的价格份额影响
            this.CalcParam(param, account);
        }

        /// <summary>
        /// 持仓比例设置数量
        /// </summary>
        /// <param name="Item"></param>
        public void CalcQtyByHoldRatio(BuyCommandInfo Item)
        {

            // The account and the stock position are both required. If either is missing Item is
            // left unchanged, so a stock with no position gets no quantity from this method.
            var accountInfo = DC.AccountDC.Ins.FastFindFirst(new AccountKey(Item.Product_No, Item.AssetAccoNo, Item.Exch_group_No));
            var posi = DC.PosiDC.Ins.StockPosi.FastFindFirst(new StockPosiKey(Item.Product_No, Item.AssetAccoNo, Item.Exch_group_No, Item.StockCodeNo));
            if (accountInfo == null || posi == null)
            {
                return;
            }
            double exchRate = 1;
            double targetValue = 0;
            StockPositionInfo p = null;
            if (posi != null)
            {
                p = new StockPositionInfo(posi);
                p.NewUpdateHolding();
            }
            // exchRate is the converted price per share, Last_price times the exchange's average
            // rate, and targetValue is the converted holding amount. Both come from a fresh
            // StockPositionInfo refreshed by NewUpdateHolding.
            exchRate = p == null ? 0 : p.Last_price * DC.HKRateDC.Ins.GetAvgRate(Item.Exchange_no);
            targetValue = p == null ? 0 : p.Holding_amt * DC.HKRateDC.Ins.GetAvgRate(Item.Exchange_no);

            // The gap is the money still needed: group NavAsset × TargetHoldNavRatio / 100 minus
            // the holding, for example 10,000,000 × 5 / 100 − 300,000 = 200,000. With
            // holdNavChangeType "pd" the product's nav_asset and TargetHoldPdNavRatio are used
            // instead.
            double gap = accountInfo.ExchGroup.NavAsset * Item.TargetHoldNavRatio / 100 - targetValue;
            if (Item.holdNavChangeType == "pd")
            {
                gap = accountInfo.Product.Nav.nav_asset * Item.TargetHoldPdNavRatio / 100 - targetValue;
            }
            // A gap below 1E-07 means the target sits below the holding. The buy quantity becomes
            // 0 and an error message sends the user to the sell list.
            if (gap < 1E-07)
            {
                gap = 0;
                MessageLogCenter.Instance.AddErrorMessage(Item.StockName + "  " + Item.StockCode + " 目标方向为卖出，请在卖出清单进行操作");
            }
            accountInfo.Product.CheckValidCommandPosi(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
            // isJy comes from the product's command-capital check for the operator's business
            // configuration. It decides below whether available command capital caps the quantity.
            bool isJy = accountInfo.Product.CheckValidCommandCapitl(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);

            // 200,000 / 25 gives 8,000 shares, which is then floored to a Min_Qty multiple, so
            // 8,050 becomes 8,000 with a lot of 100.
            long qty = (long)(gap / exchRate);
            qty = qty / Item.Min_Qty * Item.Min_Qty;
            long manx = qty;
            // The capital ceiling is AvailableCommand / exchRate when the item has a price and the
            // available amount is not negative, for example 150,000 / 25 = 6,000. Otherwise it
            // equals qty and caps nothing.
            if (Item.Last_price > 1E-07 && accountInfo.Capital.AvailableCommand >= 0)
            {
                manx = Convert.ToInt64(accountInfo.Capital.AvailableCommand / exchRate);
            }
            // With isJy the quantity is cut to the ceiling, so 8,000 becomes 6,000 in the example.
            if (qty > manx & isJy)
            {
                qty = manx;
            }
            // Qty is written while m_IsNeedChangeQtyParameter is false, and afterwards the flag is
            // set to true whatever it was before.
            Item.m_IsNeedChangeQtyParameter = false;
            Item.Qty = qty;
            Item.m_IsNeedChangeQtyParameter = true;
        }

        /// <summary>
        /// 持仓比例设置数量
        /// </summary>
        /// <param name="Item"></param>
        public void CalcQtyByHoldRatio(SellCommandInfo Item)
        {
            // This is the sell counterpart of the buy overload: the gap is negated, so a holding
            // above the target gives a positive quantity to sell.
            var accountInfo = DC.AccountDC.Ins.FastFindFirst(new AccountKey(Item.Product_No, Item.AssetAccoNo, Item.Exch_group_No));
            var posi = DC.PosiDC.Ins.StockPosi.FastFindFirst(new StockPosiKey(Item.Product_No, Item.AssetAccoNo, Item.Exch_group_No, Item.StockCodeNo));
            if (accountInfo == null || posi == null || Item == null)
            {
                return;
            }
            double exchRate = 1;
            double targetValue = 0;
            StockPositionInfo p = null;
            if (posi != null)
            {
                p = new StockPositionInfo(posi);
                p.NewUpdateHolding();
            }
            // The price and holding are converted with the exchange's average rate, as in the buy
            // overload.
            exchRate = p.Last_price * DC.HKRateDC.Ins.GetAvgRate(Item.Exchange_no);
            targetValue = p.Holding_amt * DC.HKRateDC.Ins.GetAvgRate(Item.Exchange_no);

            // The group base here is ExchGroup.Nav.nav_asset. Example: 5% of 10,000,000 is
            // 500,000, and with an 800,000 holding the gap is −300,000, negated below to 300,000.
            double gap = accountInfo.ExchGroup.Nav.nav_asset * Item.TargetHoldNavRatio / 100 - targetValue;
            if (Item.holdNavChangeType == "pd")
            {
                gap = accountInfo.Product.Nav.nav_asset * Item.TargetHoldPdNavRatio / 100 - targetValue;
            }
            // A positive gap means the target is above the holding. The sell quantity becomes 0
            // and an error message sends the user to the buy list.
            if (gap > 1E-07)
            {
                gap = 0;
                MessageLogCenter.Instance.AddErrorMessage(Item.StockName + "  " + Item.StockCode + " 目标方向为买，请在买入清单进行操作");
            }
            else
            {
                gap = -gap;
            }
            long qty = (long)(gap / exchRate);
            // The quantity is capped at the command available quantity, for example 300,000 / 25 =
            // 12,000 is cut to 11,250 if that is what is available.
            if (qty >= posi.CommAvailableQty)
            {
                qty = (long)posi.CommAvailableQty;
            }
            // Rounding down to MinUnit happens only when the remainder differs from that of the
            // available quantity. With 1,250 available, 730 becomes 700, while a capped 1,250
            // keeps its odd 50 so the whole holding can be sold.
            if (Math.Abs(qty % posi.Code.CodeInfo.MinUnit) != Math.Abs(posi.CommAvailableQty % posi.Code.CodeInfo.MinUnit))
            {
                qty = qty / posi.Code.CodeInfo.MinUnit * posi.Code.CodeInfo.MinUnit;
            }
            Item.m_IsNeedChangeQtyParameter = false;
            Item.Qty = qty;
            Item.m_IsNeedChangeQtyParameter = true;
        }

        /// <summary>
        /// 调整调仓对当前委托与期初持仓的价格份额影响
        /// </summary>
        /// <param name="param"></param>
        /// <param name="account"></param>
        public void CalcParam(SwitchParam param, CalcPositionInfo account)
        {
            // The display values are reset first, so an entry whose account is missing shows null
            // and "/". The branches below read CalcQty and CalcAmt, so this method must follow the
            // quantity step.
            account.QtyParam = null;
            account.QtyParamStr = "/";
            if (param.CreatePolicy == CreatePolicy.TargetNavRatio)
            {
                account.QtyParam = account.Target_hold_nav_ratio * account.DiscountCoeffi;
                // The plain target policies show the stored target percent times DiscountCoeffi as
                // a percentage, for example 5 × 0.9 = 4.5, shown as 4.50%. The raw coefficient is
                // used, so a coefficient of 0 is not replaced by 1.
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam / 100);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.TargetBeginEvaluNavRatio)
            {
                account.QtyParam = account.Target_hold_begin_evalu_nav_ratio * account.DiscountCoeffi;
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam / 100);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.TargetProdNavRatio)
            {
                account.QtyParam = account.Prod_Target_hold_nav_ratio * account.DiscountCoeffi;
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam / 100);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.TargetProdBeginNavRatio)
            {
                account.QtyParam = account.Prod_Target_hold_begin_nav_ratio * account.DiscountCoeffi;
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam / 100);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.TargetProdBeginEvaluNavRatio)
            {
                account.QtyParam = account.Prod_Target_hold_begin_evlua_nav_ratio * account.DiscountCoeffi;
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam / 100);
                return;
            }

            // The remaining policies need the account record for NAV and capital. Without it the
            // reset values stay.
            var accInfo = DC.AccountDC.Ins.FastFindFirst(new AccountKey(account.Product_No, account.AssetAccoNo, account.Exch_group_No));
            if (accInfo == null || accInfo.Product == null)
            {
                return;
            }

            if (param.CreatePolicy == CreatePolicy.BasketTotalAmt)
            {
                //篮子金额（比例算法）
                account.QtyParam = account.CalcAmt;
                // The amount policies show the computed money with a 元 suffix, for example
                // 12345.6元.
                account.QtyParamStr = string.Format("{0}元", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.BasketAmount)
            {
                // BasketAmount shows the share count in QtyParam and keeps "/" as the text.
                account.QtyParam = account.CalcQty;
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.BasketAmt)
            {
                account.QtyParam = account.CalcAmt;
                account.QtyParamStr = string.Format("{0}元", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.BasketNavRatio || param.CreatePolicy == CreatePolicy.BasketBeginEvaluNavRatio ||
               param.CreatePolicy == CreatePolicy.BasketProdNavRatio || param.CreatePolicy == CreatePolicy.BasketProdBeginNavRatio || param.CreatePolicy == CreatePolicy.BasketProdBeginEvaluNavRatio || param.CreatePolicy == CreatePolicy.BasketSingleProductAssetChange)
            {
                //篮子净值比例（比例算法）
                account.QtyParam = account.CalcAmt / GetNavByCreatePolicy(accInfo, param.CreatePolicy);
                // The NAV-ratio basket policies and BasketSingleProductAssetChange show CalcAmt as
                // a fraction of the policy's NAV base, for example 250,000 / 10,000,000 = 0.025,
                // shown as 2.50%.
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.BasketTargetNavRatio || param.CreatePolicy == CreatePolicy.BasketTargetBeginEvaluNavRatio ||
               param.CreatePolicy == CreatePolicy.BasketTargetProdNavRatio || param.CreatePolicy == CreatePolicy.BasketTargetProdBeginNavRatio || param.CreatePolicy == CreatePolicy.BasketTargetProdBeginEvaluNavRatio)
            {
                //目标到篮子净值比例(普通交易)（比例算法）
                //目标到篮子特殊情况处理期初
                var dir = 1;
                // The target basket policies show the ratio after the trade. The amount counts as
                // positive for BUY, margin buy and buy-to-return, and as negative for every other
                // direction. For example, selling 40,000 from a 100,000 holding with NAV 1,000,000
                // shows 6.00%.
                if (account.Dir != (int)Direction.BUY && account.Dir != (int)RZRQDirection.融资买入 && account.Dir != (int)RZRQDirection.买券还券)
                {
                    dir = -1;
                }

                account.QtyParam = (account.CalcAmt * dir + account.CalcHolding_amt) / GetNavByCreatePolicy(accInfo, param.CreatePolicy);
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.BasketPosiRatio)
            {
                //篮子当前持仓比例(普通交易)
                account.QtyParam = account.Current_qty < 1E-06 ? 0 : account.CalcQty / account.Current_qty;
                // The position-ratio display is the share of the current quantity being traded,
                // for example 600 of 2,000 shows 30.00%. It is 0 when the current quantity is
                // below 1E-06.
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.BasketSingleNavRatio || param.CreatePolicy == CreatePolicy.BasketSingleBeginEvaluNavRatio)
            {
                //篮子净值比例（直接计算）
                account.QtyParam = account.CalcAmt / GetNavByCreatePolicy(accInfo, param.CreatePolicy);
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.BasketSingleTargetNavRatio || param.CreatePolicy == CreatePolicy.BasketSingleTargetBeginEvaluNavRatio ||
                param.CreatePolicy == CreatePolicy.BasketSingleTargetProdNavRatio || param.CreatePolicy == CreatePolicy.BasketSingleTargetProdBeginNavRatio ||
                param.CreatePolicy == CreatePolicy.BasketSingleTargetProdBeginEvaluNavRatio)
            {
                //目标到篮子净值比例(普通交易)（直接计算）
                //目标到篮子特殊情况处理期初
                var dir = 1;
                if (account.Dir != (int)Direction.BUY && account.Dir != (int)RZRQDirection.融资买入 && account.Dir != (int)RZRQDirection.买券还券)
                {
                    dir = -1;
                }
                account.QtyParam = (account.CalcAmt * dir + account.CalcHolding_amt) / GetNavByCreatePolicy(accInfo, param.CreatePolicy);
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.BasketBeginRatio)
            {
                //篮子上日总资产比例（比例算法）
                if (param.Dir == Direction.BUY && accInfo.Capital.BeginAmt != 0)
                {
                    // The prior-day display follows param.Dir. Buys show CalcAmt over beginning
                    // capital and sells show CalcQty over Begin_qty, for example 300 of 1,000
                    // shows 30.00%. Any other case, including a zero base, shows 0.00%.
                    account.QtyParam = account.CalcAmt / accInfo.Capital.BeginAmt;
                    account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                }
                else if (param.Dir == Direction.SELL && account.Begin_qty != 0)
                {
                    account.QtyParam = account.CalcQty / account.Begin_qty;
                    account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                }
                else
                {
                    account.QtyParam = 0;
                    account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                }
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.BasketSingleBeginRatio)
            {
                //篮子上日总资产比例（直接计算）
                if (param.Dir == Direction.BUY && accInfo.Capital.BeginAmt != 0)
                {
                    account.QtyParam = account.CalcAmt / accInfo.Capital.BeginAmt;
                    account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                }
                else if (param.Dir == Direction.SELL && account.Begin_qty != 0)
                {
                    account.QtyParam = account.CalcQty / account.Begin_qty;
                    account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                }
                else
                {
                    account.QtyParam = 0;
                    account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                }
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.TotalAmt)
            {
                account.QtyParam = account.CalcAmt;
                account.QtyParamStr = string.Format("{0}元", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.TotalQty)
            {
                // TotalQty shows the share count and leaves the text as "/".
                account.QtyParam = account.CalcQty;
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.PositionRatio)
            {
                account.QtyParam = account.CalcQty / account.Current_qty;
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.NavRatio || param.CreatePolicy == CreatePolicy.BeginEvaluNavRatio ||
               param.CreatePolicy == CreatePolicy.ProdNavRatio || param.CreatePolicy == CreatePolicy.ProdBeginNavRatio || param.CreatePolicy == CreatePolicy.ProdBeginEvaluNavRatio || param.CreatePolicy == CreatePolicy.ProductAssetChange)
            {
                //产品净值比例(普通交易)（比例算法）
                account.QtyParam = account.CalcAmt / GetNavByCreatePolicy(accInfo, param.CreatePolicy);
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.SingleAccountAmt)
            {
                account.QtyParam = account.CalcAmt;
                account.QtyParamStr = string.Format("{0}元", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.SingleAccountReservationAmtRatio)
            {
                // The reserve display is the share of available money left after the order, for
                // example 1,000,000 available and 400,000 computed shows 60.00%. As in the
                // quantity step, command mode uses AvailableCommand without AvliableRatio.
                var avliable = param.IsCommand ? accInfo.Capital.AvailableCommand : accInfo.Capital.Available * param.AvliableRatio;
                account.QtyParam = (avliable - account.CalcAmt) / avliable;
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.TargetNavRatio || param.CreatePolicy == CreatePolicy.TargetBeginEvaluNavRatio ||
               param.CreatePolicy == CreatePolicy.TargetProdNavRatio || param.CreatePolicy == CreatePolicy.TargetProdBeginNavRatio || param.CreatePolicy == CreatePolicy.TargetProdBeginEvaluNavRatio)
            {
                //目标到净值比例(普通交易)（比例算法）
                var dir = 1;
                if (account.Dir != (int)Direction.BUY && account.Dir != (int)RZRQDirection.融资买入 && account.Dir != (int)RZRQDirection.买券还券)
                {
                    dir = -1;
                }
                account.QtyParam = (account.CalcAmt * dir + account.CalcHolding_amt) / GetNavByCreatePolicy(accInfo, param.CreatePolicy);
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.TargetCostRatio)
            {
                //目标到成本比例(普通交易)（比例算法）
                var dir = 1;
                if (account.Dir != (int)Direction.BUY && account.Dir != (int)RZRQDirection.融资买入 && account.Dir != (int)RZRQDirection.买券还券)
                {
                    dir = -1;
                }
                // TargetCostRatio shows the signed amount plus Current_cost_amt over the product
                // NAV, with the same direction sign as the target policies above.
                account.QtyParam = (account.CalcAmt * dir + account.Current_cost_amt) / GetNavByCreatePolicy(accInfo, param.CreatePolicy);
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.BeginRatio)
            {
                //上日总资产比例(普通交易) 
                if (param.Dir == Direction.BUY && accInfo.Capital.BeginAmt != 0)
                {
                    // The prior-day ratio display uses the same buy and sell bases as the basket
                    // variants, and the text is set once after the branches.
                    account.QtyParam = account.CalcAmt / accInfo.Capital.BeginAmt;
                }
                else if (param.Dir == Direction.SELL && account.Begin_qty != 0)
                {
                    account.QtyParam = account.CalcQty / account.Begin_qty;
                }
                else
                {
                    account.QtyParam = 0;
                }
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
            else if (param.CreatePolicy == CreatePolicy.SingleBeginRatio)
            {
                if (param.Dir == Direction.BUY && accInfo.Capital.BeginAmt != 0)
                {
                    account.QtyParam = account.CalcAmt / accInfo.Capital.BeginAmt;
                }
                else if (param.Dir == Direction.SELL && account.Begin_qty != 0)
                {
                    account.QtyParam = account.CalcQty / account.Begin_qty;
                }
                else
                {
                    account.QtyParam = 0;
                }
                account.QtyParamStr = string.Format("{0:P2}", account.QtyParam);
                return;
            }
        }

        /// <summary>
        /// 根据导入数据生成指定对象
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public List<CalcPositionInfo> GenerationFileImportList(SwitchParam param, List<AccountItem> accounts, DataTable datas, ref string errorMsg, int btn_dir = -1)
        {
            // Any exception raised inside lands in the catch below and the method returns null.
            // Examples are a missing column or a quantity or price cell that does not parse.
            try
            {
                // A null table returns null and leaves errorMsg as it was. From the next step on,
                // errorMsg is cleared and collects notes such as duplicates and limit breaches.
                if (datas == null)
                {
                    return null;
                }
                int dir = 0;
                errorMsg = "";
                // b records whether the file has a direction column. Entries are built only when
                // it does, because CalcFileImportInfo reads that column for every row.
                bool b = datas.Columns.Contains("方向");
                if (!b)
                {
                    // By C# precedence this reads as (no negative and no positive direction) or a
                    // TARGET dialog. In either case a file without a direction column is rejected.
                    if (param.NegativeDir == 0 && param.PositiveDir == 0 || param.Dir == Direction.TARGET)
                    {
                        errorMsg = "导入文件没有设置方向!";
                        return null;
                    }
                }
                // dir is the dialog direction: the positive direction for BUY, the negative one
                // for SELL, and 0 otherwise. A value of 0 lets any file direction through.
                if (param.Dir == Direction.BUY)
                {
                    dir = param.PositiveDir;
                }
                else if (param.Dir == Direction.SELL)
                {
                    dir = param.NegativeDir;
                }
                else
                {
                    dir = 0;
                }
                // With no account column and no selected accounts there is nothing to assign rows
                // to, so null is returned and errorMsg is left empty.
                if (!datas.Columns.Contains("产品+资产账户+交易组") && (accounts == null || accounts.Count <= 0))
                {
                    return null;
                }

                // A 分配策略 column turns on per-row allocation. Rows whose cell reads 指定顺序 use
                // MatchOrder, which nets the target against entries already built for the same
                // product and stock.
                var isMatchOrder = false;//指定顺序标识
                if (datas.Columns.Contains("分配策略"))
                {
                    isMatchOrder = true;
                }

                List<CalcPositionInfo> fileAccounts = new List<CalcPositionInfo>();
                // sList queues stocks whose quote is not cached, one per CodeNo, for a single
                // batch request after all rows are read.
                List<SubQuotationCode> sList = new List<SubQuotationCode>();
                var stockcodelist = new List<string>();
                var logList = new List<string>();
                // Each row is parsed on its own and skipped with a log line when any lookup fails.
                // logList is written to the debug log once, at the end.
                for (var i = 0; i < datas.Rows.Count; i++)
                {
                    var row = datas.Rows[i];
                    logList.Add(string.Format("[{0}]解析:{1}", i, row.ToString()));
                    int celldir = 0;
                    CalcPositionInfo tmpInfo = null;
                    // The stock code is normalised by GetStockCodeByNo, and a blank code cell
                    // skips the row.
                    var stockCode = GetStockCodeByNo(row["证券代码"].ToString(), row["市场"] == null ? "" : row["市场"].ToString());
                    if (stockCode == null)
                    {
                        logList.Add(string.Format("[{0}]证券代码未找到 跳过:{1}", i, row.ToString()));
                        continue;
                    }
                    CodeData stock = null;
                    var market = 1;
                    // The market text maps SH to 1, SZ to 2, HGT to 3, SGT to 4 and BJ or BJS to
                    // 6, ignoring case and spaces. Any other text, including an empty cell, gives
                    // −1, and the first stock with that code in any market is then used.
                    if (row["市场"] != null)
                    {
                        switch (row["市场"].ToString().ToUpper().Replace(" ", ""))
                        {
                            case "SH":
                                market = 1;
                                break;
                            case "SZ":
                                market = 2;
                                break;
                            case "SGT":
                                market = 4;
                                break;
                            case "HGT":
                                market = 3;
                                break;
                            case "BJ":
                            case "BJS":
                                market = 6;
                                break;
                            default:
                                market = -1;
                                break;
                        }
                    }
                    if (market != -1)
                    {
                        stock = DC.CodeDC.Ins.FastFindFirst(market, stockCode);
                    }
                    else
                    {
                        stock = DC.CodeDC.Ins.Find(p => p.CodeInfo.Code == stockCode);
                    }
                    var qtyAllocationType = 0;
                    if (isMatchOrder && row["分配策略"] != null && row["分配策略"].Equals("指定顺序"))
                    {
                        qtyAllocationType = (int)AllocationStrategyType.MatchOrder;
                    }
                    if (stock != null)
                    {
                        // Stocks of the StockType checked here and stocks on the NEEQ exchange are
                        // skipped with a log line.
                        if (stock.CodeInfo.StockType == (int)StockType.改革创设代办股份转让_报价回购_质押式报价回购 || stock.CodeInfo.ExchangeNo == (int)StockExchangeType.NEEQ)
                        {
                            logList.Add(string.Format("[{0}]回购标准券与场外基金导入暂不支持 跳过:{1}", i, row.ToString()));
                            continue;
                        }
                        // Without an account column, or with a blank account cell, the row is
                        // applied to every selected account and the loop goes to the next row. If
                        // no accounts are selected, a blank cell falls through to the account
                        // parse below and is logged as a format error.
                        if (!datas.Columns.Contains("产品+资产账户+交易组") || string.IsNullOrWhiteSpace(row["产品+资产账户+交易组"].ToString()))
                        {
                            if (accounts != null && accounts.Count > 0)
                            {
                                foreach (var o in accounts)
                                {
                                    AccountData accInfo = DC.AccountDC.Ins.FastFindFirst(new AccountKey(o.PdNo, o.AssetAccoNo, o.ExchGroupNo));
                                    // For each account CalcFileImportInfo builds the entry. A null
                                    // result means the row was skipped for that account, and the
                                    // reason is in logList.
                                    if (b)
                                    {
                                        var tmpEnt = CalcFileImportInfo(fileAccounts, o, accInfo, param, stock, celldir, dir, row, tmpInfo, btn_dir, qtyAllocationType, ref logList);
                                        if (tmpEnt != null)
                                        {
                                            tmpInfo = tmpEnt;
                                            // An entry whose resolved direction lies in the
                                            // opposite DirectionConst group from the dialog
                                            // direction is dropped for this account only.
                                            if (DirectionConst.PositiveDir.Contains(dir) && DirectionConst.NegativeDir.Contains(tmpEnt.Dir))
                                            {
                                                logList.Add(string.Format("[{0}]方向与计算方向不一致跳过 跳过:{1}_{2}_{3}", i, dir, tmpEnt.Dir, row.ToString()));
                                                continue;
                                            }
                                            else if (DirectionConst.NegativeDir.Contains(dir) && DirectionConst.PositiveDir.Contains(tmpEnt.Dir))
                                            {
                                                logList.Add(string.Format("[{0}]方向与计算方向不一致跳过 跳过:{1}_{2}_{3}", i, dir, tmpEnt.Dir, row.ToString()));
                                                continue;
                                            }

                                            // A cached quote prices the entry right away. Passing
                                            // fileAccounts lets CalcPrice add a limit-breach note
                                            // only for a stock code not yet in the list. Without a
                                            // quote, the stock is queued once for the batch
                                            // request.
                                            var quto = QuotationDataCenter.Instance.GetLastQuotation(tmpInfo.StockCodeNo, tmpInfo.Exchange_no, tmpInfo.StockCode);
                                            if (quto != null)
                                            {
                                                CalcPrice(param, tmpInfo, quto, fileAccounts, ref errorMsg);
                                            }
                                            else
                                            {
                                                if (sList.FirstOrDefault(o1 => o1.StockCodeNo == stock.CodeInfo.CodeNo) == null)
                                                {
                                                    sList.Add(new SubQuotationCode { Code = stock.CodeInfo.Code, ExchangeNo = stock.CodeInfo.ExchangeNo, StockCodeNo = stock.CodeInfo.CodeNo });
                                                }
                                            }
                                            // Duplicates are judged by stock code, exchange,
                                            // group, asset account, product and direction. The
                                            // first entry wins, and errorMsg gets a note.
                                            if (fileAccounts.FirstOrDefault(p => p.StockCode == tmpInfo.StockCode && p.Exchange_no == tmpInfo.Exchange_no && p.Exch_group_No == tmpInfo.Exch_group_No && p.AssetAccoNo == tmpInfo.AssetAccoNo
                                            && p.Product_No == tmpInfo.Product_No && p.Dir == tmpInfo.Dir) == null)
                                            {
                                                fileAccounts.Add(tmpInfo);
                                            }
                                            else
                                            {
                                                logList.Add(string.Format("[{0}]存在重复数据，以第一条数据为准 跳过:{1}", i, row.ToString()));
                                                errorMsg += "存在重复数据，以第一条数据为准\n";
                                            }

                                        }
                                    }


                                }
                                // Rows served by the selected accounts stop here and never reach
                                // the account-column parse.
                                continue;
                            }
                        }
                        // The account cell lists accounts separated by 、, each written as product
                        // code + asset account code + group code, for example P1+A1+G1、P2+A2+G2.
                        // Each part is trimmed, all three must be non-blank, and a malformed item
                        // is logged while the others still run.
                        var accountsString = row["产品+资产账户+交易组"].ToString();
                        if (string.IsNullOrWhiteSpace(accountsString))
                        {
                            logList.Add(string.Format("[{0}]账户输入格式错误 跳过:{1}", i, row.ToString()));
                            continue;
                        }
                        var accS = accountsString.Trim().Split('、').ToArray();
                        if (accS != null && accS.Length == 0)
                        {
                            logList.Add(string.Format("[{0}]账户输入格式错误 跳过:{1}", i, row.ToString()));
                            continue;
                        }
                        foreach (var au in accS)
                        {
                            var eachAccInfo = au.Split('+').ToArray();
                            if (eachAccInfo != null && eachAccInfo.Length == 3 && !string.IsNullOrWhiteSpace(eachAccInfo[0]) && !string.IsNullOrWhiteSpace(eachAccInfo[1]) && !string.IsNullOrWhiteSpace(eachAccInfo[2]))
                            {
                                var pdCode = eachAccInfo[0].Trim();
                                var groupCode = eachAccInfo[2].Trim();
                                var acCode = eachAccInfo[1].Trim();
                                // The account is found by its product, group and asset account
                                // codes. An unknown triple is logged and skipped, and the other
                                // accounts in the cell are still processed.
                                var acc = DC.AccountDC.Ins.FindAll(o => o.Product.Code == pdCode && o.ExchGroup.Code == groupCode && o.AssetAccount.AccoCode == acCode).FirstOrDefault();
                                if (acc == null)
                                {
                                    logList.Add(string.Format("[{0}]账户输入错误 账户不可用 跳过:{1}", i, row.ToString()));
                                    continue;
                                }
                                var iAcc = new AccountInfo(acc);
                                if (iAcc == null)
                                {
                                    logList.Add(string.Format("[{0}]账户输入错误 账户不可用 跳过:{1}", i, row.ToString()));
                                    continue;
                                }
                                // An AccountItem is built for the file account so that
                                // CalcFileImportInfo receives the same input shape as for selected
                                // accounts. Its order fields start at 0.
                                AccountItem bE = new AccountItem();
                                bE.IsSelect = true;
                                bE.OrderPrice = 0;
                                bE.AccountInfo = iAcc;
                                bE.Direction = 0;
                                bE.CommandID = 0;
                                bE.BatchNo = 0;
                                bE.CalcOrderQty = 0;
                                bE.AllAMT = 0;
                                bE.CommActualLimitPrice = 0;
                                bE.ProductName = acc.Product.Name;
                                bE.AssetAccountName = acc.AssetAccount.Name;
                                bE.ExchGroupName = acc.ExchGroup.Name;
                                bE.PdNo = acc.Product.No;
                                bE.AssetAccoNo = acc.AssetAccount.No;
                                bE.ExchGroupNo = acc.ExchGroup.No;
                                bE.AssetAccoType = iAcc.AssetAccoType;
                                if (b)
                                {
                                    var tmpEnt = CalcFileImportInfo(fileAccounts, bE, acc, param, stock, celldir, dir, row, tmpInfo, btn_dir, qtyAllocationType, ref logList);
                                    if (tmpEnt != null)
                                    {
                                        tmpInfo = tmpEnt;
                                        if (DirectionConst.PositiveDir.Contains(dir) && DirectionConst.NegativeDir.Contains(tmpEnt.Dir))
                                        {
                                            logList.Add(string.Format("[{0}]方向与计算方向不一致跳过 跳过:{1}_{2}_{3}", i, dir, tmpEnt.Dir, row.ToString()));
                                            continue;
                                        }
                                        else if (DirectionConst.NegativeDir.Contains(dir) && DirectionConst.PositiveDir.Contains(tmpEnt.Dir))
                                        {
                                            logList.Add(string.Format("[{0}]方向与计算方向不一致跳过 跳过:{1}_{2}_{3}", i, dir, tmpEnt.Dir, row.ToString()));
                                            continue;
                                        }

                                        var quto = QuotationDataCenter.Instance.GetLastQuotation(tmpInfo.StockCodeNo, tmpInfo.Exchange_no, tmpInfo.StockCode);
                                        if (quto != null)
                                        {
                                            CalcPrice(param, tmpInfo, quto, fileAccounts, ref errorMsg);
                                        }
                                        else
                                        {
                                            if (sList.FirstOrDefault(o1 => o1.StockCodeNo == stock.CodeInfo.CodeNo) == null)
                                            {
                                                sList.Add(new SubQuotationCode { Code = stock.CodeInfo.Code, ExchangeNo = stock.CodeInfo.ExchangeNo, StockCodeNo = stock.CodeInfo.CodeNo });
                                            }
                                        }
                                        if (fileAccounts.FirstOrDefault(p => p.StockCode == tmpInfo.StockCode && p.Exchange_no == tmpInfo.Exchange_no && p.Exch_group_No == tmpInfo.Exch_group_No && p.AssetAccoNo == tmpInfo.AssetAccoNo
                                        && p.Product_No == tmpInfo.Product_No && p.Dir == tmpInfo.Dir) == null)
                                        {
                                            fileAccounts.Add(tmpInfo);
                                        }
                                        else
                                        {
                                            logList.Add(string.Format("[{0}]存在重复数据，以第一条数据为准 跳过:{1}", i, row.ToString()));
                                            errorMsg += "存在重复数据，以第一条数据为准\n";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                logList.Add(string.Format("[{0}]账户输入格式错误 跳过:{1}", i, row.ToString()));
                            }
                        }

                        // Every row ends at this continue, so nothing after the account handling
                        // runs for a row.
                        continue;
                    }
                }
                LogHelper.Logger.Debug("调仓导入 证券代码未找到 跳过:" + string.Join(",", stockcodelist));
                // Quotes for the queued stocks are requested in one batch. Every entry whose stock
                // has a quote in the reply is priced, HKGT and HSGT entries matched by code and
                // the others by code number.
                if (sList.Count > 0)
                {
                    //正式批量获取行情
                    List<QuotationData>
                        quotlist = QuotationDataCenter.Instance.SyncRequestStockQuotation(sList);
                    if (quotlist != null && quotlist.Count > 0 && fileAccounts != null)
                    {
                        foreach (var item in fileAccounts)
                        {
                            QuotationData quto = null;
                            if (item.Exchange_no == (int)StockExchangeType.HKGT || item.Exchange_no == (int)StockExchangeType.HSGT)
                            {
                                quto = quotlist.FirstOrDefault(p => p.Code == item.StockCode);
                            }
                            else
                            {
                                quto = quotlist.FirstOrDefault(p => p.stockCodeNo == item.StockCodeNo);
                            }

                            if (quto != null)
                            {
                                // An empty list is passed here, so each entry outside the daily
                                // limits adds its own limit note.
                                CalcPrice(param, item, quto, new List<CalcPositionInfo>(), ref errorMsg);
                            }
                        }
                    }
                }
                LogHelper.Logger.Debug("调仓导入" + string.Join(Environment.NewLine, logList));
                return fileAccounts;
            }
            catch (Exception ex)
            {
                // The catch replaces errorMsg, which drops earlier duplicate or limit notes, then
                // logs the exception and returns null.
                errorMsg = "文件导入失败，请检查导入格式是否和模版一致";
                LogHelper.Logger.Error(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Builds one CalcPositionInfo for a row and account, or returns null with the reason in
        /// msglist or the debug log. tmpList holds the entries already built and is read for
        /// MatchOrder netting.
        /// </summary>
        private CalcPositionInfo CalcFileImportInfo(List<CalcPositionInfo> tmpList, AccountItem accountInfo, AccountData account, SwitchParam param, CodeData stock, int celldir, int dir, DataRow datarow, CalcPositionInfo tmpInfo, int btn_dir, int allowType, ref List<string> msglist)
        {
            var rowstr = string.Join("|", datarow.ItemArray);
            // The direction cell accepts a numeric code or its label, for example 1 or 买入 for a
            // buy. It is accepted only when the dialog direction dir is that same code or 0.
            var dircell = datarow["方向"].ToString();
            if (!string.IsNullOrWhiteSpace(dircell))
            {
                if ((dircell == "1" || dircell == "买入" || dircell == "买") && (dir == 1 || dir == 0))
                {
                    celldir = 1;
                }
                else if ((dircell == "5" || dircell == "融资买入") && (dir == 5 || dir == 0))
                {
                    celldir = 5;
                }
                else if ((dircell == "8" || dircell == "买券还券") && (dir == 8 || dir == 0))
                {
                    celldir = 8;
                }
                else if ((dircell == "25" || dircell == "买券还券-专项") && (dir == 25 || dir == 0))
                {
                    celldir = 25;
                }
                else if ((dircell == "2" || dircell == "卖出" || dircell == "卖") && (dir == 2 || dir == 0))
                {
                    celldir = 2;
                }
                else if ((dircell == "6" || dircell == "融券卖出") && (dir == 6 || dir == 0))
                {
                    celldir = 6;
                }
                else if ((dircell == "7" || dircell == "卖券还款") && (dir == 7 || dir == 0))
                {
                    celldir = 7;
                }
                else if ((dircell == "99" || dircell == "目标到（普通交易）" || dircell == "目标到(普通交易）" || dircell == "目标到（普通交易)" || dircell == "目标到(普通交易)")
                    && !new[] { 5, 6, 7, 8, 25 }.Contains(btn_dir))
                {
                    // 99, the target direction in any of its four bracket spellings, is accepted
                    // whatever dir is, unless btn_dir is one of the margin codes 5, 6, 7, 8 or 25.
                    // The target branches below turn it into buy (1) or sell (2).
                    celldir = 99;
                }
                else
                {
                    // An unrecognised or disallowed direction drops the row for this account. The
                    // reason goes to the debug log, not to msglist.
                    LogHelper.Logger.Debug("调仓导入解析 方向未能识别:" + rowstr);
                    return null;
                }


            }
            else
            {
                // An empty direction cell takes the dialog direction.
                celldir = dir;
            }
            // The margin codes 5, 6, 7, 8 and 25 need an account of the 信用账户 type; any other
            // account skips such a row.
            if (accountInfo.AssetAccoType != (int)AssetAccoTypeEnum.信用账户 && new[] { 5, 6, 7, 8, 25 }.Contains(celldir))
            {
                msglist.Add("[" + rowstr + "]非两融账户不能做两融交易 跳过:" + datarow.ToString());
                return null;
            }

            // An existing position seeds the entry with its quantities. Without one, a SELL dialog
            // rejects the row unless param.IsRzRq is set.
            var posi = DC.PosiDC.Ins.StockPosi.FastFindFirst(accountInfo.PdNo, accountInfo.AssetAccoNo, accountInfo.ExchGroupNo, stock.CodeInfo.CodeNo);
            if (posi != null)
            {
                tmpInfo = new CalcPositionInfo(posi);
            }
            else
            {
                if (param.Dir == Direction.SELL && !param.IsRzRq)
                {
                    msglist.Add("[" + rowstr + "]卖出方向执行两融跳过 跳过:" + datarow.ToString());
                    return null;
                }
                tmpInfo = new CalcPositionInfo();
            }
            tmpInfo.Dir = celldir;
            tmpInfo.AssetAccoType = accountInfo.AssetAccoType;
            tmpInfo.Product_No = accountInfo.PdNo;
            tmpInfo.Product_Name = accountInfo.ProductName;
            tmpInfo.AssetAccoNo = accountInfo.AssetAccoNo;
            tmpInfo.Asset_account_name = accountInfo.AssetAccountName;
            tmpInfo.Exch_group_No = accountInfo.ExchGroupNo;
            tmpInfo.Exch_group_name = accountInfo.ExchGroupName;
            tmpInfo.StockCode = stock.CodeInfo.Code;
            tmpInfo.StockCodeNo = stock.CodeInfo.CodeNo;
            tmpInfo.StockName = stock.CodeInfo.Name;
            tmpInfo.Exchange_no = stock.CodeInfo.ExchangeNo;
            // A MinUnit of 0 falls back to 100 for Min_Qty and 200 for KCBMin_Qty. Otherwise both
            // equal MinUnit.
            tmpInfo.Min_Qty = stock.CodeInfo.MinUnit == 0 ? 100 : stock.CodeInfo.MinUnit;
            tmpInfo.KCBMin_Qty = stock.CodeInfo.MinUnit == 0 ? 200 : stock.CodeInfo.MinUnit;
            tmpInfo.step_price = stock.CodeInfo.StepPrice;
            tmpInfo.DiscountCoeffi = accountInfo.DiscountCoeffi;

            msglist.Add("[" + rowstr + "]产品净值:" + accountInfo.AccountInfo.ProductNAV + "_" + tmpInfo.Current_qty);

            // A near-zero discount coefficient counts as 1, as in the quantity step.
            double discountCoeffi = accountInfo.DiscountCoeffi < 1E-06 ? 1 : accountInfo.DiscountCoeffi;
            // cellValue stays −1 when the quantity column is used. That keeps the ratio-to-price
            // branches below from running for quantity rows.
            double cellValue = -1;
            string dirCellValue = datarow["导入数量"].ToString();
            if (!string.IsNullOrEmpty(dirCellValue))
            {
                // double.Parse throws on non-numeric text, which ends the whole import through the
                // caller's catch.
                double fileqty = double.Parse(dirCellValue);
                tmpInfo.FileQty = fileqty;
                // For a target row the file quantity is the holding wanted. Current 1,000 with
                // file 1,500 buys 500, and file 600 sells 400. An equal value is skipped, and a
                // sell without a position needs IsRzRq.
                if (celldir == 99)
                {
                    if (Math.Abs(fileqty - tmpInfo.Current_qty) < 1E-06)
                    {
                        msglist.Add("[" + rowstr + "]目标到暂不支持导入数量记录 跳过:" + tmpInfo.Current_qty + "_" + datarow.ToString());
                        return null;
                    }
                    else if (fileqty > tmpInfo.Current_qty)
                    {
                        dircell = "1";
                        celldir = 1;
                        dir = 1;
                        tmpInfo.Dir = celldir;
                        tmpInfo.FileQty = fileqty - tmpInfo.Current_qty;
                    }
                    else
                    {
                        if (posi == null && !param.IsRzRq)
                        {
                            msglist.Add("[" + rowstr + "]目标到卖出非两融无持仓 跳过:_" + datarow.ToString());
                            return null;
                        }
                        dircell = "2";
                        celldir = 2;
                        tmpInfo.Dir = celldir;
                        dir = 2;
                        tmpInfo.FileQty = tmpInfo.Current_qty - fileqty;
                    }
                }
                // The display fields record an absolute quantity in shares, with the cell text as
                // the value.
                tmpInfo.QtyTypeName = "绝对数量";
                tmpInfo.QtyTypeValue = dirCellValue;
                tmpInfo.QtyTypeUnit = "股";
            }
            else
            {
                tmpInfo.FileQty = 0;
                var tmpStr = datarow["产品净值比例(%)"].ToString();
                if (!string.IsNullOrEmpty(tmpStr))
                {
                    // double.TryParse sets cellValue to 0 for text that does not parse. An empty
                    // cell keeps −1 and so skips the price branches.
                    double.TryParse(tmpStr, out cellValue);
                }
                // Until a price is known, FileQty holds a money amount: 2 percent of a 10,000,000
                // NAV with discount 1 and rate 1 is 200,000.
                tmpInfo.FileQty = (discountCoeffi * cellValue / 100 * accountInfo.AccountInfo.ProductNAV) / DC.HKRateDC.Ins.GetRate(new AccountKey(tmpInfo.Product_No, tmpInfo.AssetAccoNo, tmpInfo.Exch_group_No), tmpInfo.Exchange_no, tmpInfo.Dir);
                tmpInfo.QtyTypeName = "产品净值比例";
                tmpInfo.QtyTypeValue = tmpStr;
                tmpInfo.QtyTypeUnit = "%";
                tmpInfo.ProductNAV = accountInfo.AccountInfo.ProductNAV;
            }

            // A price cell sets LimtPrice, which then fixes the price used for both the quantity
            // and the amount.
            var dircell2 = datarow["导入价格"].ToString();
            if (!string.IsNullOrEmpty(dircell2))
            {
                tmpInfo.LimtPrice = double.Parse(dircell2);
            }

            // A ratio row with a limit price turns the amount into shares, for example 200,000 /
            // 20 = 10,000.
            if (cellValue * 10000 >= 0 && tmpInfo.LimtPrice > 0)
            {
                var allVal = (discountCoeffi * cellValue / 100 * accountInfo.AccountInfo.ProductNAV) / DC.HKRateDC.Ins.GetRate(new AccountKey(tmpInfo.Product_No, tmpInfo.AssetAccoNo, tmpInfo.Exch_group_No), tmpInfo.Exchange_no, tmpInfo.Dir);
                tmpInfo.FileQty = allVal / tmpInfo.LimtPrice;
                if (celldir == 99)
                {
                    // For target rows the ratio is rescaled: cellValue 2 becomes 20,000 after
                    // rounding to two decimals. NAV / rate / price × 20,000 / 1,000,000 then gives
                    // the target holding, 10,000,000 / 20 × 0.02 = 10,000 shares.
                    var accPrice = Math.Round(cellValue * 10000, 2, MidpointRounding.AwayFromZero);
                    var orderQty = discountCoeffi * (accountInfo.AccountInfo.ProductNAV / DC.HKRateDC.Ins.GetRate(new AccountKey(tmpInfo.Product_No, tmpInfo.AssetAccoNo, tmpInfo.Exch_group_No), tmpInfo.Exchange_no, tmpInfo.Dir) / tmpInfo.LimtPrice) * accPrice / 1000000;
                    var CalcHolding_qty = tmpInfo.Current_qty;
                    var allotQty = 0.0;
                    // MatchOrder compares against the product's total holding of the stock across
                    // all its positions and nets the entries already built for that product and
                    // stock. Their CalcQty is added to the target when the first of them is a sell
                    // (2) and subtracted otherwise. Example: target 10,000, holding 12,000 and an
                    // earlier sell of 1,500 give 11,500, leaving a 500 sell for this account.
                    if (allowType == (int)AllocationStrategyType.MatchOrder)
                    {
                        var posis = DC.PosiDC.Ins.StockPosi.FindAll(o => o.Account.Product.No == accountInfo.PdNo && o.codeNo == stock.CodeInfo.CodeNo);
                        if (posis != null)
                        {
                            CalcHolding_qty = posis.Sum(o => o.HoldQty);
                        }
                        var same = tmpList.Where(o => o.Product_No == accountInfo.PdNo && o.StockCodeNo == stock.CodeInfo.CodeNo).ToList();
                        if (same != null && same.Count() > 0)
                        {
                            allotQty = same.Sum(p => p.CalcQty);
                            if (same[0].Dir == 2)
                            {
                                orderQty += allotQty;
                            }
                            else
                            {
                                orderQty -= allotQty;
                            }
                        }
                    }
                    // A target equal to the holding leaves nothing to trade. Under MatchOrder, a
                    // remaining gap smaller than Min_Qty after earlier allocations also ends the
                    // row.
                    if (Math.Abs(CalcHolding_qty - orderQty) < 1E-06)
                    {
                        msglist.Add("[" + rowstr + "]目标到暂不支持导入数量记录:" + CalcHolding_qty + "_" + orderQty + "_" + accountInfo.AccountInfo.ProductNAV + "_" + cellValue + "_" + tmpInfo.LimtPrice + " " + rowstr);
                        return null;
                    }
                    if (allowType == (int)AllocationStrategyType.MatchOrder && allotQty > 1E-06 && Math.Abs(orderQty - CalcHolding_qty) < tmpInfo.Min_Qty)
                    {
                        msglist.Add("[" + rowstr + "]目标到已经分配完成:" + CalcHolding_qty + "_" + orderQty + "_" + accountInfo.AccountInfo.ProductNAV + "_" + cellValue + "_" + tmpInfo.LimtPrice + " " + rowstr);
                        return null;
                    }
                    // The target becomes a buy of the excess or a sell of the shortfall. A sell
                    // with no position follows the same IsRzRq rule as the quantity branch.
                    if (orderQty > CalcHolding_qty)
                    {
                        dircell = "1";
                        celldir = 1;
                        dir = 1;
                        tmpInfo.Dir = celldir;
                        tmpInfo.FileQty = orderQty - CalcHolding_qty;
                    }
                    else
                    {
                        if (posi == null && !param.IsRzRq)
                        {
                            msglist.Add("[" + rowstr + "]目标到卖出非两融无持仓 跳过:_" + datarow.ToString());
                            return null;
                        }
                        dircell = "2";
                        celldir = 2;
                        tmpInfo.Dir = celldir;
                        dir = 2;
                        tmpInfo.FileQty = CalcHolding_qty - orderQty;
                    }
                }
            }
            else if (cellValue * 10000 >= 0)
            {
                // Without a limit price the market price is used. It comes from the cached quote
                // or a one-stock synchronous request, with the previous close standing in when the
                // new price is 0. HKGT and HSGT replies are matched by StockCode and the others by
                // code number.
                var marketPrice = 0.0;
                var tmpQuot = QuotationDataCenter.Instance.GetLastQuotation(tmpInfo.StockCodeNo, tmpInfo.Exchange_no, tmpInfo.StockCode);
                if (tmpQuot != null)
                {
                    marketPrice = tmpQuot.stockData.NewPrice == 0 ? (tmpQuot.stockData.PrevClose / (double)tmpQuot.stockData.PriceUnit) : (tmpQuot.stockData.NewPrice / (double)tmpQuot.stockData.PriceUnit);
                }
                else
                {
                    var _sList = new List<SubQuotationCode>();
                    _sList.Add(new SubQuotationCode { Code = stock.CodeInfo.Code, ExchangeNo = stock.CodeInfo.ExchangeNo, StockCodeNo = stock.CodeInfo.CodeNo });
                    //正式批量获取行情
                    var quotlist = QuotationDataCenter.Instance.SyncRequestStockQuotation(_sList);
                    if (quotlist != null && quotlist.Count > 0)
                    {
                        var quto = stock.CodeInfo.ExchangeNo == (int)StockExchangeType.HKGT || stock.CodeInfo.ExchangeNo == (int)StockExchangeType.HSGT
                                 ? quotlist.FirstOrDefault(p => p.Code == stock.CodeInfo.StockCode) : quotlist.FirstOrDefault(p => p.stockCodeNo == stock.CodeInfo.CodeNo);
                        if (quto != null)
                        {
                            marketPrice = quto.stockData.NewPrice == 0 ? (quto.stockData.PrevClose / (double)quto.stockData.PriceUnit) : (quto.stockData.NewPrice / (double)quto.stockData.PriceUnit);
                        }
                    }
                }
                if (marketPrice != 0)
                {
                    msglist.Add("[" + rowstr + "]最新价:" + marketPrice);
                    var allVal = (discountCoeffi * cellValue / 100 * accountInfo.AccountInfo.ProductNAV) / DC.HKRateDC.Ins.GetRate(new AccountKey(tmpInfo.Product_No, tmpInfo.AssetAccoNo, tmpInfo.Exch_group_No), tmpInfo.Exchange_no, tmpInfo.Dir);
                    // The market price becomes LimtPrice, so CalcPrice later keeps a CalcAmt based
                    // on it instead of recomputing from FloatPrice.
                    tmpInfo.LimtPrice = marketPrice;
                    tmpInfo.FileQty = allVal / marketPrice;

                    // Target rows are handled as in the limit-price branch, with marketPrice in
                    // place of LimtPrice.
                    if (celldir == 99)
                    {
                        var accPrice = Math.Round(cellValue * 10000, 2, MidpointRounding.AwayFromZero);
                        var orderQty = discountCoeffi * ((accountInfo.AccountInfo.ProductNAV / DC.HKRateDC.Ins.GetRate(new AccountKey(tmpInfo.Product_No, tmpInfo.AssetAccoNo, tmpInfo.Exch_group_No), tmpInfo.Exchange_no, tmpInfo.Dir) / marketPrice)) * accPrice / 1000000;
                        var CalcHolding_qty = tmpInfo.Current_qty;
                        var allotQty = 0.0;
                        if (allowType == (int)AllocationStrategyType.MatchOrder)
                        {
                            var posis = DC.PosiDC.Ins.StockPosi.FindAll(o => o.Account.Product.No == accountInfo.PdNo && o.codeNo == stock.CodeInfo.CodeNo);
                            if (posis != null)
                            {
                                CalcHolding_qty = posis.Sum(o => o.HoldQty);
                            }
                            var same = tmpList.Where(o => o.Product_No == accountInfo.PdNo && o.StockCodeNo == stock.CodeInfo.CodeNo).ToList();
                            if (same != null && same.Count() > 0)
                            {
                                allotQty = same.Sum(p => p.CalcQty);
                                if (same[0].Dir == 2)
                                {
                                    orderQty += allotQty;
                                }
                                else
                                {
                                    orderQty -= allotQty;
                                }
                            }
                        }
                        if (Math.Abs(CalcHolding_qty - orderQty) < 1E-06)
                        {
                            msglist.Add("[" + rowstr + "]目标到暂不支持导入数量记录:" + CalcHolding_qty + "_" + orderQty + "_" + accountInfo.AccountInfo.ProductNAV + "_" + cellValue + "_" + tmpInfo.LimtPrice + " " + rowstr);
                            return null;
                        }
                        if (allowType == (int)AllocationStrategyType.MatchOrder && allotQty > 1E-06 && Math.Abs(orderQty - CalcHolding_qty) < tmpInfo.Min_Qty)
                        {
                            msglist.Add("[" + rowstr + "]目标到已经分配完成:" + CalcHolding_qty + "_" + orderQty + "_" + accountInfo.AccountInfo.ProductNAV + "_" + cellValue + "_" + tmpInfo.LimtPrice + " " + rowstr);
                            return null;
                        }
                        if (orderQty > CalcHolding_qty)
                        {
                            dircell = "1";
                            celldir = 1;
                            dir = 1;
                            tmpInfo.Dir = celldir;
                            tmpInfo.FileQty = orderQty - CalcHolding_qty;
                        }
                        else
                        {
                            if (posi == null && !param.IsRzRq)
                            {
                                msglist.Add("[" + rowstr + "]目标到卖出非两融无持仓 跳过:_" + datarow.ToString());
                                return null;
                            }
                            dircell = "2";
                            celldir = 2;
                            tmpInfo.Dir = celldir;
                            dir = 2;
                            tmpInfo.FileQty = CalcHolding_qty - orderQty;
                        }
                    }
                }
                else
                {
                    // With no price at all, FileQty is 0 and the entry comes out with no quantity.
                    msglist.Add("[" + rowstr + "]最新价:0");
                    tmpInfo.FileQty = 0;
                }
            }
            // FileQty is truncated toward zero, so 10,000.9 becomes 10,000, and QtyCheck then
            // rounds it to lots. Under MatchOrder the quantity is also capped by the available
            // position or capital.
            tmpInfo.CalcQty = QtyCheck((long)tmpInfo.FileQty, tmpInfo, param, account, allowType == (int)AllocationStrategyType.MatchOrder);
            // CalcAmt here is in the stock's own price unit. CalcPrice later multiplies it by the
            // rate.
            tmpInfo.CalcAmt = tmpInfo.CalcQty * tmpInfo.LimtPrice;
            msglist.Add("[" + rowstr + "]零股过滤:" + (long)tmpInfo.FileQty + "_" + tmpInfo.CalcQty);

            return tmpInfo;
        }

        /// <summary>
        /// 计算导入文件价格
        /// </summary>
        private void CalcPrice(SwitchParam param, CalcPositionInfo tmpInfo, QuotationData quto, List<CalcPositionInfo> tmpList, ref string ErrorMsg)
        {
            // Last_price comes from the quote, with the previous close when the new price is 0.
            // The holding values are refreshed before the float price is worked out.
            tmpInfo.Last_price = quto.stockData.NewPrice == 0 ? (quto.stockData.PrevClose / (double)quto.stockData.PriceUnit)
                                      : (quto.stockData.NewPrice / (double)quto.stockData.PriceUnit);

            tmpInfo.UpdateHolding();

            // Command mode uses the same discounted, limit-clamped price as the quantity step. The
            // ratio is 0 when the account or its product is missing.
            if (param.IsCommand)
            {
                AccountData account = DC.AccountDC.Ins.FastFindFirst(new AccountKey(tmpInfo.Product_No, tmpInfo.AssetAccoNo, tmpInfo.Exch_group_No));
                double no_limit_price_ratio = account == null || account.Product == null ? 0 : account.Product.CommNoLimitPriceRatio;
                var priceSell = tmpInfo.Last_price * (1 - no_limit_price_ratio);
                //下面是涨停跌停限价,不包括688
                if (quto != null)
                {
                    if (tmpInfo.Stock_type < 21 || tmpInfo.Stock_type > 45)
                    {
                        if (priceSell > quto.stockData.UpPrice / (double)quto.stockData.PriceUnit && quto.stockData.UpPrice > 0)
                            priceSell = quto.stockData.UpPrice / (double)quto.stockData.PriceUnit;
                        if (priceSell < quto.stockData.DownPrice / (double)quto.stockData.PriceUnit && quto.stockData.DownPrice > 0)
                            priceSell = quto.stockData.DownPrice / (double)quto.stockData.PriceUnit;

                        // A file limit price outside the day's limits adds a note, but only for a
                        // stock code not already in tmpList.
                        if (tmpInfo.LimtPrice > 1E-06)
                        {
                            if ((tmpInfo.LimtPrice > quto.stockData.UpPrice / (double)quto.stockData.PriceUnit && quto.stockData.UpPrice > 0) || (tmpInfo.LimtPrice < quto.stockData.DownPrice / (double)quto.stockData.PriceUnit && quto.stockData.DownPrice > 0))
                            {
                                if (tmpList.FirstOrDefault(o => o.StockCode == tmpInfo.StockCode) == null)
                                {
                                    ErrorMsg += tmpInfo.StockCode + " 价格超过涨跌停\n";
                                }
                            }
                        }
                    }
                }
                tmpInfo.FloatPrice = priceSell;
            }
            else
                tmpInfo.FloatPrice = tmpInfo.Last_price;

            tmpInfo.CalculateHoldPandl();
            // Tick snapping for HKGT and HSGT and Precision rounding for other exchanges work as
            // in the quantity step.
            if (tmpInfo.Exchange_no == (int)StockExchangeType.HKGT || tmpInfo.Exchange_no == (int)StockExchangeType.HSGT)
            {
                float priceUnit;
                var data = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= tmpInfo.FloatPrice && tmpInfo.FloatPrice < o.end_price && tmpInfo.Stock_type == o.stock_type);
                if (data != null)
                {
                    priceUnit = (float)data.step_price;
                }
                else
                {
                    priceUnit = 0.001f;
                }
                int precision = CalculateHelper.GetPrecision(priceUnit);
                tmpInfo.FloatPrice = CalculateHelper.GetHKPrice(tmpInfo.FloatPrice, priceUnit, precision);

                tmpInfo.step_price = priceUnit;
            }
            else
            {
                tmpInfo.FloatPrice = Math.Round(tmpInfo.FloatPrice, tmpInfo.Precision);
            }
            //光速导入目前不管是不是市价单导入价格文件里面的价格都不起作用
            if (tmpInfo.LimtPrice < 1E-06)
            {
                // With no file price the amount is CalcQty at FloatPrice. With a file price, the
                // CalcAmt set earlier is kept.
                tmpInfo.CalcAmt = tmpInfo.CalcQty * tmpInfo.FloatPrice;
            }
            // In both cases CalcAmt is then multiplied by the rate for the entry's account,
            // exchange and direction, for example 100,000 at 0.9 gives 90,000.
            tmpInfo.CalcAmt = tmpInfo.CalcAmt * DC.HKRateDC.Ins.GetRate(new AccountKey(tmpInfo.Product_No, tmpInfo.AssetAccoNo, tmpInfo.Exch_group_No), tmpInfo.Exchange_no, tmpInfo.Dir);
        }

        /// <summary>
        /// 根据证券编号得到证券代码
        /// </summary>
        /// <param name="stockcode">证券代码</param>
        /// <param name="exchangeno">市场</param>
        /// <returns></returns>
        private string GetStockCodeByNo(string stockcode, string exchangeno)
        {
            // Blank input gives null, which the caller logs as an unknown code.
            if (string.IsNullOrWhiteSpace(stockcode))
            {
                return null;
            }
            stockcode = CalculateHelper.RemoveNotNumber(stockcode);
            // A blank, "sz" or "SZ" market pads the code to six digits, for example 123 becomes
            // 000123. Other spellings such as "Sz" are not padded by this branch.
            if (string.IsNullOrWhiteSpace(exchangeno) || exchangeno == "sz" || exchangeno == "SZ")
            {
                while (stockcode.Length < 6)
                {
                    stockcode = "0" + stockcode;
                }
            }

            // HGT and SGT, in upper or lower case, pad the code to five digits, for example 700
            // becomes 00700. SH and BJ codes are returned without padding.
            if (exchangeno == "hgt" || exchangeno == "HGT" || exchangeno == "sgt" || exchangeno == "SGT")
            {
                while (stockcode.Length < 5)    //港股
                {
                    stockcode = "0" + stockcode;
                }
            }

            return stockcode;
        }
        /// <summary>
        /// Margin directions (margin buy, short sell, sell-to-repay and both buy-to-return codes)
        /// are checked on both the positive and the negative side. They fail on a non-credit
        /// account, or on an entry that is not of stock type 股票 on the 上交所 or 深交所 exchange. When
        /// neither side holds a margin direction, the entry always passes.
        /// </summary>
        private bool Valide(CalcPositionInfo account, SwitchParam param)
        {
            if (account.AssetAccoType != (int)AssetAccoTypeEnum.信用账户)
            {
                if (new[] { (int)RZRQDirection.融资买入, (int)RZRQDirection.融券卖出, (int)RZRQDirection.卖券还款, (int)RZRQDirection.买券还券, (int)RZRQDirection.买券还券专项 }.Contains(param.PositiveDir) || new[] { (int)RZRQDirection.融资买入, (int)RZRQDirection.融券卖出, (int)RZRQDirection.卖券还款, (int)RZRQDirection.买券还券, (int)RZRQDirection.买券还券专项 }.Contains(param.NegativeDir))
                {
                    return false;
                }
            }
            if (new[] { (int)RZRQDirection.融资买入, (int)RZRQDirection.融券卖出, (int)RZRQDirection.卖券还款, (int)RZRQDirection.买券还券, (int)RZRQDirection.买券还券专项 }.Contains(param.PositiveDir) || new[] { (int)RZRQDirection.融资买入, (int)RZRQDirection.融券卖出, (int)RZRQDirection.卖券还款, (int)RZRQDirection.买券还券, (int)RZRQDirection.买券还券专项 }.Contains(param.NegativeDir))
            {
                if (account.Stock_type != (int)StockType.股票 || (account.Exchange_no != (int)StockExchangeType.上交所 && account.Exchange_no != (int)StockExchangeType.深交所))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 检查数量
        /// </summary>
        /// <param name="orderQty"></param>
        /// <param name="item"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private long QtyCheck(long orderQty, CalcPositionInfo item, SwitchParam param, AccountData accountInfo, bool checkAvail = false)
        {
            // Entries whose Dir is in DirectionConst.PositiveDir go to CheckBuy. Every other
            // direction, including 0, goes to CheckSell.
            if (DirectionConst.PositiveDir.Contains(item.Dir))
            {
                return CheckBuy(orderQty, item, param, accountInfo, checkAvail);
            }
            else
            {
                return CheckSell(orderQty, item, param, accountInfo, checkAvail);
            }
        }

        /// <summary>
        /// 卖出的零股处理
        /// </summary>
        /// <param name="orderQty"></param>
        /// <param name="item"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private long CheckSell(long orderQty, CalcPositionInfo item, SwitchParam param, AccountData accountInfo, bool checkAvail = false)
        {
            // Returns 0 when the parameter, the entry or the account record is missing.
            if (param == null || item == null || accountInfo == null)
            {
                return 0;
            }
            // With checkAvail, which the MatchOrder imports pass, the order is first capped at the
            // live position's command or order available quantity.
            if (checkAvail)
            {
                var posi = DC.PosiDC.Ins.StockPosi.FastFindFirst(item.Product_No, item.AssetAccoNo, item.Exch_group_No, item.StockCodeNo);
                if (posi != null)
                {
                    var manx = param.IsCommand ? posi.CommAvailableQty : posi.OrderAvailableQty;
                    if (manx < orderQty)
                    {
                        orderQty = (long)manx;
                    }
                }
            }

            double avaliableQty = 0;
            // avaliableQty is the command or order available quantity held on the entry, not the
            // live position read above.
            avaliableQty = param.IsCommand ? item.Command_available_qty : item.Order_available_qty;
            long resultQty = orderQty;
            // jy_posi is true outside command mode. In command mode it is the product's
            // CheckValidCommandPosi result for the operator's business configuration, and it gates
            // the caps at the available quantity.
            var jy_posi = !param.IsCommand || accountInfo.Product.CheckValidCommandPosi(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
            // Short-sell entries skip this first cap. Otherwise an order at or above the available
            // quantity is cut to it, for example 1,500 with 1,250 available becomes 1,250.
            if (resultQty >= avaliableQty && jy_posi && item.Dir != (int)RZRQDirection.融券卖出)
            {
                resultQty = (long)avaliableQty;
            }
            //获取配置项
            int isZeroSell = ConfigCenter.Instance.GetConfigInt(ConfigType.GuangSu, "sell_zero_deal", 0);

            // On STAR codes, when the order available quantity is below KCBMin_Qty, modes 1 and 2
            // sell the whole available quantity and mode 0 sells nothing. For example, 150
            // available with a minimum of 200 sells 150 in mode 1.
            if (ContractCodeCenter.IsSTARMarketCode(item.Exchange_no, item.StockCode))//科创板
            {
                if (item.Order_available_qty < item.KCBMin_Qty)  //最后一手必须一次性卖出
                {
                    if (isZeroSell == 1 || isZeroSell == 2)
                        resultQty = Convert.ToInt64(avaliableQty);
                    else
                        resultQty = 0;
                }
                else
                {
                    // Above that floor, a quantity below the minimum becomes the nearest multiple
                    // of KCBMin_Qty in mode 1, using banker's rounding so 100 / 200 = 0.5 gives 0.
                    // Mode 2 uses the minimum itself and mode 0 gives 0; quantities at or above
                    // the minimum stay as they are.
                    if (resultQty < item.KCBMin_Qty)
                    {
                        if (isZeroSell == 1)
                            resultQty = (long)Math.Round((resultQty * 1.0 / item.KCBMin_Qty), 0) * item.KCBMin_Qty;
                        else if (isZeroSell == 2)
                            resultQty = item.KCBMin_Qty;
                        else
                            resultQty = 0;
                    }
                }
            }
            else if (Math.Abs(orderQty % item.Min_Qty) != Math.Abs(avaliableQty % item.Min_Qty))
            {
                // Other codes are rounded only when the order's remainder modulo Min_Qty differs
                // from that of the available quantity. In mode 1 the order is rounded to the
                // nearest lot and capped at the available quantity. A leftover smaller than a lot
                // is then swept in: 1,230 with 1,250 available rounds to 1,200, and the 50 gap
                // makes it 1,250.
                if (isZeroSell == 1)
                {
                    //四舍五入
                    resultQty = (long)Math.Round((orderQty * 1.0 / item.Min_Qty), 0) * item.Min_Qty;
                    if (resultQty - avaliableQty > 0.00001 & jy_posi)
                    {
                        resultQty = (long)avaliableQty;
                    }
                    if (avaliableQty - resultQty > 1E-06 && avaliableQty - resultQty < item.Min_Qty)
                    {
                        resultQty = (long)avaliableQty;
                    }
                }
                else if (isZeroSell == 2)
                {
                    //向上舍入
                    resultQty = (long)Math.Ceiling(orderQty * 1.0 / item.Min_Qty) * item.Min_Qty;
                    // Mode 2 rounds up, so 430 becomes 500. The result is capped at the available
                    // quantity when jy_posi holds, and a leftover below a lot is swept in as in
                    // mode 1.
                    if (resultQty - avaliableQty > 1E-06 & jy_posi)
                    {
                        resultQty = (long)avaliableQty;
                    }
                    if (avaliableQty - resultQty > 1E-06 && avaliableQty - resultQty < item.Min_Qty)
                    {
                        resultQty = (long)avaliableQty;
                    }
                }
                else
                {
                    // Mode 0 floors to whole lots, so 430 becomes 400.
                    resultQty = resultQty / item.Min_Qty * item.Min_Qty;
                }
            }
            //港股按整手卖出
            else if (item.Exchange_no == (int)StockExchangeType.HKGT || item.Exchange_no == (int)StockExchangeType.HSGT)
            {
                // HKGT and HSGT reach this branch only when the remainders already match, and they
                // sell whole lots only. With a lot of 500, 800 against 1,300 available gives 500;
                // an order at or above the available quantity floors the available quantity
                // instead.
                if (orderQty >= avaliableQty)
                {
                    resultQty = (long)Math.Floor(avaliableQty / item.Min_Qty) * item.Min_Qty;
                }
                else
                {
                    resultQty = (long)Math.Floor((double)orderQty / item.Min_Qty) * item.Min_Qty;
                }
            }
            return resultQty;
        }

        /// <summary>
        /// 买入的零股处理
        /// </summary>
        /// <param name="orderQty">委托数量</param>
        /// <param name="item">股票信息</param>
        /// <param name="param">买入条件</param>
        /// <returns></returns>
        private long CheckBuy(long orderQty, CalcPositionInfo item, SwitchParam param, AccountData accountInfo, bool checkAvail = false)
        {
            //获取配置项
            int isZeroBuy = ConfigCenter.Instance.GetConfigInt(ConfigType.GuangSu, "buy_zero_deal", 0);

            // With checkAvail the order is first capped by capital: available money / LimtPrice /
            // rate, for example 100,000 / 10 / 1 = 10,000 shares.
            if (checkAvail)
            {
                var cap = DC.CapitalDC.Secu.FastFindFirst(item.Product_No, item.AssetAccoNo, item.Exch_group_No);
                if(cap != null)
                {
                    double manx = (param.IsCommand ? cap.AvailableCommand : cap.Available) / item.LimtPrice / DC.HKRateDC.Ins.GetRate(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No), item.Exchange_no, item.Dir);
                    if (manx < orderQty)
                    {
                        orderQty = (long)manx;
                    }
                }   
            }

            // Below the STAR minimum: mode 2 buys the minimum (nothing for a zero quantity), mode 1
            // rounds in minimum-sized steps and mode 0 buys nothing.
            if (ContractCodeCenter.IsSTARMarketCode(item.Exchange_no, item.StockCode) && orderQty < item.KCBMin_Qty)//科创板
            {
                // With KCBMin_Qty 200, mode 1 turns 150 into round(0.75) × 200 = 200 and 90 into
                // round(0.45) × 200 = 0.
                int kcb = item.KCBMin_Qty;
                if (isZeroBuy == 2)
                    return orderQty > 0 ? kcb : 0;
                else if (isZeroBuy == 1)
                    return (long)Math.Round((orderQty * 1.0 / kcb), 0) * kcb;
                else
                    return 0;
            }
            // Other codes, and STAR quantities at or above KCBMin_Qty, are rounded to Min_Qty.
            // Mode 1 takes the nearest multiple with banker's rounding, so 430 gives 400 and 250
            // gives 200.
            if (isZeroBuy == 1)
            {
                return (long)Math.Round((orderQty * 1.0 / item.Min_Qty), 0) * item.Min_Qty;
            }
            else if (isZeroBuy == 2)
            {
                // Mode 2 rounds up to a whole lot, so 430 gives 500.
                return (long)Math.Ceiling(orderQty * 1.0 / item.Min_Qty) * item.Min_Qty;
            }
            else
            {
                // Mode 0 floors by integer division, so 480 gives 400.
                return orderQty / item.Min_Qty * item.Min_Qty;
            }
        }

        /// <summary>
        /// 根据比例选择获取净值
        /// </summary>
        /// <param name="account"></param>
        /// <param name="policy"></param>
        private double GetNavByCreatePolicy(AccountData account, CreatePolicy policy)
        {
            // Returns 0 when the account, its exchange group or the group's Nav is missing.
            if (account == null || account.ExchGroup == null || account.ExchGroup.Nav == null)
            {
                return 0;
            }
            switch (policy)
            {
                case CreatePolicy.NavRatio:
                case CreatePolicy.TargetNavRatio:
                case CreatePolicy.BasketTargetNavRatio:
                case CreatePolicy.BasketNavRatio:
                case CreatePolicy.BasketSingleNavRatio:
                case CreatePolicy.BasketSingleTargetNavRatio:
                    // The group-based policies use the exchange group's current NavAsset.
                    return account.ExchGroup.NavAsset;
                case CreatePolicy.BeginEvaluNavRatio:
                case CreatePolicy.TargetBeginEvaluNavRatio:
                case CreatePolicy.BasketTargetBeginEvaluNavRatio:
                case CreatePolicy.BasketBeginEvaluNavRatio:
                case CreatePolicy.BasketSingleBeginEvaluNavRatio:
                case CreatePolicy.BasketSingleTargetBeginEvaluNavRatio:
                    return account.ExchGroup.Nav.begin_evalu_nav_asset;
                case CreatePolicy.ProdNavRatio:
                case CreatePolicy.BasketProdNavRatio:
                case CreatePolicy.TargetProdNavRatio:
                case CreatePolicy.BasketTargetProdNavRatio:
                case CreatePolicy.TargetCostRatio:
                case CreatePolicy.BasketSingleTargetProdNavRatio:
                    // The product NAV policies, and TargetCostRatio as well, use the product's
                    // current nav_asset.
                    return account.Product.Nav.nav_asset;
                case CreatePolicy.ProdBeginNavRatio:
                case CreatePolicy.BasketProdBeginNavRatio:
                case CreatePolicy.TargetProdBeginNavRatio:
                case CreatePolicy.BasketTargetProdBeginNavRatio:
                case CreatePolicy.BasketSingleTargetProdBeginNavRatio:
                    return account.Product.Nav.begin_NAV;
                case CreatePolicy.ProdBeginEvaluNavRatio:
                case CreatePolicy.BasketProdBeginEvaluNavRatio:
                case CreatePolicy.TargetProdBeginEvaluNavRatio:
                case CreatePolicy.BasketTargetProdBeginEvaluNavRatio:
                case CreatePolicy.BasketSingleTargetProdBeginEvaluNavRatio:
                    return account.Product.Nav.begin_evalu_nav_asset;
                case CreatePolicy.ProductAssetChange:
                case CreatePolicy.BasketSingleProductAssetChange:
                    // The asset-change policies use the change value recorded for the product
                    // number.
                    return DC.ProductAssetChangeDC.Ins.GetChangeValueByProductNo(account.Product.No);
                // Any policy not listed, such as BasketTotalAmt or TotalAmt, gets 0.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the rate-converted price per share for the target and single-beginning branches,
        /// or 0 for null input.
        /// </summary>
        private double GetCalcPrice(CalcPositionInfo item, SwitchParam param)
        {
            if (item == null || param == null)
            {
                return 0;
            }
            // isTarget covers the five plain target-ratio policies and the five single-target
            // basket policies. The proportional target basket policies and TargetCostRatio are not
            // in it.
            var isTarget = param.CreatePolicy == CreatePolicy.TargetBeginEvaluNavRatio || param.CreatePolicy == CreatePolicy.TargetNavRatio
    || param.CreatePolicy == CreatePolicy.TargetProdNavRatio || param.CreatePolicy == CreatePolicy.TargetProdBeginNavRatio || param.CreatePolicy == CreatePolicy.TargetProdBeginEvaluNavRatio
    || param.CreatePolicy == CreatePolicy.BasketSingleTargetNavRatio || param.CreatePolicy == CreatePolicy.BasketSingleTargetBeginEvaluNavRatio
    || param.CreatePolicy == CreatePolicy.BasketSingleTargetProdNavRatio || param.CreatePolicy == CreatePolicy.BasketSingleTargetProdBeginNavRatio || param.CreatePolicy == CreatePolicy.BasketSingleTargetProdBeginEvaluNavRatio;

            // Target policies price at Last_price and pass 3 as the rate direction. The others use
            // FloatPrice with 1 when param.Dir is in PositiveDir and 2 otherwise, for example 12.5
            // at a rate of 0.9 gives 11.25.
            if (isTarget)
            {
                return item.Last_price * DC.HKRateDC.Ins.GetRate(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No), item.Exchange_no, isTarget ? 3 : (DirectionConst.PositiveDir.Contains(param.Dir) ? 1 : 2));
            }
            return item.FloatPrice * DC.HKRateDC.Ins.GetRate(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No), item.Exchange_no, isTarget ? 3 : (DirectionConst.PositiveDir.Contains(param.Dir) ? 1 : 2));
        }
    }
}
