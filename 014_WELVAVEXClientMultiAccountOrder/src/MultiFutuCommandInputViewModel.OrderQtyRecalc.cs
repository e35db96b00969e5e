/*
 * Turns one account's order quantity into the figure shown for the chosen quantity mode, and
 * recomputes quantities and amounts for every account. ItemOrderQtyChanged2 receives the changed
 * Account as sender. It first works out a reference price, then uses intqtytype to set
 * StrQtyTypeInfo and QtyParameter. DoCalcQty copies Accounts and refreshes their futures positions
 * and parameters on the trade dispatcher. When it is called with initiative true, it also resets
 * unselected accounts and recomputes selected ones through CalcOneQty. DoUpdateData refreshes only
 * the positions, and it logs any failure instead of rethrowing it.
 */
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.Mvvm;
using System.Windows.Threading;
using TradeBase;

namespace WELVAVEX.Client.MultiAccountOrder
{
    /// <summary>
    /// 多帐户指令录入试图和VM，接口期货和商品
    /// </summary>
    public partial class MultiFutuCommandInputViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// Every cast of sender to Account assumes the event is raised by an Account. Nothing
        /// happens when no contract is selected, so StrQtyTypeInfo and QtyParameter keep their
        /// earlier values.
        /// </summary>
        private void ItemOrderQtyChanged2(object sender, AccountEventArg arg)
        {            
            // tempprice is the price used by the value-based modes below. It starts as the entered
            // price and is replaced only when no usable price was entered.
            double tempprice = (double)price;
            // ratio is the account's own offset for orders without a limit price, so accounts can
            // get different reference prices for the same quote.
            var ratio = ((Account)sender).AccountInfo.Comm_No_Limit_Price_Ratio;

            if (SelectedContractCode != null)
            {
                // Any Price below 0.00001 is treated as zero, whether it means no price or a
                // market order.
                if (Price < 0.00001)//保证无价或市价金额能够算出金额,无价和市价使用最新价推算
                {
                    // Open orders raise the last price by ratio and all other orders lower it,
                    // then the result is rounded to the contract's decimal places. Example: last
                    // 4000 and ratio 0.02 give 4080 for an open order and 3920 for a close.
                    tempprice = System.Math.Round(LastPrice * (1 + ratio * ((IsSelectBuyOpen || IsSelectSellOpen) ? 1 : -1)), SelectedContractCode.Precision);
                    // A limit of 0 is taken as no limit. Otherwise open prices are capped at
                    // UpPrice and close prices are floored at DownPrice. With UpPrice 4050, the
                    // 4080 above becomes 4050.
                    if (IsSelectBuyOpen || IsSelectSellOpen)
                    {
                        if (UpPrice != 0)
                        {
                            tempprice = System.Math.Min(tempprice, UpPrice);
                        }
                    }
                    else
                    {
                        if (DownPrice != 0)
                        {
                            tempprice = System.Math.Max(tempprice, DownPrice);
                        }
                    }
                }
                // Each case fills QtyParameter from OrderQty. A break inside a case leaves the
                // switch and the method.
                switch (intqtytype)
                {
                    case 1://绝对数量
                        {
                            ((Account)sender).StrQtyTypeInfo = "绝对数量";
                        }
                        break;
                    // The amount is expressed in units of 10,000. Example: 3 lots at 4000 with a
                    // contract unit of 10 is 120000, so QtyParameter is 12.
                    case 2://绝对金额
                        {
                            ((Account)sender).StrQtyTypeInfo = "绝对金额";

                            ((Account)sender).QtyParameter = (((Account)sender).OrderQty * tempprice * SelectedContractCode.Contract_unit) / 10000;
                        }
                        break;
                    // Solved for percent, this is 100·qty·price·minUnit/NAV. Example: 2 lots,
                    // price 4000, unit 10 and NAV 1,000,000 give 25 lots of capacity, so 8.
                    case 3://保证金占交易组净值的比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "交易组净值比例";

                            // A zero quantity short-circuits to 0 and skips the division.
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = ((100 * ((Account)sender).OrderQty) / (((Account)sender).AccountInfo.NAV / tempprice / ((Account)sender).OrderOtyMinUnit));
                            }
                        }
                        break;
                    case 4://持仓比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "持仓比例";
                            // Quantity as a percent of the total held volume. A volume at or below
                            // 0.000001 counts as no position and yields 0.
                            if (((Account)sender).FutuPositionInfo.TotalVolume > 0.000001)
                            {
                                ((Account)sender).QtyParameter = ((100 * ((Account)sender).OrderQty) / ((Account)sender).FutuPositionInfo.TotalVolume);
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                        }
                        break;
                    case 5://可用比例
                        {
                            ((Account)sender).StrQtyTypeInfo = "可用比例";
                            // Quantity as a percent of what the available funds or closable volume
                            // allow, depending on order direction.
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                if (tempprice > 0)
                                {
                                    // For open orders with a positive price, capacity is
                                    // ReferAvailable divided by price, minimum unit and margin
                                    // ratio. Example: 200000 available, price 4000, unit 10,
                                    // margin 0.1 gives 50 lots, so 5 lots is 10.
                                    if (IsSelectBuyOpen || IsSelectSellOpen)
                                    {
                                        ((Account)sender).QtyParameter = ((100 * ((Account)sender).OrderQty) / (((Account)sender).AccountInfo.ReferAvailable / tempprice / ((Account)sender).OrderOtyMinUnit / ((Account)sender).MarginRatio));
                                        break;
                                    }
                                }
                                if (IsSelectBuyClose || IsSelectSellClose)
                                {
                                    // Close orders on SHF are rated against yesterday's closable
                                    // volume. On other exchanges they use the overall closable
                                    // volume.
                                    var YDCanCloseVolume = SelectedContractCode.Exchange_no == (int)Exchange_No.SHF ? ((Account)sender).FutuPositionInfo.YesterdayCanCloseVolume : ((Account)sender).FutuPositionInfo.CanCloseVolume;
                                    // With no closable volume, the switch is left and QtyParameter
                                    // keeps whatever value it had before.
                                    if (YDCanCloseVolume == 0)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        ((Account)sender).QtyParameter = ((100 * ((Account)sender).OrderQty) / (YDCanCloseVolume));
                                        break;
                                    }
                                }
                                {
                                    // This is reached for close-today orders, which rate against
                                    // today's closable volume, and for open orders without a
                                    // positive price or when no direction flag is set, which rate
                                    // against yesterday's closable volume.
                                    var RateCanCloseVolume = IsSelectBuyCloseToday || IsSelectSellCloseToday ? ((Account)sender).FutuPositionInfo.TodayCanCloseVolume : ((Account)sender).FutuPositionInfo.YesterdayCanCloseVolume;
                                    // As above, a zero base leaves QtyParameter unchanged rather
                                    // than setting it to 0.
                                    if (RateCanCloseVolume == 0)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        ((Account)sender).QtyParameter = ((100 * ((Account)sender).OrderQty) / (RateCanCloseVolume));
                                    }
                                }
                            }
                        }
                        break;
                    // Cases 8 to 11 repeat the NAV formula of case 3 against different bases: the
                    // group's opening NAV, the group's opening valuation NAV, the product's
                    // opening valuation NAV, and the product's current NAV.
                    case 8:
                        {
                            ((Account)sender).StrQtyTypeInfo = "交易组昨日净值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = ((100 * ((Account)sender).OrderQty) / (((Account)sender).AccountInfo.BeginNAV / tempprice / ((Account)sender).OrderOtyMinUnit));
                            }
                        }
                        break;
                    case 9:
                        {
                            ((Account)sender).StrQtyTypeInfo = "交易组昨日估值净值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = ((100 * ((Account)sender).OrderQty) / (((Account)sender).AccountInfo.BeginEvaluNAVAsset / tempprice / ((Account)sender).OrderOtyMinUnit));
                            }
                        }
                        break;
                    case 10:
                        {
                            ((Account)sender).StrQtyTypeInfo = "产品昨日估值净值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = ((100 * ((Account)sender).OrderQty) / (((Account)sender).AccountInfo.PD_Begin_Evalu_Nav_Asset / tempprice / ((Account)sender).OrderOtyMinUnit));
                            }
                        }
                        break;
                    case 11:
                        {
                            ((Account)sender).StrQtyTypeInfo = "产品净值比例";
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = 0;
                            }
                            else
                            {
                                ((Account)sender).QtyParameter = ((100 * ((Account)sender).OrderQty) / (((Account)sender).AccountInfo.Pd_Nav / tempprice / ((Account)sender).OrderOtyMinUnit));
                            }
                        }
                        break;
                    // These modes set neither the label nor QtyParameter, so both keep their
                    // previous values.
                    case 6:
                    case 7:
                    case 12:
                    case 13:
                        break;
                    // Like case 2, but scaled by the margin ratio, so it gives the margin in units
                    // of 10,000. Example: 3 lots, 4000, unit 10, margin 0.1 gives 1.2.
                    case 14:
                        {
                            ((Account)sender).StrQtyTypeInfo = "绝对保证金";
                            ((Account)sender).QtyParameter = (((Account)sender).OrderQty * tempprice * SelectedContractCode.Contract_unit * ((Account)sender).MarginRatio) / 10000;
                        }
                        break;
                    case 25:
                        {                        
                            // This local LastPrice hides the class member. It reads the live
                            // quote, or 0 when no quote has arrived, and the reference price from
                            // above is not used in this case.
                            double LastPrice = (RealTimeData == null ? 0 : RealTimeData.LastPrice);
                            ((Account)sender).StrQtyTypeInfo = "保证金占比产品净值";
                            var CurrMarginPropPdNav = ((Account)sender).AccountInfo.CurrMarginPropPdNav;
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = CurrMarginPropPdNav * 100.0;
                            }
                            else
                            {
                                // The margin for one lot at the live price.
                                var DeltaOrderQtyMarginRatio = LastPrice * SelectedContractCode.Contract_unit * ((Account)sender).MarginRatio;

                                // New margin share equals the current share plus the order's
                                // margin over product NAV, as a percent. Example: 2 lots × 4000 /
                                // 1,000,000 + 0.05 gives 5.8. The sign is dropped for display.
                                var cuRatio = (((double)(((Account)sender).OrderQty)) * DeltaOrderQtyMarginRatio / (((Account)sender).AccountInfo.Pd_Nav) + CurrMarginPropPdNav) * 100.0;
                                ((Account)sender).QtyParameter = Math.Abs(cuRatio);
                            }
                        }
                        break;
                    case 26:
                        {                        
                            double LastPrice = (RealTimeData == null ? 0 : RealTimeData.LastPrice);
                            ((Account)sender).StrQtyTypeInfo = "产品保证金净值比例";
                            // MarketValuePropPdNav is stored as a fraction, so it is multiplied by
                            // 100 for display here, as case 25 also does with its ratio when
                            // qty is 0.
                            var MarginPropPdNav = ((Account)sender).AccountInfo.MarketValuePropPdNav;
                            if (((Account)sender).OrderQty == 0)
                            {
                                ((Account)sender).QtyParameter = MarginPropPdNav * 100.0;
                            }
                            else
                            {
                           
                                // Order directions "210" and "220" reduce the position, so their
                                // quantity is counted as negative.
                                var sig = ((Account)sender).order_dir == "210" || ((Account)sender).order_dir == "220" ? -1 : 1;
                                var pdNav = ((Account)sender).AccountInfo.Pd_Nav;
                                var DeltaOrderQty = ((Account)sender).OrderQty * sig;
                                // A zero product NAV yields 0 instead of dividing. Unlike case 25,
                                // there is no margin ratio here, so this measures contract value
                                // rather than margin.
                                var curRatio = ((pdNav) == 0 ? 0 : (MarginPropPdNav + DeltaOrderQty.Value * LastPrice * SelectedContractCode.Contract_unit / pdNav) * 100.0);

                                ((Account)sender).QtyParameter = Math.Abs(curRatio);
                            }

                        }
                        break;
                }
            }
        }
               
        /// <summary>
        /// initiative decides whether quantities are recomputed. When it is false, only positions
        /// and parameters are refreshed.
        /// </summary>
        private void DoCalcQty(bool initiative)
        {
            List<Account> newAccounts = new List<Account>();            

            // All work runs through TradeDispatachInvoke under the name "DoCalcQty". The snapshot
            // is taken inside it, so the loop works on a copy of Accounts.
            TradeDispatachInvoke(() =>
            {
                newAccounts.AddRange(Accounts.ToList());

                // Positions are bound before CalcOneQty runs, since closable and held volumes feed
                // the per-account quantity.
                Binding_Accounts2FutuPositionInfosEx(newAccounts);

                SetParameter();               

                if (initiative == true)
                {
                    foreach (Account item in newAccounts)
                    {
                        // Unselected accounts are zeroed so they add nothing to TotalOrderQty and
                        // show no parameter.
                        if (item.IsSelect == false)
                        {
                            item.OrderQty = 0;
                            item.QtyParameter = 0;
                        }
                        else
                        {
                            // The minimum unit is set before CalcOneQty, because the ratio
                            // formulas divide by it. Without a contract it falls back to 1.
                            item.OrderOtyMinUnit = SelectedContractCode == null ? 1 : SelectedContractCode.Contract_unit;
                            item.OrderQty = CalcOneQty(item, true);

                            // Without an entered price, amounts use the account's
                            // LimitActualPrice, and otherwise the account's own OrderPrice.
                            // Without a contract the unit is 0, so both amounts are 0.
                            if (Price < 0.00001)
                            {
                                // OrderAmt is the margin (contract value × MarginRatio).
                                // FutuContrcValue is the contract value itself.
                                item.OrderAmt = (double)(item.AccountInfo.LimitActualPrice * item.OrderQty * (SelectedContractCode == null ? 0 : SelectedContractCode.Contract_unit) * item.MarginRatio);
                                item.FutuContrcValue = (double)(item.AccountInfo.LimitActualPrice * item.OrderQty * (SelectedContractCode == null ? 0 : SelectedContractCode.Contract_unit));
                            }
                            else
                            {
                                item.OrderAmt = (double)(item.OrderPrice * item.OrderQty * (SelectedContractCode == null ? 0 : SelectedContractCode.Contract_unit) * item.MarginRatio);
                                item.FutuContrcValue = (double)(item.OrderPrice * item.OrderQty * (SelectedContractCode == null ? 0 : SelectedContractCode.Contract_unit));
                            }
                        }
                    }
                    // Only selected accounts are summed, which matches the zeroing above.
                    TotalOrderQty = newAccounts.Where(o => o.IsSelect).Sum(o => o.OrderQty);
                    // The select-all box is tri-state. If both TotalAccountCount and
                    // Accounts.Count are 0, the first branch wins and sets true.
                    if (TotalAccountCount == Accounts.Count)
                    {
                        IsAllSelected = true;
                    }
                    else if (TotalAccountCount == 0)
                    {
                        IsAllSelected = false;
                    }
                    else
                    {
                        // null shows the box as partly checked, when some but not all accounts
                        // count.
                        IsAllSelected = null;
                    }
                }
            },"DoCalcQty");
            
        }

        /// <summary>
        /// This refreshes positions only, outside the trade dispatcher, and it does not touch
        /// quantities, amounts or selection.
        /// </summary>
        public void DoUpdateData()
        {
            List<Account> newAccounts = new List<Account>();
            newAccounts.AddRange(Accounts.ToList());
            try
            {
                Binding_Accounts2FutuPositionInfosEx(newAccounts);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace. The caller continues
                // as if the refresh had succeeded.
                LogHelper.Logger.Error(ex.Message);
            }

        }     
    }
}
