/*
 * Works out how many shares one selected account should order for the contract chosen in a
 * multi-account order panel with margin and debt fields, and returns that count. The quantity
 * setting e and the price i are resolved first, falling back to limit or last prices from
 * RealTimeData when no price was entered. A switch on intqtytype turns e into a raw count; the
 * fixed quantity, amount and margin modes then split a total across accounts with a nested switch
 * on intallottype. A second switch on traderdir caps the count by funds, positions or margin,
 * applies lot rounding and ConfigCenter settings, and writes the price into the account's
 * OrderPrice. The panel-level fields it reads (Volume, Price, intqtytype, intallottype, traderdir
 * and the Total... sums) must already hold the current state before it is called.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Message;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System;
using System.Windows.Threading;
using TradeBase;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资融券多账户下单面板
    /// </summary>
    public partial class MultiRzrqOrderViewModel : TradeBaseViewModel, IQuotaCallBack
    {
        /// <summary>
        /// 分配数量
        /// </summary>
        /// <param name="calcAccountInfo"></param>
        /// <param name="IsAutoCalc"></param>
        /// <returns></returns>
        private long CalcOneQty(AccountItem calcAccountInfo, bool IsAutoCalc = true)
        {
            // Without a contract, or for an account that is not ticked, the method returns 0 at
            // once, before minunit or the account's OrderPrice is touched.
            if (SelectedContractCode == null)
                return 0;

            //不计算不选择的账户
            if (!calcAccountInfo.IsSelect)
                return 0;

            // minunit is not declared in this method, so the value written here stays on the
            // instance after the call. A zero MinUnit is replaced by 100 a few lines down, which
            // keeps every later division by minunit from dividing by zero. In between, e is
            // chosen: auto calculation always uses the panel's Volume, while a manual edit uses
            // the account's own QtyParameter when it is set.
            minunit = SelectedContractCode.MinUnit;

            //根据数量计算方式对应的数量值           
            var e = IsAutoCalc ? Volume.Value : calcAccountInfo.QtyParameter ?? Volume.Value;
            //如果单位值为0，那么设置最小交易单位为100
            if (minunit == 0)
                minunit = 100;
            // i is the working price for every later money-to-shares conversion, and it is written
            // back to calcAccountInfo.OrderPrice at the end.
            double i = Price.Value;

            //涨停板或者跌停板  
            // 这里如果价格为0，则表示是涨跌停板下单，但是一直取涨停最新值价格会一直变化，所以要特殊处理
            if (Price < 0.00001 && RealTimeData != null)
            {
                // Both branches pick the same price. The only difference is that outside the
                // PriceText literal checked here, a resulting price of zero or less falls back to
                // LastPrice.
                if (PriceText != "保护限价")
                {
                    // The replacement applies only when i is exactly 0; a nonzero entered price is
                    // kept. With Dir 1, 5 or 8 the UpperLimitPrice is used, with Dir 2, 6 or 7 the
                    // LowerLimitPrice, and with any other Dir the LastPrice.
                    i = i == 0 ? (RealTimeData == null ? 0 : ((_calcParam.Dir == 1 || _calcParam.Dir == 5 || _calcParam.Dir == 8) ? RealTimeData.UpperLimitPrice :
                            ((_calcParam.Dir == 2 || _calcParam.Dir == 6 || _calcParam.Dir == 7) ? RealTimeData.LowerLimitPrice : RealTimeData.LastPrice))) : i;

                    // A zero or missing limit price would leave i at 0, and every price-based
                    // quantity below would then stay 0, so the last price is used instead.
                    if (i <= 0) //上下限价 为0时取最新价
                        i = RealTimeData == null ? 0 : RealTimeData.LastPrice;
                }
                else   //市价单情况逻辑
                {
                    // Unlike the branch above, there is no fallback here, so a zero limit price
                    // leaves i at 0 and the price-based modes produce no quantity.
                    i = i == 0 ? (RealTimeData == null ? 0 : ((_calcParam.Dir == 1 || _calcParam.Dir == 5 || _calcParam.Dir == 8) ? RealTimeData.UpperLimitPrice :
                            ((_calcParam.Dir == 2 || _calcParam.Dir == 6 || _calcParam.Dir == 7) ? RealTimeData.LowerLimitPrice : RealTimeData.LastPrice))) : i;
                }
            }

            //最后计算出来的结果值
            long calcqty = 0, calcQty = 0;

            //折扣系数
            double avialmargin = calcAccountInfo.DiscountCoeffi;
            // prodratio is only set in the two product-ratio modes, as the account's ProductNAV
            // divided by the base account's ProductNAV.
            double prodratio = 0;
            // Stage one: turn e into a raw per-account count according to intqtytype. A type that
            // matches no case leaves calcQty at 0. The traderdir switch further down then caps and
            // rounds the count.
            switch (intqtytype)
            {
                // The Amount and Qty cases share this block. Here Qty copies e straight through
                // as the total, and Amount is the one that treats e as money: e*10000/i. Example:
                // e=50, i=10 gives 50*10000/10 = 50000 shares.
                case (int)DistributeCode.QtyType.Amount: //固定金额      
                case (int)DistributeCode.QtyType.Qty: //固定数量           
                    {
                        //计算出需要分配下去的总数量

                        if (intqtytype == (int)DistributeCode.QtyType.Qty)
                        {
                            calcqty = CalculateHelper.ConvertToInt64(e);
                        }
                        else if (i != 0)
                        {
                            // When i is 0, calcqty stays 0, so an amount order without a usable
                            // price gives every account 0 shares.
                            calcqty = CalculateHelper.ConvertToInt64((e * 10000) / i);
                        }

                        // A manual edit with an account-specific QtyParameter means e already
                        // belongs to this account. The total is used as is, with no split, and the
                        // break leaves the outer switch, which also skips the debug log below.
                        if (!IsAutoCalc && calcAccountInfo.QtyParameter != null)
                        {
                            calcQty = calcqty;
                            break;
                        }

                        //根据分配算法计算出分配给账户的固定价格，以股为单位     
                        calcQty = calcqty;   //平均分配分配
                        // calcQty has just been set to the whole total, so an allocation type that
                        // matches no case below gives every account the full undivided total.
                        switch (intallottype)
                        {
                            case (int)DistributeCode.AllotType.Avg: //平均分配     
                                // Average split uses integer division. For example, 1000 shares
                                // over 3 selected accounts gives 333 each, and the leftover share
                                // is not assigned to anyone.
                                if (TotalAccountCount > 0)
                                {
                                    calcQty = calcqty / TotalAccountCount;
                                }
                                break;
                            // Weight split: an account with weight 2 out of a total weight of 5
                            // and a total of 1000 gets 2/5 × 1000 = 400. When TotalWeightRatio is
                            // 0, the account keeps the full total.
                            case (int)DistributeCode.AllotType.Weight: //权重分配                         
                                if (TotalWeightRatio != 0)
                                {
                                    calcQty = CalculateHelper.ConvertToInt64(calcAccountInfo.WeightRatio / TotalWeightRatio * calcqty);
                                }
                                break;
                            case (int)DistributeCode.AllotType.NAV:
                                // NAV split: a total of 1000 for an account with NAV 3,000,000 out
                                // of TotalNAV 12,000,000 gives 1000 × 0.25 = 250.
                                calcQty = CalculateHelper.ConvertToInt64(calcqty * (calcAccountInfo.AccountInfo.NAV / TotalNAV));
                                break;
                            // The account's share follows its current holding out of the summed
                            // holding across accounts. When that sum is 0 or below, the full total
                            // is kept.
                            case (int)DistributeCode.AllotType.CurrentRatio://当前持仓数量比
                                if (TotalCurrentHoldQty > 0)
                                {
                                    calcQty = CalculateHelper.ConvertToInt64(calcAccountInfo.StockPositionInfo.CurrentQty / TotalCurrentHoldQty * calcqty);
                                }
                                break;
                            // The BeginRatio cases are tried in order. Margin directions use the
                            // account's share of begin amount, sell uses its share of begin
                            // holding, and buy uses its share of begin amount. The inner breaks
                            // exit only the allocation switch, and when a needed total is 0 the
                            // next condition is tried. If none applies, the full total remains.
                            case (int)DistributeCode.AllotType.BeginRatio://期初占比	
                                if (traderdir == (int)DistributeCode.TraderDir.T_MarginBuy_June || traderdir == (int)DistributeCode.TraderDir.T_MarginSell_June)
                                {
                                    if (TotalBeginAmt > 0)
                                    {
                                        calcQty = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.BeginAmt / TotalBeginAmt * calcqty);
                                        // This break ends only the inner allocation switch;
                                        // control continues to the debug log and then to the outer
                                        // case's break.
                                        break;
                                    }
                                }
                                if (IsSelectSell || traderdir == (int)DistributeCode.TraderDir.T_Sell)
                                {
                                    if (TotalBeginHoldQty > 0)
                                    {
                                        calcQty = CalculateHelper.ConvertToInt64(calcAccountInfo.StockPositionInfo.BeginQty / TotalBeginHoldQty * calcqty);
                                        break;
                                    }
                                }
                                if (IsSelectBuy || traderdir == (int)DistributeCode.TraderDir.T_Buy)
                                {
                                    if (TotalBeginAmt > 0)
                                    {
                                        calcQty = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.BeginAmt / TotalBeginAmt * calcqty);
                                    }
                                }
                                break;
                        }

                        // The log records the inputs to each split formula, which is the only
                        // trace of how a per-account count was reached.
                        LogHelper.Logger.Debug("融资融券多账户绝对数量绝对金额计算,计算单价" + i + "修改数量参数触发" + (IsAutoCalc == false && calcAccountInfo.QtyParameter != null).ToString()
                                                + "选中账户数量" + TotalAccountCount + "总权重" + TotalWeightRatio + "权重比例" + calcAccountInfo.WeightRatio + "净值" + calcAccountInfo.AccountInfo.NAV + "总净值" + TotalNAV
                                                + "持仓数量" + calcAccountInfo.StockPositionInfo.CurrentQty + "当前持仓数量汇总" + TotalCurrentHoldQty + "期初金额" + calcAccountInfo.AccountInfo.BeginAmt + "期初数量"
                                                + calcAccountInfo.StockPositionInfo.BeginQty + "期初总资金" + TotalBeginAmt + "账户信息" + intqtytype + ":" + intallottype + ":" + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                // With intqtytype equal to Margin, the total is e divided by the account's margin
                // level, times 10000, over the price. For example, e=30, level 0.5 and i=20 give
                // 30/0.5 × 10000 / 20 = 30000.
                case (int)DistributeCode.QtyType.Margin://固定保证金
                    {
                        //计算出需要分配下去的总数量
                        if (intqtytype == (int)DistributeCode.QtyType.Amount)
                        {
                            calcqty = CalculateHelper.ConvertToInt64(e);
                        }
                        else if (intqtytype == (int)DistributeCode.QtyType.Qty)
                        {
                            if (i > 0)
                            {
                                calcqty = CalculateHelper.ConvertToInt64((e * 10000) / i);
                            }
                        }
                        else
                        {
                            if (i > 0)
                            {
                                calcqty = CalculateHelper.ConvertToInt64(e / MarginLevelValue(calcAccountInfo) * 10000 / i);
                            }
                        }

                        // Same as the quantity/amount block: a manual per-account QtyParameter
                        // bypasses the split, and the break skips the margin debug log.
                        if (!IsAutoCalc && calcAccountInfo.QtyParameter != null)
                        {
                            calcQty = calcqty;
                            break;
                        }

                        //根据分配算法计算出分配给账户的固定价格，以股为单位     
                        calcQty = calcqty;   //平均分配分配
                        // This allocation switch repeats the one above, except that the NAV split
                        // here only runs when TotalNAV is nonzero and otherwise keeps the full
                        // total.
                        switch (intallottype)
                        {
                            case (int)DistributeCode.AllotType.Avg: //平均分配     
                                if (TotalAccountCount > 0)
                                {
                                    calcQty = calcqty / TotalAccountCount;
                                }
                                break;
                            case (int)DistributeCode.AllotType.Weight: //权重分配                         
                                if (TotalWeightRatio != 0)
                                {
                                    calcQty = CalculateHelper.ConvertToInt64(calcAccountInfo.WeightRatio / TotalWeightRatio * calcqty);
                                }
                                break;
                            case (int)DistributeCode.AllotType.NAV:
                                if (TotalNAV != 0)
                                {
                                    calcQty = CalculateHelper.ConvertToInt64(calcqty * (calcAccountInfo.AccountInfo.NAV / TotalNAV));
                                }
                                break;
                            case (int)DistributeCode.AllotType.CurrentRatio://当前持仓数量比
                                if (TotalCurrentHoldQty > 0)
                                {
                                    calcQty = CalculateHelper.ConvertToInt64(calcAccountInfo.StockPositionInfo.CurrentQty / TotalCurrentHoldQty * calcqty);
                                }
                                break;
                            // The BeginRatio order is the same as in the quantity/amount block:
                            // margin direction first, then sell by begin holding, then buy by
                            // begin amount.
                            case (int)DistributeCode.AllotType.BeginRatio://期初占比		
                                if (traderdir == (int)DistributeCode.TraderDir.T_MarginBuy_June || traderdir == (int)DistributeCode.TraderDir.T_MarginSell_June)
                                {
                                    if (TotalBeginAmt > 0)
                                    {
                                        calcQty = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.BeginAmt / TotalBeginAmt * calcqty);
                                        break;
                                    }
                                }
                                if (IsSelectSell || traderdir == (int)DistributeCode.TraderDir.T_Sell)
                                {
                                    if (TotalBeginHoldQty > 0)
                                    {
                                        calcQty = CalculateHelper.ConvertToInt64(calcAccountInfo.StockPositionInfo.BeginQty / TotalBeginHoldQty * calcqty);
                                        break;
                                    }
                                }
                                if (IsSelectBuy || traderdir == (int)DistributeCode.TraderDir.T_Buy)
                                {
                                    if (TotalBeginAmt > 0)
                                    {
                                        calcQty = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.BeginAmt / TotalBeginAmt * calcqty);
                                    }
                                }
                                break;
                        }

                        // MarginLevelValue is called again for the log, so the logged level comes
                        // from a separate call from the one used above.
                        LogHelper.Logger.Debug("融资融券多账户绝对保证金计算,计算单价" + i + "保证金比例" + MarginLevelValue(calcAccountInfo) + "修改数量参数触发" + (IsAutoCalc == false && calcAccountInfo.QtyParameter != null).ToString()
                                              + "账户信息" + intqtytype + ":" + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                // e is a percentage of the account's NAV, or of its BeginNAV for the second type,
                // scaled by the discount coefficient and converted at price i. For example, e=10,
                // NAV 1,000,000, coefficient 0.9 and i=50 give 0.1 × 1,000,000 × 0.9 / 50 = 1800.
                case (int)DistributeCode.QtyType.NAVRatio://订单净值比例
                case (int)DistributeCode.QtyType.BeginYesNAVRatio:
                    {
                        double tatalNAV = intqtytype == (int)DistributeCode.QtyType.NAVRatio ? calcAccountInfo.AccountInfo.NAV : calcAccountInfo.AccountInfo.BeginNAV;

                        LogHelper.Logger.Debug("融资融券多账户订单净值比例或交易组昨日净值比例计算,折扣系数" + avialmargin +
                                               "账户净值" + tatalNAV + "计算单价" + i + "账户信息" + intqtytype
                                               + ":" + calcAccountInfo.ToString() + "数量参数" + e);

                        if (i > 0)
                        {
                            calcQty = CalculateHelper.ConvertToInt64((e / 100 * tatalNAV * avialmargin) / i);
                        }
                    }
                    break;
                // The percentage applies directly to the current share holding, with no price
                // involved. For example, e=50 with 3000 shares held gives 1500.
                case (int)DistributeCode.QtyType.PosRatio://订单持仓比例
                    {
                        calcQty = CalculateHelper.ConvertToInt64(e / 100 * calcAccountInfo.StockPositionInfo.CurrentQty);

                        LogHelper.Logger.Debug("融资融券多账户持仓比例计算,持仓数量" + calcAccountInfo.StockPositionInfo.CurrentQty + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                // For margin directions, the percentage of FreeMargin is converted at price i. Buy
                // uses the percentage of Available cash over price. Sell uses the percentage of
                // OrderAvailableQty directly as shares. Any other direction, or a zero price
                // outside the margin directions, leaves calcQty at 0.
                case (int)DistributeCode.QtyType.AvailRatio://订单可用比例
                    {
                        if (traderdir == (int)DistributeCode.TraderDir.T_MarginBuy_June || traderdir == (int)DistributeCode.TraderDir.T_MarginSell_June)
                        {
                            if (i > 0)
                            {
                                calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.FreeMargin) / i);
                            }
                        }
                        else if (i > 0)
                        {
                            if (IsSelectBuy || traderdir == (int)DistributeCode.TraderDir.T_Buy)
                            {
                                calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.AccountInfo.Available) / i);
                            }
                            else if (IsSelectSell || traderdir == (int)DistributeCode.TraderDir.T_Sell)
                            {
                                calcQty = CalculateHelper.ConvertToInt64(e / 100 * calcAccountInfo.StockPositionInfo.OrderAvailableQty);
                            }
                        }

                        LogHelper.Logger.Debug("融资融券多账户可用比例计算,可用保证金" + calcAccountInfo.FreeMargin + "可用资金" + calcAccountInfo.AccountInfo.Available + "订单可用数量" + calcAccountInfo.StockPositionInfo.OrderAvailableQty
                                               + "计算单价" + i + "交易方向" + traderdir + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                // The percentage of the begin-of-day holding is taken directly as shares. For
                // example, e=20 with BeginQty 5000 gives 1000.
                case (int)DistributeCode.QtyType.StartHoldRatio://订单期初持仓比例
                    {
                        calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.StockPositionInfo.BeginQty));
                        LogHelper.Logger.Debug("融资融券多账户期初数量比例计算,期初数量" + calcAccountInfo.StockPositionInfo.BeginQty + "计算单价" + i + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                // Both the price and the begin valuation NAV must be positive; otherwise the count
                // is set to 0 explicitly rather than divided.
                case (int)DistributeCode.QtyType.StartEvaluNAVRatio://订单期初估值净值比
                    {
                        var evaluNav = calcAccountInfo.AccountInfo.BeginEvaluNAVAsset;
                        if (i > 0 && evaluNav > 0)
                        {
                            calcQty = CalculateHelper.ConvertToInt64((e / 100 * evaluNav * avialmargin) / i);
                        }
                        else
                        {
                            calcQty = 0;
                        }
                        LogHelper.Logger.Debug("融资融券多账户期初估值净值比例计算,折扣系数" + avialmargin + "期初估值净值" + evaluNav + "计算单价" + i + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                // Same formula as the previous case, using the product-level begin valuation NAV
                // instead of the account's.
                case (int)DistributeCode.QtyType.BeginEvalNAVRatio://订单产品昨日估值净值比
                    {
                        var evaluNav = calcAccountInfo.AccountInfo.ProductBeginEvaluNAVAsset;
                        if (i > 0 && evaluNav > 0)
                        {
                            calcQty = CalculateHelper.ConvertToInt64((e / 100 * evaluNav * avialmargin) / i);
                        }
                        else
                        {
                            calcQty = 0;
                        }
                        LogHelper.Logger.Debug("融资融券多账户产品昨日估值净值比例计算,折扣系数" + avialmargin + "产品昨日估值净值" + evaluNav + "计算单价" + i + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                // FreeMargin is first divided by the margin level to get buying power, then
                // converted at price. For example, e=50, FreeMargin 200,000, level 0.5 and i=40
                // give 0.5 × 200,000 / 0.5 / 40 = 5000.
                case (int)DistributeCode.QtyType.AvailMarginRatio://订单可用保证金比例
                    {
                        if (i > 0)
                        {
                            calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.FreeMargin / MarginLevelValue(calcAccountInfo)) / i);
                        }
                        LogHelper.Logger.Debug("融资融券多账户保证金比例计算,可用保证金" + calcAccountInfo.FreeMargin + "保证金比例" + MarginLevelValue(calcAccountInfo) + "计算单价" + i + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                // On the buy side, the percentage of MarginDebt is used directly as a share count
                // with no price. Otherwise, the percentage of FinancingLiabilities is a money
                // amount converted at price i.
                case (int)DistributeCode.QtyType.DebtRatio://订单负债比例
                    {
                        if (IsSelectBuy || traderdir == (int)DistributeCode.TraderDir.T_Buy)
                        {
                            calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.MarginDebt));
                        }
                        else if (i >0)
                        {
                            calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.FinancingLiabilities) / i);
                        }

                        LogHelper.Logger.Debug("融资融券多账户负债比例计算,融券负债" + calcAccountInfo.MarginDebt + "融资负债" + calcAccountInfo.FinancingLiabilities + "账户信息:" + calcAccountInfo.ToString()
                            + "计算单价" + i + "数量参数" + e);
                    }
                    break;
                // The percentage of the account's AllAsset is scaled by the discount coefficient
                // and converted at price. For example, e=5, AllAsset 4,000,000, coefficient 1 and
                // i=20 give 10000.
                case (int)DistributeCode.QtyType.AssetProdRatio://订单总资产比
                    {
                        if (i > 0)
                        {
                            calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.AccountInfo.AllAsset * avialmargin) / i);
                        }
                        LogHelper.Logger.Debug("融资融券多账户总资产比例计算,折扣系数" + avialmargin + "总资产" + calcAccountInfo.AccountInfo.AllAsset + "计算单价" + i + "账户信息:" + calcAccountInfo.ToString()
                            + "数量参数" + e);
                    }
                    break;
                // Same pattern as the previous case, applied to the product-level NAV.
                case (int)DistributeCode.QtyType.TradeGroupProdRatio://订单产品净值比
                    {
                        if (i > 0)
                        {
                            calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.AccountInfo.ProductNAV * avialmargin) / i);
                        }

                        LogHelper.Logger.Debug("融资融券多账户产品净值比例计算,折扣系数" + avialmargin + "产品净值" + calcAccountInfo.AccountInfo.ProductNAV + "计算单价" + i + "账户信息:"
                            + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                // Same pattern again, applied to the product-level total asset PdAllAsset.
                case (int)DistributeCode.QtyType.TradeGroupProdAllAssetRatio://订单产品总资产比
                    {
                        if (i > 0)
                        {
                            calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.AccountInfo.PdAllAsset * avialmargin) / i);
                        }

                        LogHelper.Logger.Debug("融资融券多账户产品总资产比例计算,折扣系数" + avialmargin + "产品资产" + calcAccountInfo.AccountInfo.PdAllAsset + "计算单价" + i + "账户信息:"
                            + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                // Margin directions and buy both convert the percentage of BeginAmt at price. Sell
                // takes the percentage of BeginQty directly as shares. A zero price outside the
                // margin directions leaves 0 for every branch.
                case (int)DistributeCode.QtyType.BeginAvailRatio://订单期初可用比
                    {
                        if (traderdir == (int)DistributeCode.TraderDir.T_MarginBuy_June || traderdir == (int)DistributeCode.TraderDir.T_MarginSell_June)
                        {
                            if (i > 0)
                            {
                                calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.AccountInfo.BeginAmt) / i);
                            }
                        }
                        else if (i > 0)
                        {
                            if (IsSelectBuy || traderdir == (int)DistributeCode.TraderDir.T_Buy)
                            {
                                calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.AccountInfo.BeginAmt) / i);
                            }
                            else if (IsSelectSell || traderdir == (int)DistributeCode.TraderDir.T_Sell)
                            {
                                calcQty = CalculateHelper.ConvertToInt64((e / 100 * calcAccountInfo.StockPositionInfo.BeginQty));
                            }
                        }

                        // This log labels BeginAmt and BeginQty with the same text the
                        // available-ratio case uses for Available and OrderAvailableQty.
                        LogHelper.Logger.Debug("融资融券多账户可用比例计算,可用保证金" + calcAccountInfo.FreeMargin + "可用资金" + calcAccountInfo.AccountInfo.BeginAmt + "订单可用数量" + calcAccountInfo.StockPositionInfo.BeginQty
                           + "计算单价" + i + "交易方向" + traderdir + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                case (int)DistributeCode.QtyType.AvailAssetRatio://订单可用资产比
                    {
                        if (i > 0)
                        {
                            // The base amount comes from GetNAVByQtyType with the current
                            // intqtytype, then gets the same percentage, discount and price
                            // treatment as the other ratio modes.
                            calcQty = CalculateHelper.ConvertToInt64((e / 100 * GetNAVByQtyType(calcAccountInfo, intqtytype) * avialmargin) / i);
                        }
                        LogHelper.Logger.Debug("融资融券多账户可用比例计算,可用保证金" + calcAccountInfo.FreeMargin + "可用资金" + calcAccountInfo.AccountInfo.BeginAmt + "订单可用数量" + calcAccountInfo.StockPositionInfo.BeginQty
                           + "计算单价" + i + "交易方向" + traderdir + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + e);
                    }
                    break;
                case (int)DistributeCode.QtyType.ProdRatio://按产品份额比例分仓
                    {
                        // An account holding a quarter of the base account's product NAV
                        // (5,000,000 against 20,000,000) gets prodratio 0.25, so e=4000 becomes
                        // 1000 before DistributeProdQty adjusts it. A missing base account, or a
                        // base NAV below 0.000001, gives ratio 0.
                        prodratio = _calcParam.BaseAcco == null || _calcParam.BaseAcco.AccountInfo.ProductNAV < 0.000001 ? 0 : calcAccountInfo.AccountInfo.ProductNAV / _calcParam.BaseAcco.AccountInfo.ProductNAV;
                        calcQty = DistributeProdQty(calcAccountInfo, _calcParam, CalculateHelper.ConvertToInt64(e * prodratio), i);
                    }
                    break;
                case (int)DistributeCode.QtyType.ProdCashRatio://按产品金额比例分仓
                    {
                        prodratio = _calcParam.BaseAcco == null || _calcParam.BaseAcco.AccountInfo.ProductNAV < 0.000001 ? 0 : calcAccountInfo.AccountInfo.ProductNAV / _calcParam.BaseAcco.AccountInfo.ProductNAV;
                        // e is treated as money here: e=20, ratio 0.5 and i=10 give 20 × 0.5 ×
                        // 10000 / 10 = 10000, which DistributeProdQty then processes with the same
                        // price.
                        calcQty = CalculateHelper.ConvertToInt64(e * prodratio * 10000 / i);
                        calcQty = DistributeProdQty(calcAccountInfo, _calcParam, calcQty, i);
                    }
                    break;
            }

            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("融资融券订单账户信息为：" + calcAccountInfo.ProductName + "-" + calcAccountInfo.AssetAccountName + "-" + calcAccountInfo.ExchGroupName + "证券代码为：" + CodeText + ",计算价格为：" + i +
                                                "，计算订单数量为：" + calcQty + "，交易方向：" + traderdir + "，数量策略：" + intqtytype + "，分配策略：" + intallottype);

            //证券最大可卖数量，根据可用资金计算
            long calcMaxQty = 0;

            // Stage two: limit and round the raw count by direction. A traderdir not listed here
            // keeps the stage-one count without lot rounding. Several caps read enable_false_type,
            // whose default is AccountFalseType.Zero.
            switch (traderdir)
            {
                // Buy runs ZeroDeal first, then caps by cash. When i is 0 or less, calcMaxQty
                // stays 0, so any positive count exceeds the cap and is cut to 0 or scaled from 0.
                case (int)DistributeCode.TraderDir.T_Buy://买入  
                    {
                        //不足1手处理 0 不足1手时按0手 1：不足1手时按1手 2：按最小交易单位
                        calcQty = ZeroDeal(traderdir, calcQty, i, minunit);

                        if(i > 0) // 除数不能为0
                        {
                            if (calcAccountInfo.AccountInfo.Available > 0 && i != 0)
                            {
                                calcMaxQty = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.Available / i);
                            }
                            else
                            {
                                calcMaxQty = 0;
                            }
                        }
                        // When enable_false_type is Zero, the count is reduced to enable_ratio
                        // percent (default 100) of the affordable count. Any other setting drops
                        // the account to 0. For example, 10,000 cash at price 10 allows 1000; a
                        // request of 1500 with ratio 100 becomes 1000.
                        if (calcQty > calcMaxQty)
                        {
                            if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)DistributeCode.AccountFalseType.Zero) == (int)DistributeCode.AccountFalseType.Zero)
                            {
                                double thisratio = ConfigCenter.Instance.GetConfigDouble(configtype, "enable_ratio", 100);
                                calcQty = CalculateHelper.ConvertToInt64(calcMaxQty * thisratio / 100);
                            }
                            else
                            {
                                calcQty = 0;
                            }
                        }

                        // Integer division truncates to whole lots. For example, 1250 with minunit
                        // 100 becomes 1200, so the ratio cap above can end up slightly below
                        // enable_ratio percent.
                        calcQty = (calcQty / minunit) * minunit;
                        if (calcQty < 0)
                            calcQty = 0;

                    }
                    break;
                // Sell cannot exceed OrderAvailableQty. Under the Zero setting, the excess is cut
                // to the available amount. Otherwise the order keeps only an overshoot smaller
                // than one lot: 1000 against 950 available with minunit 100 becomes 950, while
                // 1100 becomes 0.
                case (int)DistributeCode.TraderDir.T_Sell:      //卖出
                    {
                        //最多只能卖出股份持仓数
                        if (calcQty > calcAccountInfo.StockPositionInfo.OrderAvailableQty)
                        {
                            if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)DistributeCode.AccountFalseType.Zero)
                                == (int)DistributeCode.AccountFalseType.Zero)
                            {
                                calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                            }
                            else
                            {
                                if (calcQty - calcAccountInfo.StockPositionInfo.OrderAvailableQty < minunit)
                                {
                                    calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                                }
                                else
                                {
                                    calcQty = 0;
                                }
                            }
                        }
                        // The odd-lot rule comes from a separate config type, SellZeroDeal, with
                        // default 0. A value matching neither named method falls to plain
                        // truncation.
                        int sellZeroType = ConfigCenter.Instance.GetConfigInt(ConfigType.SellZeroDeal, "sell_zero_deal", 0);
                        //卖出不足1手的处理
                        if (sellZeroType == (int)DistributeCode.SellZeroMethod.BenWei)
                        {
                            // Math.Round with no mode rounds halves to even: 250 with minunit 100
                            // gives 2.5 → 2 → 200, while 350 gives 400. The result is then clamped
                            // to OrderAvailableQty.
                            calcQty = (long)Math.Round(((double)calcQty / minunit), 0) * minunit;
                            if (calcQty - calcAccountInfo.StockPositionInfo.OrderAvailableQty > 0.000001)
                            {
                                calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                            }
                            // 卖不足1手处理
                            if (calcAccountInfo.StockPositionInfo.OrderAvailableQty - calcQty > 0.000001
                                && calcAccountInfo.StockPositionInfo.OrderAvailableQty - calcQty < minunit)
                            {
                                // If less than one lot would be left over after the sale, the
                                // whole remainder is sold. For example, 260 available and 200
                                // computed leave 60, which is under 100, so 260 is ordered.
                                calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                            }
                        }
                        else if (sellZeroType == (int)DistributeCode.SellZeroMethod.OutOfStock)
                        {
                            // Ceiling always rounds up to a full lot: 210 gives 300. The result is
                            // then clamped to available and the same odd-remainder rule is
                            // applied.
                            calcQty = (long)Math.Ceiling(((double)calcQty / minunit)) * minunit;
                            if (calcQty - calcAccountInfo.StockPositionInfo.OrderAvailableQty > 0.000001)
                            {
                                calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                            }
                            // 卖不足1手处理
                            if (calcAccountInfo.StockPositionInfo.OrderAvailableQty - calcQty > 0.000001
                                && calcAccountInfo.StockPositionInfo.OrderAvailableQty - calcQty < minunit)
                            {
                                calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                            }
                        }
                        else
                        {
                            // Plain truncation can leave an odd holding remainder unsold, because
                            // it never rounds up to OrderAvailableQty.
                            calcQty = (calcQty / minunit) * minunit;    //按minunit处理
                        }                                            

                        if (calcQty < 0)
                            calcQty = 0;
                    }
                    break;
                // When check_amt is on (the default), the cap is FreeMargin divided by the margin
                // level and the price. For example, 100,000 at level 0.5 and price 20 gives
                // 10,000. The cap is only enforced when IsNeedCheckAvailF returns true for the
                // account's PdNo.
                case (int)DistributeCode.TraderDir.T_MarginBuy_June:        //融资买入
                case (int)DistributeCode.TraderDir.T_MarginSell_June://融券卖出
                    {
                        if (ConfigCenter.Instance.GetConfigBool(configtype, "check_amt", true))
                        {
                            // With a zero price, calcMaxQty stays 0, so an enforced check cuts the
                            // count to 0 or to a ratio of 0.
                            if (i > 0)//计算数量时价格为0 不用计算
                                calcMaxQty = CalculateHelper.ConvertToInt64(calcAccountInfo.FreeMargin / MarginLevelValue(calcAccountInfo) / i);

                            if (IsNeedCheckAvailF(calcAccountInfo.PdNo))//需要判断可用
                            {
                                if (calcQty > calcMaxQty)
                                {
                                    if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)DistributeCode.AccountFalseType.Zero) == (int)DistributeCode.AccountFalseType.Zero)
                                    {
                                        double thisratio = ConfigCenter.Instance.GetConfigDouble(configtype, "enable_ratio", 100);
                                        calcQty = CalculateHelper.ConvertToInt64(calcMaxQty * thisratio / 100);
                                    }
                                    else
                                    {
                                        calcQty = 0;
                                    }
                                }
                            }
                        }

                        // Margin directions always truncate to whole lots, whether or not the cap
                        // ran.
                        calcQty = (calcQty / minunit) * minunit;
                        if (calcQty < 0)
                            calcQty = 0;

                    }
                    break;
                // When debt checking applies and FinancingLiabilities is effectively zero, the
                // order is 0. The break leaves the direction switch, skipping all rounding; the
                // price is still cached before returning.
                case (int)DistributeCode.TraderDir.T_Repay:  //卖券还款
                    {
                        if (IsNeedCheckDebt(calcAccountInfo.PdNo) && calcAccountInfo.FinancingLiabilities < 0.000001)//需要判断负债时
                        {
                            calcQty = 0;
                            break;
                        }

                        // The holding cap only runs when IsNeedCheckAvailF holds. Without it, the
                        // count may exceed OrderAvailableQty until the odd-lot clamps below.
                        if (IsNeedCheckAvailF(calcAccountInfo.PdNo))//需要判断可用
                        {
                            //最多只能卖出股份持仓数
                            if (calcQty > calcAccountInfo.StockPositionInfo.OrderAvailableQty)
                            {
                                if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)DistributeCode.AccountFalseType.Zero)
                                == (int)DistributeCode.AccountFalseType.Zero)
                                {
                                    calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                                }
                                else
                                {
                                    if (calcQty - calcAccountInfo.StockPositionInfo.OrderAvailableQty < minunit)
                                    {
                                        calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                                    }
                                    else
                                    {
                                        calcQty = 0;
                                    }
                                }
                            }
                        }

                        // The odd-lot handling repeats the sell case: round-half-even or ceiling,
                        // clamp to available, and take the whole remainder when less than one lot
                        // would be left.
                        int sellZeroType = ConfigCenter.Instance.GetConfigInt(ConfigType.SellZeroDeal, "sell_zero_deal", 0);
                        //卖出不足1手的处理
                        if (sellZeroType == (int)DistributeCode.SellZeroMethod.BenWei)
                        {
                            calcQty = (long)Math.Round(((double)calcQty / minunit), 0) * minunit;
                            if (calcQty - calcAccountInfo.StockPositionInfo.OrderAvailableQty > 0.000001)
                            {
                                calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                            }
                            // 卖不足1手处理
                            if (calcAccountInfo.StockPositionInfo.OrderAvailableQty - calcQty > 0.000001
                                && calcAccountInfo.StockPositionInfo.OrderAvailableQty - calcQty < minunit)
                            {
                                calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                            }
                        }
                        else if (sellZeroType == (int)DistributeCode.SellZeroMethod.OutOfStock)
                        {
                            calcQty = (long)Math.Ceiling(((double)calcQty / minunit)) * minunit;
                            if (calcQty - calcAccountInfo.StockPositionInfo.OrderAvailableQty > 0.000001)
                            {
                                calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                            }
                            // 卖不足1手处理
                            if (calcAccountInfo.StockPositionInfo.OrderAvailableQty - calcQty > 0.000001
                                && calcAccountInfo.StockPositionInfo.OrderAvailableQty - calcQty < minunit)
                            {
                                calcQty = (long)calcAccountInfo.StockPositionInfo.OrderAvailableQty;
                            }
                        }
                        else
                        {
                            calcQty = (calcQty / minunit) * minunit;    //按minunit处理
                        }

                        //卖券还款：当下单标的是科创板，token中CodeType设置为1或2时（即投资标的科创板），且OrderAvailableQty < 200 时,
                        //如果count大于等于200，则count有几个200整数倍就设置为几，否则不能下单
                        if (base.SelectedContractCode != null)
                        {
                            // For STAR market codes, the count is compared with the contract's
                            // MinQty instead of only with minunit. A falseType value of Zero or
                            // Ratio lets an account whose whole holding is below MinQty sell that
                            // holding truncated to lots; any other value gives 0.
                            if (IsNeedCheckAvailF(calcAccountInfo.PdNo)
                                && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode))
                            {
                                int falseType = ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)DistributeCode.AccountFalseType.Zero);
                                if (calcAccountInfo.StockPositionInfo.OrderAvailableQty < SelectedContractCode.MinQty && calcQty < SelectedContractCode.MinQty)
                                {
                                    if (falseType == (int)DistributeCode.AccountFalseType.Zero ||
                                        falseType == (int)DistributeCode.AccountFalseType.Ratio)
                                    {
                                        // 终极解决方案 取整+个位处理
                                        calcQty = (long)(calcAccountInfo.StockPositionInfo.OrderAvailableQty / minunit) * minunit;
                                    }
                                    else
                                    {
                                        calcQty = 0;
                                    }
                                }
                                else if (calcAccountInfo.StockPositionInfo.OrderAvailableQty >= SelectedContractCode.MinQty && calcQty < SelectedContractCode.MinQty)
                                {
                                    // Under Zero, a small count is rounded to the nearest MinQty
                                    // multiple, with halves going to even. For example, with
                                    // MinQty 200, a count of 150 gives 0.75 → 1 → 200, but 100
                                    // gives 0.5 → 0 → 0. Ratio lifts the count to exactly MinQty.
                                    if (falseType == (int)DistributeCode.AccountFalseType.Zero)
                                    {
                                        calcQty = (long)(Math.Round((calcQty * 1.0 / SelectedContractCode.MinQty), 0) * SelectedContractCode.MinQty);
                                    }
                                    else if (falseType == (int)DistributeCode.AccountFalseType.Ratio)
                                    {
                                        calcQty = Convert.ToInt64(SelectedContractCode.MinQty);
                                    }
                                    else
                                    {
                                        calcQty = 0;
                                    }
                                }
                                else    // calcQty 大于等于 200，按实际整数倍给
                                {
                                    calcQty = (calcQty / minunit) * minunit; // 默认按取整，兼容其他取整方式
                                }
                            }
                        }
                        // 科创板时，token返回200时，如果存在期初可用服为199.5，且计算出来器qty为199.8时，
                        // 此时不是minunit整数倍，存在个位数木有判断，存在bug
                        if (calcQty % minunit != calcAccountInfo.StockPositionInfo.OrderAvailableQty % minunit)
                        {
                            if ((calcQty / minunit * minunit + minunit) > calcAccountInfo.StockPositionInfo.OrderAvailableQty)
                            {
                                // 当计算得到的数量， 取整+个位 大于 期初时，可考虑取整
                                calcQty = calcQty / minunit * minunit; // 默认按取整，兼容其他取整方式
                            }
                            // 不等于0时则进1，比如策略直接输入0.1，则得到常数为0，此时应该赋值为薄纹（卖券还款可入科创板）
                            else if (calcQty != 0 && intqtytype == (int)DistributeCode.QtyType.DebtRatio)
                            {
                                // 卖券还款下单时，如果计算出来的 calcQty 有个位数时，现在按进1设置
                                calcQty = (calcQty / minunit * minunit) + minunit; // 默认按取整，兼容其他取整方式
                            }
                            else
                            {
                                calcQty = (calcQty / minunit * minunit); // 默认按取整，兼容其他取整方式
                            }
                        }

                        if (calcQty < 0)
                            calcQty = 0;
                    }
                    break;
                // Subscribe caps the count by cash over price. When debt checking applies, it also
                // limits the count to MarginDebt rounded up to a whole lot: a debt of 1250 with
                // minunit 100 allows 1300.
                case (int)DistributeCode.TraderDir.T_Subscribe:     //申购
                    {
                        if (i > 0)
                        {
                            calcMaxQty = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.Available / i);
                            if (IsNeedCheckDebt(calcAccountInfo.PdNo))
                            {
                                if (calcMaxQty > calcAccountInfo.MarginDebt)
                                {
                                    calcMaxQty = (long)calcAccountInfo.MarginDebt;
                                    if ((calcAccountInfo.MarginDebt % minunit) > 0)
                                    {
                                        calcMaxQty = (int)(calcAccountInfo.MarginDebt / minunit) * minunit + minunit;
                                    }
                                }
                            }
                        }

                        // The cash/debt cap only applies when check_amt is on and
                        // IsNeedCheckAvailF holds. Exceeding it follows the same Zero/ratio rule
                        // as buy, and the result is then truncated to lots.
                        if (ConfigCenter.Instance.GetConfigBool(configtype, "check_amt", true))
                        {
                            if (IsNeedCheckAvailF(calcAccountInfo.PdNo))//需要判断可用
                            {
                                if (calcQty > calcMaxQty)
                                {
                                    if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)DistributeCode.AccountFalseType.Zero) == (int)DistributeCode.AccountFalseType.Zero)
                                    {
                                        double thisratio = ConfigCenter.Instance.GetConfigDouble(configtype, "enable_ratio", 100);
                                        calcQty = CalculateHelper.ConvertToInt64(calcMaxQty * thisratio / 100);
                                    }
                                    else
                                    {
                                        calcQty = 0;
                                    }
                                }
                            }
                        }

                        calcQty = (calcQty / minunit) * minunit;
                        if (calcQty < 0)
                            calcQty = 0;
                    }
                    break;
            }

            //重新缓存价格
            calcAccountInfo.OrderPrice = i;

            // Apart from the two early exits at the top, every path writes the working price to
            // the account's OrderPrice before returning, so that price matches the returned count.
            return calcQty;
        }   
    }
}
