/*
 * Recomputes per-account order figures for a multi-account futures order panel. When an account's
 * order quantity changes, ItemOrderQtyChanged2 works out a price from the last or entered price.
 * It then turns the quantity back into the parameter of the active quantity type (an absolute
 * amount, or a percentage of net value, margin, position or available funds) and stores it with a
 * label on the sending Account. CalcByDoubleClickPosiInfo fills the form from a double-clicked
 * position: the contract, the matching account selection, the closing direction, the hedge type
 * and the volume. DoCalcQty works on the work dispatcher: it snapshots the accounts, rebinds their
 * position data, applies parameters and, when asked, recomputes each selected account's quantity,
 * amounts and the panel totals. DoUpdateData rebinds position data on the calling thread and logs
 * any failure.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuOrderInputViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// Back-computes the sender Account's QtyParameter and StrQtyTypeInfo from its OrderQty,
        /// the inverse of sizing an order by parameter, using the working price tmpprice. Nothing
        /// is done when no contract is selected. An intqtytype with no case leaves the account
        /// unchanged.
        /// </summary>
        private void ItemOrderQtyChanged2(object sender, AccountEventArg arg)
        {
            // 2015-04-02  处理
            double tmpprice = price.Value;
            // Ratio by which the fallback price is moved away from the last price. It comes from
            // the sending account, so each account can get a different working price.
            double priceratio = ((Account)sender).AccountInfo.Comm_No_Limit_Price_Ratio; // 价格限制比例
            if (SelectedContractCode != null)
            {
                #region 重算价格
                // A Price below 1e-05 counts as no entered price. Opens move the last price up by
                // the ratio and all other directions move it down, rounded to the contract's
                // precision: LastPrice 4000 with ratio 0.01 gives 4040 for an open and 3960
                // otherwise.
                if (Price < 1e-05)
                {
                    tmpprice = Math.Round(LastPrice * (1 + priceratio * ((IsSelectBuyOpen || IsSelectSellOpen) ? 1 : -1)), SelectedContractCode.Precision);

                    // Opens are capped at UpPrice and the rest floored at DownPrice, so the result
                    // stays inside the limit band: 4040 becomes 4030 if UpPrice is 4030.
                    if (IsSelectBuyOpen || IsSelectSellOpen)
                    {
                        tmpprice = Math.Min(tmpprice, UpPrice);
                    }
                    else
                    {
                        tmpprice = Math.Max(tmpprice, DownPrice);
                    }
                }
                else
                {
                    // With an entered price, it is shifted by ShiftValue ticks, upward for the buy
                    // directions and downward for all others. ShiftValue 2 and StepPrice 0.5 move
                    // a buy price of 4000 to 4001. The cast to long drops any fraction of
                    // ShiftValue.
                    if (IsSelectBuyClose || IsSelectBuyOpen || IsSelectBuyCloseToday)
                    {
                        tmpprice = tmpprice + (long)ShiftValue.Value * (double)SelectedContractCode.StepPrice;
                    }
                    else
                    {
                        tmpprice = tmpprice - (long)ShiftValue.Value * (double)SelectedContractCode.StepPrice;
                    }
                }
                #endregion
                // Each case sets the display label and derives QtyParameter from OrderQty. The
                // OrderQty == 0 branches avoid dividing by a zero-lot base and report 0, or the
                // current ratio in cases 25 and 26.
                switch (intqtytype)
                {
                    case 1: // 绝对数量
                        {

                            ((Account)sender).StrQtyTypeInfo = "绝对数量";
                        }
                        break;
                    // Contract value is scaled down by 10000, so the 192 of the example below is
                    // stored as 0.0192.
                    case 2: // 绝对金额
                        {
                            ((Account)sender).StrQtyTypeInfo = "绝对金额";
                            //合约乘数为10,手数为4手,下单价为4.8元,那么期货合约价值=10*4*4.8=192
                            ((Account)sender).QtyParameter = ((Account)sender).OrderQty * tmpprice * SelectedContractCode.MinUnit / 10000;
                        }
                        break;
                    // NAV / price / OrderOtyMinUnit is the number of lots the net value could buy,
                    // and the parameter is the quantity as a percentage of that. NAV 19200, price
                    // 4.8 and unit 10 give 400 lots, so 4 lots give 1.
                    case 3: // 交易组净值比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "交易组净值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                    ((((Account)sender).AccountInfo.NAV / tmpprice) / ((Account)sender).OrderOtyMinUnit);
                            }
                        }
                        break;
                    // Same shape as case 3, but the lot divisor includes MarginRatio, so the
                    // result is margin rather than contract value as a percentage of the trade
                    // group's NAV.
                    case 20:// 交易组保证金净值比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "交易组保证金净值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                    ((((Account)sender).AccountInfo.NAV / tmpprice) / (SelectedContractCode.MinUnit * ((Account)sender).MarginRatio));
                            }
                        }
                        break;
                    // As case 20, but measured against the product's net value Pd_Nav.
                    case 24:// 产品保证金净值比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "产品保证金净值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                                                ((((Account)sender).AccountInfo.Pd_Nav / tmpprice) /
                                                                 (SelectedContractCode.MinUnit * ((Account)sender).MarginRatio));
                            }
                        }
                        break;
                    case 25: // 保证金占比产品净值
                        {
                            // Uses the real-time last price rather than tmpprice. It is 0 without
                            // a quote, which makes the order's added share 0.
                            double lastPrice = (RealTimeData == null) ? 0 : RealTimeData.LastPrice;                        
                            ((Account)sender).StrQtyTypeInfo = "保证金占比产品净值";

                            double CurrMarginPropPdNav = ((Account)sender).AccountInfo.CurrMarginPropPdNav;
                            // With no quantity, the account's current margin share is shown in
                            // percent.
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = CurrMarginPropPdNav * 100;
                            }
                            else
                            {
                                // 相同账户，相同产品，相同代码，相同类型的已有持仓
                                var fpsp = from p in ((DictionaryDataCollection<FutuPosiKey, FutuPosiData>)DataCenter.DC.PosiDC.Ins.FutuPosi).AllData() where
                                           p.codeNo == SelectedContractCode.CodeNo && 
                                           p.Account.ExchGroup.No == ((Account)sender).AccountInfo.Exch_group_No && 
                                           p.Account.Product.No == ((Account)sender).AccountInfo.Product_No && 
                                           p.Account.AssetAccount.No == ((Account)sender).AccountInfo.AssetAccoNo && 
                                           p.ExchNo == SelectedContractCode.ExchangeNo &&
                                                                     (((IsSelectBuyOpen || IsSelectSellClose || IsSelectSellCloseToday || IsSelectLongAimRatio) ? 1 : 2) == p.LngshtType)
                                    && (SelectInvestmentType.Qty_type == p.HedgeType) select p;
                                double? fpspMaginal = fpsp.Sum(o=>o.ReceMain + o.TodayMain);

                                // 根据【保证金/产品净资产比例（%）】=【商品价格】×【商品合约乘数】×【标的组合合约张数】×【保证金比例】/【产品净资产】
                                double fmarginperunit = lastPrice * SelectedContractCode.MinUnit * ((Account)sender).MarginRatio;

                                // Current share plus the margin this order adds, as a percentage
                                // of Pd_Nav, reported unsigned. Last price 4000, multiplier 10 and
                                // margin ratio 0.1 give 4000 per lot. Five lots add 20000, which
                                // on Pd_Nav 1,000,000 is 0.02, and with a current share of 0.03
                                // the result is 5.
                                double FfreestNav = ((((Account)sender).OrderQty.Value) * fmarginperunit / ((Account)sender).AccountInfo.Pd_Nav + CurrMarginPropPdNav) * 100;

                                ((Account)sender).QtyParameter = Math.Abs(FfreestNav);

                            }
                        }
                        break;
                    case 26: // 市值占比产品净值
                        {
                            // Like case 25, but the base is market value and the order's
                            // contribution is signed by direction.
                            double lastPrice = (RealTimeData == null) ? 0 : RealTimeData.LastPrice;
                            ((Account)sender).StrQtyTypeInfo = "产品保证金净值比例";

                            double MarketValuePropPdNav = ((Account)sender).AccountInfo.MarketValuePropPdNav;
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = MarketValuePropPdNav *100;
                            }
                            else
                            {

                                // 查询方向
                                var BSMark = ((Account)sender).order_dir == "210" || ((Account)sender).order_dir == "220" ? -1 : 1;
                                var product_nav = ((Account)sender).AccountInfo.Pd_Nav;
                                // Order directions "210" and "220" count as negative, so they
                                // reduce the existing share instead of adding to it.
                                var order_qty_market_value = (((Account)sender).OrderQty.Value * BSMark);

                                // With a share of 0.1, 5 lots at sign -1, price 4000, multiplier
                                // 10 and Pd_Nav 1,000,000, the result is 0.1 - 0.2 = -0.1, which
                                // times 100 and taken absolute gives 10. A zero Pd_Nav yields 0.
                                double FfreestNav = product_nav == 0 ? 0 : (MarketValuePropPdNav + order_qty_market_value * lastPrice * SelectedContractCode.MinUnit / product_nav) * 100;

                                ((Account)sender).QtyParameter = Math.Abs(FfreestNav);


                            }
                        }
                        break;
                    case 4: // 持仓比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "持仓比例";

                            // The quantity as a percentage of the total position volume: 3 of 12
                            // gives 25. A volume at or below 1e-06 gives 0 instead of dividing.
                            if (((Account)sender).FutuPositionInfo.TotalVolume > 1e-06)
                                ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) / ((Account)sender).FutuPositionInfo.TotalVolume;
                            else ((Account)sender).QtyParameter = 0;

                        }
                        break;
                    case 5: // 可用比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "可用比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                // Opens with a positive price rate against the lots ReferAvailable
                                // can margin: 100000 / 4000 / 10 / 0.1 = 25 lots, so 5 lots give
                                // 20.
                                if (tmpprice > 0)
                                {
                                    if (IsSelectBuyOpen || IsSelectSellOpen)
                                    {
                                        ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                                                         (((Account)sender).AccountInfo.ReferAvailable /
                                                                          tmpprice /
                                                                          ((Account)sender).OrderOtyMinUnit /
                                                                          ((Account)sender).MarginRatio);
                                        // This return and the one below leave the method early, so
                                        // later cases and the fallback closable-volume check do
                                        // not run.
                                        return;
                                    }
                                }

                                // Plain closes on SHFE rate against yesterday's closable volume,
                                // and on other exchanges against the total closable volume. When
                                // that volume is zero, the previous QtyParameter stays as it was.
                                if (IsSelectBuyClose || IsSelectSellClose)
                                {
                                    long longCanCloseVolume =
                                        SelectedContractCode.ExchangeNo == (int)ExchangeNo.SHFE
                                            ? ((Account)sender).FutuPositionInfo.YesterdayCanCloseVolume
                                            : ((Account)sender).FutuPositionInfo.CanCloseVolume;

                                    if (longCanCloseVolume != 0)
                                        ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                                                         longCanCloseVolume;
                                    return;
                                }

                                // Close-today orders rate against today's closable volume, the
                                // rest against yesterday's.
                                long longRateCanCloseVolume = IsSelectBuyCloseToday || IsSelectSellCloseToday
                                    ? ((Account)sender).FutuPositionInfo.TodayCanCloseVolume
                                    : ((Account)sender).FutuPositionInfo.YesterdayCanCloseVolume;
                                // Reached by close-today orders and by opens whose tmpprice is not
                                // positive. A zero volume again leaves QtyParameter unchanged.
                                if (longRateCanCloseVolume != 0)
                                    ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                                                     longRateCanCloseVolume;
                            }
                        }
                        break;
                    // Cases 8, 9, 10 and 11 use the case 3 formula and differ only in the value
                    // base. Here it is the trade group's BeginNAV.
                    case 8: // 交易组昨日净值比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "交易组昨日净值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                    ((((Account)sender).AccountInfo.BeginNAV / tmpprice) / ((Account)sender).OrderOtyMinUnit);
                            }
                        }
                        break;

                    // Base is the trade group's BeginEvaluNAVAsset.
                    case 9: // 交易组昨日估值净值比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "交易组昨日估值净值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                    ((((Account)sender).AccountInfo.BeginEvaluNAVAsset / tmpprice) / ((Account)sender).OrderOtyMinUnit);
                            }
                        }
                        break;
                    // Base is the product's PD_Begin_Evalu_Nav_Asset.
                    case 10:// 产品昨日估值净值比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "产品昨日估值净值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                    ((((Account)sender).AccountInfo.PD_Begin_Evalu_Nav_Asset / tmpprice) / ((Account)sender).OrderOtyMinUnit);
                            }
                        }
                        break;
                    // Base is the product's current Pd_Nav.
                    case 11: // 产品净值比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "产品净值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                    ((((Account)sender).AccountInfo.Pd_Nav / tmpprice) / ((Account)sender).OrderOtyMinUnit);
                            }
                        }
                        break;
                    // Margin is quantity × price × multiplier × margin ratio, scaled by 10000 like
                    // case 2: 192 is stored as 0.0192.
                    case 14: // 绝对保证金
                        {
                            ((Account)sender).StrQtyTypeInfo = "绝对保证金";
                            //合约乘数为10,手数为4手,下单价为4.8元,保证金为100%,那么期货合约占用保证金(可用保证金)=4*4.8*10*100%=192
                            ((Account)sender).QtyParameter = (((Account)sender).OrderQty * tmpprice * SelectedContractCode.MinUnit * ((Account)sender).MarginRatio) / 10000;
                        }
                        break;
                    case 29: // 产品股票市值比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "产品股票市值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                // Base is the product's stock_asset plus hk_thrgh_stock_asset
                                // minus hgt_fund_asset, in lots at tmpprice. A product that cannot
                                // be found gives 0.
                                var product = DataCenter.DC.AccountDC.Ins.FindProduct(((Account)sender).AccountInfo.Product_No);
                                if (product != null)
                                {
                                    ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                    (((product.Nav.stock_asset + product.Nav.hk_thrgh_stock_asset - product.Nav.hgt_fund_asset) / tmpprice) / ((Account)sender).OrderOtyMinUnit);
                                }
                                else
                                {
                                    ((Account)sender).QtyParameter = 0;
                                }
                            }
                        }
                        break;
                }
            }
        }

        #region 处理 批量仓位数据；
        /// <summary>
        /// A null argument is ignored and nothing on the form changes.
        /// </summary>
        private void CalcByDoubleClickPosiInfo(DoubleClickFutuPositionEventArgs args)
        {
            if (args != null)
            {
                // The ?. leaves SelectedContractCode null when the code is not found.
                SelectedContractCode = DataCenter.DC.CodeDC.Ins.FastFindFirst(args.CodeNo)?.CodeInfo;
                // 找到 账户组中对应的产品，联动选中。
                foreach (var acc in Accounts)
                {
                    // Only accounts matching the asset account, trade group and product together
                    // are selected. Every other account is deselected, so a double-click replaces
                    // the previous selection.
                    if (acc.AccountInfo.AssetAccoNo == args.AssetAccoNo && acc.AccountInfo.Exch_group_No == args.ExchGroupNo && acc.AccountInfo.Product_No == args.ProductNo)
                    {
                        acc.IsSelect = true;
                        continue;
                    }
                    acc.IsSelect = false;
                }

                // 如果未锁定买卖方向，要求在切换到持仓列表页的时候，把这些数据都填上去。
                if (!IsLockDir)
                {
                    // Picks the closing direction opposite the position: a long position selects
                    // sell close only, any other type selects buy close only. This is skipped when
                    // the direction is locked.
                    if (args.LngshtType == (int)LongShortType.Long)
                    {
                        IsSelectBuyOpen = IsSelectBuyCloseToday = IsSelectBuyClose =
                            IsSelectSellCloseToday = IsSelectSellOpen = false;
                        IsSelectSellClose = true;
                    }
                    else
                    {
                        IsSelectSellCloseToday = IsSelectSellOpen = IsSelectBuyOpen =
                            IsSelectBuyCloseToday = IsSelectSellClose = false;
                        IsSelectBuyClose = true;
                    }
                }

                // Takes the investment type whose Qty_type equals the position's hedge flag,
                // falling back to the first type when none matches.
                SelectInvestmentType = AllInvestmentTypeInfos.FirstOrDefault(o => o.Qty_type == args.HedgeFlag);
                if (SelectInvestmentType == null)
                {
                    SelectInvestmentType = AllInvestmentTypeInfos.FirstOrDefault();
                }
                // Only the absolute-quantity type (1) takes the closable volume directly. Other
                // types reset Volume to 0.
                if (QtyTypeInfo.Qty_type == 1)
                {
                    Volume = args.CanCloseVolume;
                }
                else
                {
                    Volume = 0;
                }




            }
        }
        #endregion

        #region 计算批量下单数量
        /// <summary>
        /// Does nothing when autoPriceByHand is false. The work is queued to the work dispatcher
        /// under PluginID, and it iterates a snapshot of Accounts taken inside that work item.
        /// </summary>
        private void DoCalcQty(bool initiative)
        {
            if (!autoPriceByHand)
            {
                return;
            }
            
            var newAccounts = new List<Account>();

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                newAccounts.AddRange(Accounts.ToList());

                // Position data is rebound before parameters are applied and before quantities are
                // computed.
                Binding_Accounts2FutuPositionInfosEx(newAccounts);

                SetParameter();

                // Only an initiative call recomputes quantities and totals. Otherwise the call
                // just refreshes bindings and parameters.
                if (initiative)
                {
                    foreach (var acc in newAccounts)
                    {
                        // Unselected accounts are zeroed so they show no stale quantity or
                        // parameter.
                        if (!acc.IsSelect)
                        {
                            acc.OrderQty = 0;
                            acc.QtyParameter = 0;
                            continue;
                        }

                        // Falls back to 1 without a contract, so the lot-based divisions in the
                        // ratio formulas keep a non-zero unit.
                        acc.OrderOtyMinUnit = (SelectedContractCode == null ? 1 : SelectedContractCode.MinUnit);

                        acc.OrderQty = CalcOneQty(acc, true);
                        // Margin amount is price × quantity × multiplier × margin ratio, e.g. 4000
                        // × 5 × 10 × 0.1 = 20000. Without a contract, the multiplier is taken as
                        // 0, so this amount and the contract value below are 0.
                        acc.OrderAmt = (acc.OrderPrice * acc.OrderQty * ((SelectedContractCode == null ? 0 : SelectedContractCode.MinUnit)) * acc.MarginRatio).Value;
                        acc.FutuContrcValue = (acc.OrderPrice * acc.OrderQty * ((SelectedContractCode == null ? 0 : SelectedContractCode.MinUnit))).Value;
                    }

                    // Only selected accounts count toward the total quantity.
                    TotalOrderQty = newAccounts.Where(o => o.IsSelect).Sum(o => o.OrderQty);

                    // Sets the three-state select-all flag by comparing TotalAccountCount with the
                    // live Accounts count: equal gives true, zero gives false, and anything else
                    // gives null for a partial selection. With an empty Accounts list and a zero
                    // count, the first branch wins.
                    if (TotalAccountCount == Accounts.Count)
                    {
                        this.IsAllSelected = true;
                    }
                    else if (TotalAccountCount == 0)
                    {
                        this.IsAllSelected = false;
                    }
                    else
                    {
                        IsAllSelected = null;
                    }
                }
            });
        }
        #endregion

        #region 刷新服务数据。

        /// <summary>
        /// The new modifier hides the base member, so calls made through an AccountArea reference
        /// reach the base version. Binding runs on the calling thread over a snapshot of Accounts.
        /// </summary>
        public new void DoUpdateData()
        {
            var newAccounts = new List<Account>();
            newAccounts.AddRange(Accounts.ToList());

            try
            {
                Binding_Accounts2FutuPositionInfosEx(newAccounts);
            }
            catch (Exception ex)
            {
            	// Only the message is logged and the exception is not rethrown, so a failed
            	// refresh keeps the earlier position data.
            	LogHelper.Logger.Error(ex.Message);
            }
        }


        #endregion

    }
}
