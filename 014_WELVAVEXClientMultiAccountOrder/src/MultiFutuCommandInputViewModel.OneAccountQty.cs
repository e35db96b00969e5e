/*
 * Works out how many lots one account should trade in a multi-account futures instruction. A
 * strategy picked by intqtytype turns the quantity parameter, or the account's fund and position
 * figures, into a signed raw count. The Num, MoneyNum and Margin strategies first size a total and
 * then split it across accounts by intallottype. The count is then made absolute and capped per
 * direction by available funds or closable volume. The method reads shared view-model state
 * (selected contract, entered price, direction flags, Volume) and position data from the trading
 * data center. It writes minunit, TotalAvailableAmt and the account's order_dir, OrderPrice and
 * LimitActualPrice, so callers read those after the call. For aim-ratio modes, the order_dir
 * chosen at the start decides which cap is applied at the end.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Classes;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;


namespace WELVAVEX.Client.MultiAccountOrder
{
    /// <summary>
    /// 期货多账户交易指令视图模型
    /// </summary>
    public partial class MultiFutuCommandInputViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// 计算指令数量
        /// </summary>
        private long CalcOneQty(Account calcAccountInfo, bool IsAutoCalc = true)
        {
            // The early returns of 0 come before any use of SelectedContractCode, which every
            // later step dereferences, and they skip accounts that are not ticked.
            if (SelectedContractCode == null)
            {
                return 0;
            }
            if (!calcAccountInfo.IsSelect)
            {
                return 0;
            }
            // minunit is a shared field that is overwritten on every call. When the contract unit
            // is 0 it becomes 100. The close checks below use it as the tolerance for an
            // overshoot.
            minunit = SelectedContractCode.Contract_unit;
            // In auto mode every account gets the shared volumeforcalc. Otherwise the account's
            // own QtyParameter is used, falling back to the shared value when it is null. The
            // strategies read the local QtyParameter, not the account property.
            double qtyPrameter = IsAutoCalc ? volumeforcalc : (calcAccountInfo.QtyParameter ?? volumeforcalc);
            double QtyParameter = qtyPrameter;
            LogHelper.Logger.Debug("期货多账户指令 计算,数量参数获取:" + volumeforcalc + "_" + calcAccountInfo.QtyParameter);
            if (minunit == 0)
                minunit = 100;

            // The entered price is taken as the default. It is replaced below when it is below
            // 1e-5.
            double price = Price.Value;
            // In aim-ratio mode the account's current proportion (a fraction, multiplied by 100 to
            // give a percent) is compared with the Volume target to pick order_dir. For example,
            // CurrMarginPropPdNav 0.15 gives 15; with Volume 20, 15 <= 20, so a long aim gets
            // "110". Only types 25 and 26 assign order_dir; other types keep whatever value the
            // account already had.
            if (IsSelectLongAimRatio || IsSelectShortAimRatio)
            {
                if (intqtytype == 25)
                {
                    if (calcAccountInfo.AccountInfo.CurrMarginPropPdNav * 100 <= Volume && IsSelectLongAimRatio)
                    {
                        //做多目标比例
                        calcAccountInfo.order_dir = "110"; //买平   
                    }
                    else if (calcAccountInfo.AccountInfo.CurrMarginPropPdNav * 100 <= Volume && IsSelectShortAimRatio)
                    {
                        //做空目标比例
                        calcAccountInfo.order_dir = "210";//卖平
                    }
                    else if (calcAccountInfo.AccountInfo.CurrMarginPropPdNav * 100 > Volume && IsSelectLongAimRatio)
                    {
                        //做多目标比例
                        calcAccountInfo.order_dir = "220";  //卖开
                    }
                    else if (calcAccountInfo.AccountInfo.CurrMarginPropPdNav * 100 > Volume && IsSelectShortAimRatio)
                    {
                        //做空目标比例
                        calcAccountInfo.order_dir = "120"; //买开
                    }
                }
                else if (intqtytype == 26)
                {
                    // This is the same decision as the branch above, but it is based on the
                    // market-value share of product net value instead of the margin share.
                    if (calcAccountInfo.AccountInfo.MarketValuePropPdNav * 100 <= Volume && IsSelectLongAimRatio)
                    {
                        //做多目标比例
                        calcAccountInfo.order_dir = "110"; //买平   
                    }
                    else if (calcAccountInfo.AccountInfo.MarketValuePropPdNav * 100 <= Volume && IsSelectShortAimRatio)
                    {
                        //做空目标比例
                        calcAccountInfo.order_dir = "210";//卖平
                    }
                    else if (calcAccountInfo.AccountInfo.MarketValuePropPdNav * 100 > Volume && IsSelectLongAimRatio)
                    {
                        //做多目标比例
                        calcAccountInfo.order_dir = "220";  //卖开
                    }
                    else if (calcAccountInfo.AccountInfo.MarketValuePropPdNav * 100 > Volume && IsSelectShortAimRatio)
                    {
                        //做空目标比例
                        calcAccountInfo.order_dir = "120"; //买开
                    }
                }

                this.GetAssetMarginRatioAimSync(0);
            }

            // LimitActualPrice is cleared first, so after the call it holds a value only when this
            // call derived the price itself.
            double limitRatio = calcAccountInfo.AccountInfo.Comm_No_Limit_Price_Ratio;
            calcAccountInfo.AccountInfo.LimitActualPrice = 0;
            // When no usable price is entered, a price is derived from the last price and the
            // account's limit ratio. Upward directions add the ratio and the others subtract it.
            if (Price < 1e-5)
            {
                LogHelper.Logger.Debug("期货多账户指令 计算,价格计算:" + LastPrice + "_" + limitRatio + "_" + UpPrice + "_" + DownPrice);
                // Example: LastPrice 100 and limitRatio 0.02 give 102 for a buy-open and 98 for a
                // sell-open. The result is rounded to the contract's Precision digits before the
                // limit caps are applied.
                price = Math.Round(LastPrice * (1 + limitRatio * (IsSelectBuyOpen || IsSelectSellClose || IsSelectSellCloseToday ? 1 : -1)), SelectedContractCode.Precision);
                // Directions that move the price up are capped at the upper limit and all other
                // directions are floored at the lower limit. A limit of 0 counts as unknown and
                // is skipped.
                if (IsSelectBuyOpen || IsSelectSellClose || IsSelectSellCloseToday)
                {
                    if (UpPrice != 0)
                    {
                        price = Math.Min(price, UpPrice);
                    }
                }
                else
                {
                    if (DownPrice != 0)
                    {
                        price = Math.Max(price, DownPrice);
                    }
                }
            }
            // qty is the total before allocation (it is set only by the Num, MoneyNum and Margin
            // strategies). qty2 is this account's signed, possibly fractional result. qty1 is the
            // whole lot count that is capped and returned.
            long qty = 0;
            long qty1 = 0;
            double qty2 = 0;
            // The setting is read on every call and defaults to 0. A value of 1 uses the rounding
            // helper and 0 uses the plain conversion. Any other value leaves the quantity at 0.
            int intzerodeal = ConfigCenter.Instance.GetConfigInt(ConfigType.FutuConfig, "Futu_zero_deal", 0);  //期货指令出现零单,0零单不发，1余数补上
            switch (intqtytype)
            {
                case (int)QtyType.Num:
                case (int)QtyType.MoneyNum:
                case (int)QtyType.Margin:
                    if (intqtytype == (int)QtyType.Num)
                    {
                        // Num treats the parameter directly as the total number of lots and rounds
                        // it.
                        qty = CalculateHelper.ConvertToRoundInt64(QtyParameter);
                    }
                    else if (intqtytype == (int)QtyType.MoneyNum)
                    {
                        // The parameter is in units of ten thousand. Example: 50 → 500,000 / price
                        // 4000 / contract unit 10 = 12.5 lots, which gives 12 or 13 depending on
                        // the zero-deal setting.
                        double qty_t = QtyParameter * 10000 / price / SelectedContractCode.Contract_unit;
                        if (intzerodeal == 1)
                            qty = CalculateHelper.ConvertToRoundInt64(qty_t);
                        else if (intzerodeal == 0)
                            qty = CalculateHelper.ConvertToInt64(qty_t);
                        LogHelper.Logger.Debug("期货多账户指令 计算,绝对金额数量计算:" + QtyParameter + "_" + price + "_" + SelectedContractCode.Contract_unit + "_" + qty);
                    }
                    else
                    {
                        // Margin also divides by the account's margin ratio. Example: 50 × 10000 /
                        // (4000 × 10 × 0.1) = 125 lots.
                        double qty_t = QtyParameter * 10000 / (price * SelectedContractCode.Contract_unit * calcAccountInfo.MarginRatio);
                        if (intzerodeal == 1)
                            qty = CalculateHelper.ConvertToRoundInt64(qty_t);
                        else if (intzerodeal == 0)
                            qty = CalculateHelper.ConvertToInt64(qty_t);
                        LogHelper.Logger.Debug("期货多账户指令 计算,绝对保证金数量计算:" + QtyParameter
                                + "_" + price + "_" + SelectedContractCode.Contract_unit + "_"
                            + calcAccountInfo.MarginRatio + "_" + qty);
                    }               

                    // The total qty is split into this account's share in qty2. An allot type that
                    // matches no case leaves qty2 at 0, so the account gets nothing.
                    switch(intallottype)
                    {
                        case (int)AllotType.PositionBalance:
                            // Example: this account's float balance 30 out of a total of 100, with
                            // qty 10, gives 3. Accounts with zero or negative balance get 0.
                            if (TotalFloatBalance > 0 && calcAccountInfo.AccountInfo.FloatBalance > 0)
                            {
                                qty2 = CalculateHelper.ConvertToDouble(calcAccountInfo.AccountInfo.FloatBalance / TotalFloatBalance * qty);
                            }                                
                            break;
                        case (int)AllotType.AvailableAmt:
                            // The total is recomputed here from selected accounts with
                            // non-negative Available and stored on the view model, so the new
                            // value is visible outside this call.
                            this.TotalAvailableAmt = this.Accounts.Where(o => o.IsSelect && o.AccountInfo.Available >= 0).Sum(o => o.AccountInfo.Available);
                            // Directions that do not open split by closable volume against
                            // TotalAvailableQty, which this method does not recompute.
                            if (!IsSelectBuyOpen && !IsSelectSellOpen)
                            {
                                if (TotalAvailableQty > 0 && calcAccountInfo.FutuPositionInfo.CanCloseVolume > 0)
                                {
                                    qty2 = CalculateHelper.ConvertToDouble(calcAccountInfo.FutuPositionInfo.CanCloseVolume / TotalAvailableQty * qty);
                                }
                            }
                            else
                            {
                                if (TotalAvailableAmt > 0 && calcAccountInfo.AccountInfo.Available > 0)
                                {
                                    qty2 = CalculateHelper.ConvertToDouble(calcAccountInfo.AccountInfo.Available / TotalAvailableAmt * qty);
                                }
                            }
                            break;
                        case (int)AllotType.WeightRatio:
                            // Example: weight 2 out of a total of 5, with qty 10, gives 4. A zero
                            // total leaves qty2 at 0.
                            if (TotalWeightRatio != 0)
                            {
                                qty2 = CalculateHelper.ConvertToDouble(calcAccountInfo.WeightRatio / TotalWeightRatio * qty);
                            }                               
                            break;
                        case (int)AllotType.AverageAllot:
                            // qty is a long and Count() is an int, so the division is integer
                            // division before the conversion. For example, 10 lots over 3 selected
                            // accounts gives 3 each and the remainder is dropped.
                            qty2 = CalculateHelper.ConvertToDouble(qty / this.Accounts.Where(o => o.IsSelect == true).Count());
                            break;
                    }

                    break;
                case (int)QtyType.NetAssetRatio:  //净值
                case (int)QtyType.CombNetAssetRatio:  //交易组净值
                case (int)QtyType.CombPreNetAssetRatio:  //交易组昨日净值
                case (int)QtyType.CombPreEvaluNetAssetRatio:  //交易组昨日估值净值
                case (int)QtyType.PdPreEvaluNetAssetRatio:  //产品昨日估值净值
                case (int)QtyType.PdNetAssetRatio:  //产品净值
                    // The parameter is a percent, so 10 becomes 0.1.
                    var ratioValue = QtyParameter / 100;
                    if (intqtytype == (int)QtyType.NetAssetRatio)
                    {
                        // Example: NAV 1,000,000 at 10% is 100,000, divided by (4000 × 10) gives
                        // 2.5 lots before the zero-deal conversion.
                        qty2 = CalculateHelper.ConvertToDouble(calcAccountInfo.AccountInfo.NAV * ratioValue / (price * SelectedContractCode.Contract_unit));
                        LogHelper.Logger.Debug("期货多账户指令 计算,净值比例数量计算:" + QtyParameter + "_" + price + "_" + SelectedContractCode.Contract_unit + "_" + calcAccountInfo.AccountInfo.NAV + "_" + qty);
                    }
                    else if (intqtytype == (int)QtyType.CombPreNetAssetRatio)
                    {
                        qty2 = CalculateHelper.ConvertToDouble(calcAccountInfo.AccountInfo.BeginNAV * ratioValue / (price * SelectedContractCode.Contract_unit));
                        LogHelper.Logger.Debug("期货多账户指令 计算,交易组昨日净值比例数量计算:" + QtyParameter + "_" + price + "_" + SelectedContractCode.Contract_unit + "_" + calcAccountInfo.AccountInfo.BeginNAV + "_" + qty);
                    }
                    else if (intqtytype == (int)QtyType.CombPreEvaluNetAssetRatio)
                    {
                        qty2 = CalculateHelper.ConvertToDouble(calcAccountInfo.AccountInfo.BeginEvaluNAVAsset * ratioValue / (price * SelectedContractCode.Contract_unit));
                        LogHelper.Logger.Debug("期货多账户指令 计算,交易组昨日估值净值比例数量计算:" + QtyParameter + "_" + price + "_" + SelectedContractCode.Contract_unit + "_" + calcAccountInfo.AccountInfo.BeginEvaluNAVAsset + "_" + qty);
                    }
                    else if (intqtytype == (int)QtyType.PdPreEvaluNetAssetRatio)
                    {
                        qty2 = CalculateHelper.ConvertToDouble(calcAccountInfo.AccountInfo.PD_Begin_Evalu_Nav_Asset * ratioValue / (price * SelectedContractCode.Contract_unit));
                        LogHelper.Logger.Debug("期货多账户指令 计算,产品昨日估值净值比例数量计算:" + QtyParameter + "_" + price + "_" + SelectedContractCode.Contract_unit + "_" + calcAccountInfo.AccountInfo.PD_Begin_Evalu_Nav_Asset + "_" + qty);
                    }
                    else if (intqtytype == (int)QtyType.PdNetAssetRatio)
                    {
                        qty2 = CalculateHelper.ConvertToDouble(calcAccountInfo.AccountInfo.Pd_Nav * ratioValue / (price * SelectedContractCode.Contract_unit));
                        LogHelper.Logger.Debug("期货多账户指令 计算,产品净值比例数量计算:" + QtyParameter + "_" + price + "_" + SelectedContractCode.Contract_unit + "_" + calcAccountInfo.AccountInfo.Pd_Nav + "_" + qty);
                    }               
                    break;
                case (int)QtyType.PosiRateNum:
                    // The parameter is a percent of the account's total position. Example: 50 with
                    // TotalVolume 7 gives 3.5.
                    qty2 = CalculateHelper.ConvertToDouble(QtyParameter / 100 * calcAccountInfo.FutuPositionInfo.TotalVolume);
                    LogHelper.Logger.Debug("期货多账户指令 计算,持仓比例数量计算:" + QtyParameter + "_" + calcAccountInfo.FutuPositionInfo.TotalVolume + "_" + qty);
                    break;
                case (int)QtyType.CostRateNum:
                    // Open orders size by a percent of available funds over the margin per lot.
                    // Close orders size by a percent of closable volume, using yesterday's
                    // closable volume on CZCE. Close-today orders use TodayCanCloseVolume.
                    ratioValue = QtyParameter / 100;
                    // ratioValue is the variable declared in the previous case, reused here.
                    // Example for an open: Available 200,000 at 50% is 100,000, divided by (4000 ×
                    // 10 × 0.1) gives 25 lots.
                    if (IsSelectBuyOpen || IsSelectSellOpen)
                    {
                        qty2 = CalculateHelper.ConvertToDouble(calcAccountInfo.AccountInfo.Available * ratioValue / (price * SelectedContractCode.Contract_unit * calcAccountInfo.MarginRatio));
                        LogHelper.Logger.Debug("期货多账户指令 计算,可用保证金比例数量计算:" + QtyParameter + "_" + calcAccountInfo.AccountInfo.Available + "_" + price + "_"
                            + SelectedContractCode.Contract_unit + "_" + calcAccountInfo.MarginRatio + "_" + qty);
                    }
                    else if (IsSelectBuyClose || IsSelectSellClose)
                    {
                        qty2 = CalculateHelper.ConvertToDouble((SelectedContractCode.Exchange_no == (int)CZCEExchangeRef.CZCEExchange ? calcAccountInfo.FutuPositionInfo.YesterdayCanCloseVolume : calcAccountInfo.FutuPositionInfo.CanCloseVolume) * ratioValue);
                        LogHelper.Logger.Debug("期货多账户指令 计算,可用保证金比例数量计算:" + QtyParameter + "_" + SelectedContractCode.Exchange_no + "_" + calcAccountInfo.FutuPositionInfo.YesterdayCanCloseVolume + "_"
                            + calcAccountInfo.FutuPositionInfo.CanCloseVolume + "_" + qty);
                    }
                    else if (IsSelectBuyCloseToday || IsSelectSellCloseToday)
                    {
                        qty2 = CalculateHelper.ConvertToDouble(calcAccountInfo.FutuPositionInfo.TodayCanCloseVolume * ratioValue);
                        LogHelper.Logger.Debug("期货多账户指令 计算,可用保证金比例数量计算:" + QtyParameter + "_" + calcAccountInfo.FutuPositionInfo.TodayCanCloseVolume + "_" + qty);
                    }
                    break;
                case (int)QtyType.MarginNetAssetRatio:
                    {

                        // These aim strategies size from the real-time last price, which is 0 when
                        // there is no quote, not from the entered or derived price.
                        double lastprice = this.RealTimeData == null ? 0 : this.RealTimeData.LastPrice;
                        // A Volume of about zero means a target of zero. The matching net position
                        // is negated, and the absolute value taken later turns that into closing
                        // the whole position.
                        if (Volume > -1e-5 && Volume < 1e-5)
                        {
                            double lastnum = 0;
                            // A position matches on contract, exchange, exchange group, product
                            // and asset account. It must also have long/short type 1 for buy-open,
                            // sell-close, sell-close-today or long aim (2 otherwise), and a hedge
                            // flag equal to the selected investment type. Only the first match is
                            // used.
                            var posiInfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().FirstOrDefault(p =>
                               {
                                   if (p.Contract_code_no == SelectedContractCode.Contrc_code_no
                                         && p.Exch_group_No == calcAccountInfo.AccountInfo.Exch_group_No
                                         && p.Product_No == calcAccountInfo.AccountInfo.Product_No
                                         && p.AssetAccoNo == calcAccountInfo.AccountInfo.AssetAccoNo
                                         && p.Exchange_no == SelectedContractCode.Exchange_no)
                                       if ((IsSelectBuyOpen || IsSelectSellClose || IsSelectSellCloseToday || IsSelectLongAimRatio ? 1 : 2) == p.Longshort_type)
                                           return SelectInvestmentType.Qty_type == p.HedgeFlag;
                                   return false;
                               });
                            if (posiInfo != null)
                            {
                                // The net lots are the current quantity plus execution release,
                                // minus both capture quantities. Example: 10 + 2 − 1 − 3 = 8, so
                                // qty2 is −8 and the result is 8.
                                lastnum = (int)posiInfo.Current_qty + (int)posiInfo.Execution_release_qty - (int)posiInfo.Pre_execution_capture_qty - (int)posiInfo.Cur_execution_capture_qty;
                            }
                            qty2 = 0 - CalculateHelper.ConvertToDouble(lastnum);
                            LogHelper.Logger.Debug("期货多账户订单 计算,保证金产品净值比例数量计算:" + Volume + "_" + price + "_" + lastnum + ":" + qty1);
                        }
                        else
                        {
                            // Any exception here is swallowed and leaves qty2 at 0 for this
                            // account.
                            try
                            {
                                // Where is lazy, so this filter runs when Sum enumerates it on the
                                // next line. All matching positions count, not only the first.
                                var posiList = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().Where(p =>
                                {
                                    if (p.Contract_code_no == SelectedContractCode.Contrc_code_no
                                          && p.Exch_group_No == calcAccountInfo.AccountInfo.Exch_group_No
                                          && p.Product_No == calcAccountInfo.AccountInfo.Product_No
                                          && p.AssetAccoNo == calcAccountInfo.AccountInfo.AssetAccoNo
                                          && p.Exchange_no == SelectedContractCode.Exchange_no)
                                        if ((IsSelectBuyOpen || IsSelectSellClose || IsSelectSellCloseToday || IsSelectLongAimRatio ? 1 : 2) == p.Longshort_type)
                                            return SelectInvestmentType.Qty_type == p.HedgeFlag;
                                    return false;
                                });
                                // The margin already held is the sum of prior and current
                                // receivable margin over the matches. It is 0 when nothing
                                // matches.
                                double? posiRcvMargin = posiList?.Sum(o => o.Pre_receivable_margin + o.Cur_receivable_margin);
                                posiRcvMargin = posiRcvMargin != null ? posiRcvMargin : 0;
                                double marginamt = lastprice * SelectedContractCode.Contract_unit * calcAccountInfo.MarginRatio;
                                //目标占用/产品净值（百分比）*产品净值- 持仓已占用保证金
                                qty2 = CalculateHelper.ConvertToDouble((((double)Volume / 100) * calcAccountInfo.AccountInfo.Pd_Nav
                                    - ((double?)posiRcvMargin ?? 0d)) / marginamt);
                                LogHelper.Logger.Debug("期货多账户订单 计算,保证金产品净值比例数量计算:"
                                    + Volume + "_" + lastprice + "_" + calcAccountInfo.AccountInfo.Pd_Nav + "_"
                                    + SelectedContractCode.Contract_unit + "_" + calcAccountInfo.MarginRatio + "_" + calcAccountInfo.AccountInfo.CurrMarginPropPdNav
                                    + "_" + this.marginRatioPrefer + "_" + (posiRcvMargin == null ? 0 : posiRcvMargin.Value) + ":" + qty1);

                            }
                            catch (Exception)
                            {

                            }

                        }
                    }
                    break;
                case (int)QtyType.MarketValueNetAssetRatio:
                    {
                        double lastprice = this.RealTimeData == null ? 0 : this.RealTimeData.LastPrice;
                        // This has the same zero-target handling as the margin strategy above: the
                        // whole matching net position is sized to close.
                        if (Volume > -1e-5 && Volume < 1e-5)
                        {
                            double lastnum = 0;
                            var posiInfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().FirstOrDefault(p =>
                            {
                                if (p.Contract_code_no == SelectedContractCode.Contrc_code_no
                                      && p.Exch_group_No == calcAccountInfo.AccountInfo.Exch_group_No
                                      && p.Product_No == calcAccountInfo.AccountInfo.Product_No
                                      && p.AssetAccoNo == calcAccountInfo.AccountInfo.AssetAccoNo
                                      && p.Exchange_no == SelectedContractCode.Exchange_no)
                                    if ((IsSelectBuyOpen || IsSelectSellClose || IsSelectSellCloseToday || IsSelectLongAimRatio ? 1 : 2) == p.Longshort_type)
                                        return SelectInvestmentType.Qty_type == p.HedgeFlag;
                                return false;
                            });
                            if (posiInfo != null)
                            {
                                lastnum = (int)posiInfo.Current_qty + (int)posiInfo.Execution_release_qty - (int)posiInfo.Pre_execution_capture_qty - (int)posiInfo.Cur_execution_capture_qty;
                            }
                            qty2 = 0 - CalculateHelper.ConvertToDouble(lastnum);
                            LogHelper.Logger.Debug("期货多账户订单 计算,市值产品净值比例数量计算:" + Volume + "_" + price + "_" + lastnum + ":" + qty1);
                        }
                        else
                        {
                            // The current market-value share is turned into a percent. Example:
                            // target 30 and current 20 gives 10% of Pd_Nav 1,000,000 = 100,000,
                            // divided by unit 10 and by last price 4000 gives 2.5 lots. If the
                            // current share is above the target, qty2 is negative.
                            double lastnum = calcAccountInfo.AccountInfo.MarketValuePropPdNav * 100;
                            qty2 = CalculateHelper.ConvertToDouble(((double)Volume - lastnum) / 100 * calcAccountInfo.AccountInfo.Pd_Nav / SelectedContractCode.Contract_unit / lastprice);
                            LogHelper.Logger.Debug("期货多账户订单 计算,市值产品净值比例数量计算:" + Volume + "_" + lastprice + "_" + calcAccountInfo.AccountInfo.MarketValuePropPdNav + "_"
                                                              + SelectedContractCode.Contract_unit + "_" + calcAccountInfo.AccountInfo.Pd_Nav
                                                              + ":" + qty1);
                        }
                    }
                    break;
                case (int)QtyType.NoLimitNetAssetRatio:
                    break;
                case (int)QtyType.EachNum:
                    break;
                case (int)QtyType.AllNum:
                    break;
            }

            // The sign of qty2 is dropped here, so which way the order trades comes only from the
            // direction flags and order_dir.
            if (intzerodeal == 1)
                qty1 = Math.Abs(CalculateHelper.ConvertToRoundInt64(qty2));
            else if (intzerodeal == 0)
                qty1 = Math.Abs(CalculateHelper.ConvertToInt64(qty2));

            long lastavailable = 0;
            // When no product info is found, both flags stay true, so both the fund cap and the
            // position cap apply.
            var proinfo = DataToNoMap.Instance.GetProductInfoByNo(calcAccountInfo.AccountInfo.Product_No);
            bool iscapit = true; ;
            bool isposi = true;
            if (proinfo != null)
            {
                var op = OperatorManager.Instance.GetOperatorInfo();

                // The product's settings, checked against the operator's business config string,
                // decide whether the fund cap and the position cap are enforced on plain open and
                // close orders.
                iscapit = proinfo.CheckValidCommandCapit(op.Busi_config_str);
                isposi = proinfo.CheckValidCommandPosi(op.Busi_config_str);                    
            }

            //开仓校验
            if (IsSelectBuyOpen || IsSelectSellOpen) 
            {
                //校验金额(只有开仓买才校验)
                if (price > 0)
                {
                    // lastavailable is the number of lots that AvailableCommand can margin at the
                    // order price. Example: 100,000 / (4000 × 0.1 × 10) = 25. It stays 0 when the
                    // price is 0.
                    lastavailable = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.AvailableCommand / (price * calcAccountInfo.MarginRatio * SelectedContractCode.Contract_unit));
                }
                LogHelper.Logger.Debug("期货多账户指令 可用金额校验:" + lastavailable);
                if (qty1 > lastavailable && iscapit)
                {
                    // The enable_false_type setting in configtype decides what happens on excess.
                    // AJUST_ORDERQTY, the default, trims the quantity to the limit; any other
                    // value drops the order to 0.
                    if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)Configadjust_orderqty.AJUST_ORDERQTY) == (int)Configadjust_orderqty.AJUST_ORDERQTY)
                        qty1 = lastavailable;
                    else
                        qty1 = 0;
                }
                // The limit can be negative when the funds are negative, so the result is clamped
                // at 0.
                if (qty1 < 0)
                {
                    qty1 = 0;
                }
            }
            //平仓校验
            else if (IsSelectBuyClose || IsSelectSellClose)
            {
                // On CZCE only yesterday's command-closable volume can be closed this way. Other
                // exchanges use the total command-closable volume.
                var canclose = SelectedContractCode.Exchange_no == (int)CZCEExchangeRef.CZCEExchange ? calcAccountInfo.FutuPositionInfo.CommandYesterdayCanCloseVolume : calcAccountInfo.FutuPositionInfo.CommandCanCloseVolume;
                LogHelper.Logger.Debug("期货多账户指令 可平校验:" + canclose);
                if (qty1 > canclose && isposi)
                {
                    if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)Configadjust_orderqty.AJUST_ORDERQTY) == (int)Configadjust_orderqty.AJUST_ORDERQTY)
                        qty1 = canclose;
                    else
                    {
                        // Even in the non-trimming mode, an overshoot smaller than minunit is
                        // trimmed. Example: canclose 8, qty1 9, minunit 10 gives an excess of 1,
                        // so the result is 8. An excess of 12 gives 0.
                        if ((qty1 - canclose) < minunit)
                            qty1 = canclose;
                        else
                            qty1 = 0;
                    }

                }
                if (qty1 < 0)
                {
                    qty1 = 0;
                }
            }
            //平今校验
            else if (IsSelectBuyCloseToday || IsSelectSellCloseToday)
            {
                LogHelper.Logger.Debug("期货多账户指令 今仓可平校验:" + calcAccountInfo.FutuPositionInfo.CommandTodayCanCloseVolume);
                // Close-today orders are capped by today's command-closable volume, using the same
                // two modes as plain closes.
                if (qty1 > calcAccountInfo.FutuPositionInfo.CommandTodayCanCloseVolume && isposi)
                {
                    if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)Configadjust_orderqty.AJUST_ORDERQTY) == (int)Configadjust_orderqty.AJUST_ORDERQTY)
                        qty1 = calcAccountInfo.FutuPositionInfo.CommandTodayCanCloseVolume;
                    else
                    {
                        if ((qty1 - calcAccountInfo.FutuPositionInfo.CommandTodayCanCloseVolume) < minunit)
                            qty1 = calcAccountInfo.FutuPositionInfo.CommandTodayCanCloseVolume;
                        else
                            qty1 = 0;
                    }

                }
                if (qty1 < 0)
                {
                    qty1 = 0;
                }
            }
            else if (IsSelectLongAimRatio)
            {
                // For a long aim, "110" gets the fund cap, computed from Available and LastPrice
                // rather than AvailableCommand and the order price. Every other direction gets the
                // closable-volume cap. Neither path consults the product flags.
                if (calcAccountInfo.order_dir == "110")
                {
                    //校验金额(只有开仓买才校验)
                    qty1 = Math.Abs(qty1);
                    if (LastPrice > 0)
                    {
                        lastavailable = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.Available / (LastPrice * calcAccountInfo.MarginRatio * SelectedContractCode.Contract_unit));
                    }
                    LogHelper.Logger.Debug("期货多账户订单 可用金额校验:" + lastavailable);
                    if (qty1 > lastavailable)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)Configadjust_orderqty.AJUST_ORDERQTY) == (int)Configadjust_orderqty.AJUST_ORDERQTY)
                            qty1 = lastavailable;
                        else
                            qty1 = 0;
                    }
                    if (qty1 < 0)
                    {
                        qty1 = 0;
                    }
                }
                else
                {
                    qty1 = Math.Abs(qty1);
                    var canclose = SelectedContractCode.Exchange_no == (int)CZCEExchangeRef.CZCEExchange ? calcAccountInfo.FutuPositionInfo.YesterdayCanCloseVolume : calcAccountInfo.FutuPositionInfo.CanCloseVolume;
                    LogHelper.Logger.Debug("期货多账户订单 可平校验:" + canclose);
                    if (qty1 > canclose)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)Configadjust_orderqty.AJUST_ORDERQTY) == (int)Configadjust_orderqty.AJUST_ORDERQTY)
                            qty1 = canclose;
                        else
                        {
                            if ((qty1 - canclose) < minunit)
                                qty1 = canclose;
                            else
                                qty1 = 0;
                        }

                    }
                    if (qty1 < 0)
                    {
                        qty1 = 0;
                    }
                }
            }
            else if (IsSelectShortAimRatio)
            {
                // For a short aim, "120" gets the closable-volume cap and every other direction
                // gets the fund cap. Both paths use the same non-command figures as the long-aim
                // branch.
                if (calcAccountInfo.order_dir == "120")
                {

                    qty1 = Math.Abs(qty1);
                    var canclose = SelectedContractCode.Exchange_no == (int)CZCEExchangeRef.CZCEExchange ? calcAccountInfo.FutuPositionInfo.YesterdayCanCloseVolume : calcAccountInfo.FutuPositionInfo.CanCloseVolume;
                    LogHelper.Logger.Debug("期货多账户订单 可平校验:" + canclose);
                    if (qty1 > canclose)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)Configadjust_orderqty.AJUST_ORDERQTY) == (int)Configadjust_orderqty.AJUST_ORDERQTY)
                            qty1 = canclose;
                        else
                        {
                            if ((qty1 - canclose) < minunit)
                                qty1 = canclose;
                            else
                                qty1 = 0;
                        }
                    }
                    if (qty1 < 0)
                    {
                        qty1 = 0;
                    }
                }
                else
                {
                    qty1 = Math.Abs(qty1);
                    //校验金额(只有开仓买才校验)
                    if (LastPrice > 0)
                    {
                        lastavailable = CalculateHelper.ConvertToInt64(calcAccountInfo.AccountInfo.Available / (LastPrice * calcAccountInfo.MarginRatio * SelectedContractCode.Contract_unit));
                    }
                    LogHelper.Logger.Debug("期货多账户订单 可用金额校验:" + lastavailable);
                    if (qty1 > lastavailable)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", (int)Configadjust_orderqty.AJUST_ORDERQTY) == (int)Configadjust_orderqty.AJUST_ORDERQTY)
                            qty1 = lastavailable;
                        else
                            qty1 = 0;
                    }
                    if (qty1 < 0)
                    {
                        qty1 = 0;
                    }
                }
            }


            // OrderPrice records the price used for sizing so the order can be sent at that price.
            // LimitActualPrice is filled only when the price was derived here.
            calcAccountInfo.OrderPrice = price;
            if (Price < 1e-5)
                calcAccountInfo.AccountInfo.LimitActualPrice = price;

            // Logging is wrapped so that a failure while formatting the account details cannot
            // stop the result from being returned.
            try
            {
                string msg = string.Format("期货多账户指令，账户：{0}，净值:{1},持仓数量{2},数量策略：{3} {4},数量参数：{5},订单数量{6},最新价{7},订单价格{8} ,合约代码：{9},最小单位：{10},方向：{11}。",
                    calcAccountInfo.AccountInfo, calcAccountInfo.AccountInfo.NAV, calcAccountInfo.StockPositionInfo == null ? 0 : calcAccountInfo.StockPositionInfo.OrderAvailableQty, intqtytype, intallottype, QtyParameter, qty1, LastPrice, price, SelectedContractCode.Contract_code,
                    minunit, IsSelectBuyOpen ? "开仓买" : IsSelectSellOpen ? "开仓卖" : IsSelectBuyClose ? "买平仓" : IsSelectSellClose ? "卖平仓" : IsSelectBuyCloseToday ? "买平今" : IsSelectSellCloseToday ? "卖平今" : "");
                LogHelper.Logger.Debug(msg);
            }
            catch
            { }
            // Every path that reaches here leaves qty1 at zero or above.
            return qty1;
        }


        /// <summary>
        /// 保存参数命令
        /// </summary>
        public ICommand SetParamCommand
        {
            // The command is created on first read and cached in setParamCommand, so bindings
            // always get the same instance, which runs DoSetParam.
            get
            {
                if (this.setParamCommand == null)
                    this.setParamCommand = new DelegateCommand(this.DoSetParam);
                return this.setParamCommand;
            }
        }

    }
}
