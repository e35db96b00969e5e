/*
 * Computes how many shares one account receives in a multi-account margin-financing and
 * securities-lending instruction. CalcOneQty first turns the entered parameter into a raw quantity
 * according to intqtytype, splitting absolute totals across accounts by intallottype where that
 * applies. It then caps and rounds that quantity according to traderdir, using the account's
 * funds, free margin, debt or available holdings, together with lot size and configuration
 * switches. It reads shared view-model state such as SelectedContractCode, Price, volume and the
 * account totals, overwrites the minunit field, and stores the price it used on the account before
 * returning.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Core.DataModel;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Manager;
using Microsoft.Practices.Prism.Commands;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter.Entity;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqCommandViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// When IsAutoCalc is false and the account carries its own QtyParameter, that value
        /// replaces the shared volume and counts as this account's own amount, so no allocation
        /// step runs on it. The Kp, Jp, Kc, Jk, Jq and Myhq paths each clamp a negative result to
        /// 0; any other traderdir returns val exactly as the quantity-type step left it.
        /// </summary>
        long CalcOneQty(Account calcAccountInfo,bool IsAutoCalc = true)
        {
            // With no chosen contract, or an account that is not selected, the method returns 0
            // before touching minunit or the account's price fields, so those keep their previous
            // values.
            if(SelectedContractCode==null)return 0;
            if (!calcAccountInfo.IsSelect) return 0;
            // The local volume shadows the field of the same name. A null field counts as 0, so
            // every formula below that scales volume then yields 0.
            double volume = (!IsAutoCalc&&calcAccountInfo.QtyParameter.HasValue) ? calcAccountInfo.QtyParameter.Value : this.volume == null ? 0 : this.volume.Value;
            // The lot size is written into the shared minunit field rather than a local, so the
            // value from the most recently calculated account stays there afterward.
            minunit = SelectedContractCode.MinUnit;
            #region 参数准备
            // A contract with MinUnit 0 falls back to 100. This keeps the later val / minunit lot
            // divisions from dividing by zero.
            if (minunit == 0) minunit = 100;
            double price = Price.Value;
            double ratio = calcAccountInfo.Comm_No_Limit_Price_Ratio;
            // A Price below 0.00001 is treated as having no limit price. The working price is then
            // derived from LastPrice, shifted by the account's Comm_No_Limit_Price_Ratio upward
            // for buys and downward otherwise, and rounded to the contract's Precision. Example:
            // LastPrice 10.00 with ratio 0.02 gives 10.20 for a buy and 9.80 for a sell.
            if (Price < 0.00001)
            {
                price = Math.Round(LastPrice * (1 + ratio * (isSelectBuy || IsCollateralSelectBuy ? 1 : -1)), SelectedContractCode.Precision);
                if (isSelectBuy || IsCollateralSelectBuy)
                {
                    // A nonzero UpPrice caps the derived buy price, so an UpPrice of 10.10 turns
                    // the 10.20 above into 10.10. A zero UpPrice applies no cap.
                    if (UpPrice != 0)
                        price = Math.Min(price, UpPrice);
                }
                else if (isSelectSell || IsCollateralSelectSell)
                {
                    // For sells, a nonzero DownPrice works as a floor on the derived price
                    // instead.
                    if (DownPrice != 0)
                        price = Math.Max(price, DownPrice); 
                }
            }
            // qty holds the total before it is shared across accounts. val is this account's
            // quantity; the constraint section adjusts it and the method returns it. Any
            // intqtytype that no case below matches leaves val at 0.
            long qty = 0;
            long val = 0;
            // account is the first entry in Accounts with the same Product_No. Only the two
            // PerTime cases read it, using it as the denominator for the product NAV ratio.
            Account account = Accounts.FirstOrDefault(item => item.Product_No == calcAccountInfo.Product_No);
            // A CollReturn account whose financing liabilities are at or near zero has nothing to
            // repay. It is logged as a warning and returns 0 before any price is stored on it.
            if (calcAccountInfo.Direction == EnumTranDirect.CollReturn && calcAccountInfo.FinancingLiabilities < 0.000001)
            {
                LogHelper.Logger.Warn("融资负债金额为" + calcAccountInfo.FinancingLiabilities + "融资融券指令账户信息为：" + calcAccountInfo.Product_Name + "-" + calcAccountInfo.AssetAccoName + "-" + calcAccountInfo.ExchGroupName + "证券代码为：" + CodeText);
                return 0;
            }
            switch (intqtytype)
            {
                case (int)EnumQtyType.QtyType_Abs:
                case (int)EnumQtyType.QtyType_AbsVal:                    
                    #region 绝对数量绝对金额
                    // Here volume is a total for all selected accounts. For Abs it is a share
                    // count. For AbsVal it is an amount in units of ten thousand: volume 5 at
                    // price 20 gives 5 × 10000 / 20 = 2500. An AbsVal with price 0 leaves qty at
                    // 0.
                    if (intqtytype == (int)EnumQtyType.QtyType_Abs)
                        qty = CalculateHelper.ConvertToInt64(volume);
                    else if(price !=0)
                        qty = CalculateHelper.ConvertToInt64(volume *10000/ price);
                        // This if sits indented under the else-if, but that branch has no braces,
                        // so it runs for both Abs and AbsVal. An account-specific QtyParameter
                        // already stands for this account's amount, so it is taken whole.
                        if (!IsAutoCalc && calcAccountInfo.QtyParameter.HasValue)
                            val = qty;
                        else
                        {
                            val = qty;
                            // val starts as the full qty. In the rules that guard their
                            // denominator, a zero total leaves the account with the whole qty
                            // rather than a share of it.
                            switch (intallottype)
                            {
                                case (int)EnumAllotType.AllotType_Avg:
                                    // Avg uses integer division and drops the remainder: qty 1000
                                    // over 3 accounts gives 333 to each account.
                                    if (TotalAccountCount > 0)
                                        val = qty / TotalAccountCount;
                                    break;
                                case (int)EnumAllotType.AllotType_Weight:
                                    // Weight scales qty by this account's WeightRatio relative to
                                    // TotalWeightRatio.
                                    if (TotalWeightRatio != 0)
                                        val = CalculateHelper.ConvertToInt64(calcAccountInfo.WeightRatio / TotalWeightRatio * qty);
                                    break;
                                case (int)EnumAllotType.AllotType_Net:
                                    // Net scales qty by this account's NAV share of TotalNAV.
                                    val = CalculateHelper.ConvertToInt64(qty * (calcAccountInfo.NAV / TotalNAV));
                                    break;
                                case (int)EnumAllotType.AllotType_Pos:
                                    if (TotalCurrentHoldQty > 0)
                                        val = CalculateHelper.ConvertToInt64(calcAccountInfo.Current_qty / TotalCurrentHoldQty * qty);
                                    break;
                                case (int)EnumAllotType.AllotType_Capit:
                                    // Capit picks its basis by direction. Kc and Jk use BeginAmt,
                                    // sells use Begin_qty, and buys use BeginAmt. The break inside
                                    // each guarded block leaves the switch, so the first basis
                                    // with a positive total wins. A zero total falls through to
                                    // the next check, and if no check applies val keeps the full
                                    // qty.
                                    if (traderdir == (int)EnumTraderDir.Kc || traderdir == (int)EnumTraderDir.Jk)
                                    {
                                        if (TotalBeginAmt > 0)
                                        {
                                            val = CalculateHelper.ConvertToInt64(calcAccountInfo.BeginAmt / TotalBeginAmt * qty);
                                            break;
                                        }
                                    }
                                    if (isSelectSell || IsCollateralSelectSell)
                                    {
                                        if (TotalBeginHoldQty > 0)
                                        {
                                            val = CalculateHelper.ConvertToInt64(calcAccountInfo.Begin_qty / TotalBeginHoldQty * qty);
                                            break;
                                        }
                                    }
                                    if (isSelectBuy || IsCollateralSelectBuy)
                                    {
                                        if (TotalBeginAmt > 0)
                                            val = CalculateHelper.ConvertToInt64(calcAccountInfo.BeginAmt / TotalBeginAmt * qty);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                       // Logs every allocation input, whichever rule applied, so a surprising
                       // share can be traced from the log alone.
                       LogHelper.Logger.Debug("融资融券多账户指令绝对数量绝对金额计算,计算单价" + price + "修改数量参数触发" + (!IsAutoCalc && calcAccountInfo.QtyParameter.HasValue) + "选中账户数量" + TotalAccountCount+ "总权重" + TotalWeightRatio+ "权重比例" + calcAccountInfo.WeightRatio+ "净值" + calcAccountInfo.NAV+ "总净值" + TotalNAV+ "持仓数量" + calcAccountInfo.Current_qty + "当前持仓数量汇总" + TotalCurrentHoldQty + "期初金额" + calcAccountInfo.BeginAmt + "期初数量" + calcAccountInfo.Begin_qty + "期初总资金" + TotalBeginAmt + "方向" + calcAccountInfo.Direction + "账户信息" + intqtytype + ":" + intallottype + ":" + calcAccountInfo.ToString() + "数量参数" + volume);
                    #endregion
                        break;
                //总保金比例
                case (int)EnumQtyType.QtyType_AbsMargin:
                    // Because intqtytype is QtyType_AbsMargin in this case, the quantity comes
                    // from the last branch. That branch divides the amount in ten-thousands by the
                    // account's margin level and then by price. Example: volume 3,
                    // MarginLevelValue 1.5 and price 20 give 3 / 1.5 × 10000 / 20 = 1000. A price
                    // of 0 leaves qty at 0.
                    if (intqtytype == (int)EnumQtyType.QtyType_Abs)
                        qty = CalculateHelper.ConvertToInt64(volume);
                    else if (intqtytype == (int)EnumQtyType.QtyType_AbsVal)
                    {
                        if (price > 0)
                            qty = CalculateHelper.ConvertToInt64(volume * 10000 / price);
                    }
                    else if (price > 0)
                        qty = CalculateHelper.ConvertToInt64(volume / MarginLevelValue(calcAccountInfo) * 10000 / price);
                    // The allocation matches the absolute case above, except that Net here skips
                    // the division when TotalNAV is 0 and keeps the full qty.
                    if (!IsAutoCalc && calcAccountInfo.QtyParameter.HasValue)
                        val = qty;
                    else
                    {
                        val = qty;
                        switch (intallottype)
                        {
                            case (int)EnumAllotType.AllotType_Avg:
                                if (TotalAccountCount > 0)
                                    val = qty / TotalAccountCount;
                                break;
                            case (int)EnumAllotType.AllotType_Weight:
                                if (TotalWeightRatio != 0)
                                    val = CalculateHelper.ConvertToInt64(calcAccountInfo.WeightRatio / TotalWeightRatio * qty);
                                break;
                            case (int)EnumAllotType.AllotType_Net:
                                if (TotalNAV != 0)
                                    val = CalculateHelper.ConvertToInt64(qty * (calcAccountInfo.NAV / TotalNAV));
                                break;
                            case (int)EnumAllotType.AllotType_Pos:
                                if (TotalCurrentHoldQty > 0)
                                    val = CalculateHelper.ConvertToInt64(calcAccountInfo.Current_qty / TotalCurrentHoldQty * qty);
                                break;
                            case (int)EnumAllotType.AllotType_Capit:
                                if (traderdir == (int)EnumTraderDir.Kc || traderdir == (int)EnumTraderDir.Jk)
                                {
                                    if (TotalBeginAmt > 0)
                                    {
                                        val = CalculateHelper.ConvertToInt64(calcAccountInfo.BeginAmt / TotalBeginAmt * qty);
                                        break;
                                    }
                                }
                                if (isSelectSell || IsCollateralSelectSell)
                                {
                                    if (TotalBeginHoldQty > 0)
                                    {
                                        val = CalculateHelper.ConvertToInt64(calcAccountInfo.Begin_qty / TotalBeginHoldQty * qty);
                                        break;
                                    }
                                }
                                if (isSelectBuy || IsCollateralSelectBuy)
                                {
                                    if (TotalBeginAmt > 0)
                                        val = CalculateHelper.ConvertToInt64(calcAccountInfo.BeginAmt / TotalBeginAmt * qty);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    LogHelper.Logger.Debug("融资融券多账户指令绝对保证金计算,计算单价" + price + "保证金比例" + MarginLevelValue(calcAccountInfo) + "修改数量参数触发" + (!IsAutoCalc && calcAccountInfo.QtyParameter.HasValue) + "方向" + calcAccountInfo.Direction + "账户信息" + intqtytype + ":" + calcAccountInfo.ToString() + "数量参数" + volume);
                    break;
                //净值比例,昨日净值比例
                case (int)EnumQtyType.QtyType_Nav:
                case (int)EnumQtyType.QtyType_BeginNav:
                    // From here on, the ratio cases read volume as a percentage of the account's
                    // own figure and skip the allocation step. nav is the current NAV for
                    // QtyType_Nav and BeginNAV otherwise. Example: volume 10, nav 1,000,000 and
                    // price 20 give 10 / 100 × 1,000,000 / 20 = 5000.
                    double nav = intqtytype == (int)EnumQtyType.QtyType_Nav ? calcAccountInfo.NAV : calcAccountInfo.BeginNAV;
                    LogHelper.Logger.Debug("融资融券多账户指令净值比例或交易组昨日净值比例计算,账户净值" + nav + "计算单价" + price + "方向" + calcAccountInfo.Direction + "账户信息" + intqtytype + ":" + calcAccountInfo.ToString() + "数量参数" + volume);
                    if (price > 0)
                        val = CalculateHelper.ConvertToInt64(volume / 100 * nav / price);
                    break;
                case (int)EnumQtyType.QtyType_Postion:
                    // The position percentage needs no price. Example: volume 20 against a
                    // Current_qty of 3000 gives 600 before lot rounding.
                    val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.Current_qty);
                    LogHelper.Logger.Debug("融资融券指令多账户持仓比例计算,持仓数量" + calcAccountInfo.Current_qty + "方向" + calcAccountInfo.Direction + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + volume);
                    break;
                //可用比例
                case (int)EnumQtyType.QtyType_Valid:
                    #region 可用比例功能调整
                        // Kc and Jk measure against available funds, AvailableCommand / price,
                        // whatever the side. Otherwise buys use funds and sells take the
                        // percentage of Command_available_qty directly. The breaks inside the
                        // money branches leave the switch, so when one of them fires the debug log
                        // below is not written. With price 0 every branch is skipped and val stays
                        // 0, including the sell branch whose formula does not use price.
                        if (traderdir == (int)EnumTraderDir.Kc || traderdir == (int)EnumTraderDir.Jk)
                        {
                            if (price > 0)
                            {
                                val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.AvailableCommand / price);
                                break;
                            }
                        }
                        if (price > 0)
                        {
                            if (isSelectBuy || IsCollateralSelectBuy)
                            {
                                val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.AvailableCommand / price);
                                break;
                            }
                        }
                        if (price > 0)
                            if (isSelectSell || IsCollateralSelectSell)
                                val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.Command_available_qty);
                    #endregion
                    LogHelper.Logger.Debug("融资融券指令多账户可用比例计算,可用保证金" + calcAccountInfo.FreeMargin + "可用资金" + calcAccountInfo.AvailableCommand + "订单可用数量" + calcAccountInfo.Command_available_qty + "计算单价" + price + "交易方向" + traderdir + "方向" + calcAccountInfo.Direction + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + volume);
                    break;
                //期初数量比例
                case (int)EnumQtyType.QtyType_BeginHold:
                    // Start-of-period quantity percentage with no price involved. Example: volume
                    // 50 of a Begin_qty of 4000 gives 2000.
                    val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.Begin_qty);
                    LogHelper.Logger.Debug("融资融券指令多账户期初数量比例计算,期初数量" + calcAccountInfo.Begin_qty + "计算单价" + price + "方向" + calcAccountInfo.Direction + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + volume);
                    break;
                //期初估值净值比例
                case (int)EnumQtyType.QtyType_BeginEvalu:
                    double evaluNet = calcAccountInfo.BeginEvaluNAVAsset;
                    // A price or estimated value that is not positive sets val to 0 explicitly
                    // rather than computing with it.
                    if (price > 0 && evaluNet > 0)
                        val = CalculateHelper.ConvertToInt64(volume / 100 * evaluNet / price);
                    else
                        val = 0;
                    LogHelper.Logger.Debug("融资融券指令多账户期初估值净值比例计算,期初估值净值" + evaluNet + "计算单价" + price  + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + volume);
                    break;
                //产品昨日估值净值比例
                case (int)EnumQtyType.QtyType_ProEvalu:
                    double pdeval = calcAccountInfo.PD_Begin_Evalu_Nav_Asset;
                    // Follows the same guard as the case above, using the product's
                    // start-of-period estimated value instead of the account's.
                    if (price > 0 && pdeval > 0)
                        val = CalculateHelper.ConvertToInt64(volume / 100 * pdeval / price);
                    else
                        val = 0;
                    LogHelper.Logger.Debug("融资融券指令多账户产品昨日估值净值比例计算,产品昨日估值净值" + pdeval + "计算单价" + price  + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + volume);
                    break;
                //新增保证金比例
                case (int)EnumQtyType.QtyType_Margin:
                    // Free margin is converted to shares through the margin level. Example: volume
                    // 50, FreeMargin 200,000, MarginLevelValue 2 and price 10 give 0.5 × 200,000 /
                    // 2 / 10 = 5000.
                    if (price > 0)
                        val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.FreeMargin / MarginLevelValue(calcAccountInfo) / price);
                    LogHelper.Logger.Debug("融资融券指令多账户保证金比例计算,可用保证金" + calcAccountInfo.FreeMargin + "保证金比例" + MarginLevelValue(calcAccountInfo) + "计算单价" + price + "方向" + calcAccountInfo.Direction + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + volume);
                    break;
                //融券负债比例
                case (int)EnumQtyType.QtyType_Debt:
                    // Buys take the percentage of MarginDebt directly as a share count. Sells
                    // convert the percentage of FinancingLiabilities to shares through price. Any
                    // other side leaves val at 0. Example: a buy with volume 50 against a
                    // MarginDebt of 1050 gives 525.
                    if (isSelectBuy || IsCollateralSelectBuy)
                    {
                        val= CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.MarginDebt);
                    }
                    else if (isSelectSell || IsCollateralSelectSell)
                    {
                        if (price > 0)
                            val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.FinancingLiabilities / price);
                    }
                    LogHelper.Logger.Debug("融资融券指令多账户负债比例计算,融券负债" + calcAccountInfo.MarginDebt + "融资负债" + calcAccountInfo.FinancingLiabilities + "账户信息:" + calcAccountInfo.ToString() + "计算单价" + price + "方向" + calcAccountInfo.Direction + "数量参数" + volume);
                    break;
                //总资产
                case (int)EnumQtyType.QtyType_AllAsset:
                    LogHelper.Logger.Debug("融资融券指令总资产比例计算,账户净值" + calcAccountInfo.AllAsset + "方向" + calcAccountInfo.Direction + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + volume);
                    // Percentage of AllAsset divided by price. Example: volume 5, AllAsset
                    // 2,000,000 and price 25 give 4000.
                    if (price > 0)
                        val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.AllAsset / price);
                    break;
                //产品净值
                case (int)EnumQtyType.QtyType_PorNav:
                    LogHelper.Logger.Debug("融资融券指令产品净资产比例计算,账户净值" + calcAccountInfo.ProductNAV + "方向" + calcAccountInfo.Direction + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + volume);
                    // Same shape as above, with ProductNAV as the base.
                    if (price > 0)
                        val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.ProductNAV / price);
                    break;
                //产品总资产
                case (int)EnumQtyType.QtyType_PorAllAsset:
                    LogHelper.Logger.Debug("融资融券指令产品总资产比例计算,产品总资产" + calcAccountInfo.PdAllAsset + "方向" + calcAccountInfo.Direction + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + volume);
                    // Same shape again, with the product's PdAllAsset as the base.
                    if (price > 0)
                        val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.PdAllAsset / price);
                    break;
                //期初可用比例
                case (int)EnumQtyType.QtyType_BeginValid:
                        // Mirrors the Valid case but uses start-of-period figures: BeginAmt for
                        // the money branches and Begin_qty for sells. The same early breaks skip
                        // the log below, and price 0 leaves val at 0.
                        if (traderdir == (int)EnumTraderDir.Kc || traderdir == (int)EnumTraderDir.Jk)
                        {
                            if (price > 0)
                            {
                                val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.BeginAmt / price);
                                break;
                            }
                        }
                        if (price > 0)
                        {
                            if (isSelectBuy || IsCollateralSelectBuy)
                            {
                                val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.BeginAmt / price);
                                break;
                            }
                        }
                        if (price > 0)
                            if (isSelectSell || IsCollateralSelectSell)
                                val = CalculateHelper.ConvertToInt64(volume / 100 * calcAccountInfo.Begin_qty);
                    LogHelper.Logger.Debug("融资融券指令多账户期初可用比例计算,可用保证金" + calcAccountInfo.FreeMargin + "可用资金" + calcAccountInfo.BeginAmt + "订单可用数量" + calcAccountInfo.Begin_qty + "计算单价" + price + "交易方向" + traderdir + "方向" + calcAccountInfo.Direction + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + volume);
                    break; 
                //产品调整资产总资产
                case (int)EnumQtyType.QtyType_AssetAdjust:
                    // The base comes from GetNAVByQtyType for this quantity type. The volume
                    // percentage of that base is then divided by price.
                    double ajustnav = GetNAVByQtyType(calcAccountInfo, intqtytype);
                    LogHelper.Logger.Debug("融资融券指令产品调整资产比例计算,调整后资产" + ajustnav + "方向" + calcAccountInfo.Direction + "账户信息:" + calcAccountInfo.ToString() + "数量参数" + volume);
                    if (price > 0)
                        val = CalculateHelper.ConvertToInt64(volume / 100 * ajustnav / price);
                    break;
                case (int)EnumQtyType.QtyType_PerTime://分配下单，产品
                    // The shared volume is scaled by this account's ProductNAV over that of the
                    // first Accounts entry for the same product. No such entry, or a denominator
                    // under 0.000001, makes the ratio 0. The product-level qty and the price then
                    // go to DistributeProdQty, whose result becomes val.
                    double proRatio = account == null || account.ProductNAV < 0.000001 ? 0 :
                        calcAccountInfo.ProductNAV / account.ProductNAV;
                    qty = CalculateHelper.ConvertToInt64(volume * proRatio);
                    val = DistributeProdQty(calcAccountInfo, qty, price);
                    break;
                case (int)EnumQtyType.QtyType_PerTimeTotal://分配下单，产品总资产
                    proRatio = account == null || account.ProductNAV < 0.000001 ? 0 :
                        calcAccountInfo.ProductNAV / account.ProductNAV;
                    // Uses the same ratio, but volume is an amount in ten-thousands. Example:
                    // volume 10, ratio 0.5 and price 25 give 10 × 0.5 × 10000 / 25 = 2000 before
                    // DistributeProdQty.
                    qty = CalculateHelper.ConvertToInt64(volume * proRatio * 10000 / price);
                    val = DistributeProdQty(calcAccountInfo, qty, price);
                    break;
                default:
                    break;
            }
            // Records the raw quantity before the direction constraints below change it.
            LogHelper.Logger.Debug("融资融券指令账户信息为：" + calcAccountInfo.Product_Name + "-" + calcAccountInfo.AssetAccoName + "-" + calcAccountInfo.ExchGroupName + "证券代码为：" + CodeText + ",计算价格为：" + price + "，计算订单数量为：" + val + "，交易方向：" + traderdir + "，数量策略：" + intqtytype + "，分配策略：" + intallottype);
            #endregion
           
            // ab is the direction's upper bound in shares, derived from funds, free margin or
            // debt. It stays 0 when its computation is skipped, for example on a zero price or
            // with check_amt off for Kc and Jk, and it is still passed to MinCommandQtyDeal in
            // those directions.
            long ab = 0;
            #region 指令数量约束
            var product = DataToNoMap.Instance.GetProductInfoByNo(calcAccountInfo.Product_No);
            // Both flags are true when the product is unknown. Otherwise they follow the product's
            // checks against the operator's Busi_config_str. cmdCapit gates the caps in Kc, Jk and
            // Myhq, and cmdPosi gates the caps in Jq; the Kp and Jp caps ignore both flags.
            bool cmdCapit = true, cmdPosi = true;
            if (product != null)
            {
                var opr = OperatorManager.Instance.GetOperatorInfo();
                cmdCapit = product.CheckValidCommandCapit(opr.Busi_config_str);
                cmdPosi = product.CheckValidCommandPosi(opr.Busi_config_str);
            }
            switch (traderdir)
            {
                //开仓买入
                case (int)EnumTraderDir.Kp:
                    //取零
                    val = ZeroDeal(traderdir, val, price, minunit);
                    #region 交易方向开仓买入增加可用资金判断
                    //可用资金
                    #region 融资融券，当前可用资金=账户可用资金-Pre_Frozen_amt+Pre_UnFrozen_amt
                    if (price > 0)
                    {
                        // After ZeroDeal, Kp looks up the in-stock account record that matches
                        // asset account, product and exchange group. Available funds are
                        // AvailableCommand − Pre_Frozen_amt + Pre_UnFrozen_amt: 100,000 − 5,000 +
                        // 1,000 = 96,000, which at price 20 bounds ab at 4800. No matching record,
                        // non-positive funds or a zero price leave ab at 0, so any positive val is
                        // then over the bound.
                        var accountData = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().FirstOrDefault(o => o.AssetAccoNo == calcAccountInfo.AssetAccoNo && o.Product_No == calcAccountInfo.Product_No && o.Exch_group_No == calcAccountInfo.Exch_group_No);
                        if (accountData != null)
                        {
                            var tmpValue = accountData.AvailableCommand - accountData.Pre_Frozen_amt + accountData.Pre_UnFrozen_amt;
                            if (tmpValue > 0 && price != 0)
                                ab = CalculateHelper.ConvertToInt64(tmpValue / price);
                            else
                                ab = 0;
                        }
                    }
                    #endregion

                    // Over the bound, enable_false_type 1 (the default) scales ab by enable_ratio
                    // percent, which defaults to 100. Example: ab 4800 at ratio 90 gives 4320. Any
                    // other setting sets this account to 0.
                    if (val > ab)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                        {
                            var enableRatio = ConfigCenter.Instance.GetConfigDouble(configtype, "enable_ratio", 100);
                            val = CalculateHelper.ConvertToInt64(ab * enableRatio / 100);
                        }
                        else
                        {
                            val = 0;
                        }
                    }
                    #endregion
                    // Integer division rounds down to whole lots, so 4320 with minunit 100 becomes
                    // 4300.
                    val = val / minunit * minunit;
                    // ab is passed to MinCommandQtyDeal as the available bound, and the result is
                    // clamped at 0.
                    val = MinCommandQtyDeal(val, calcAccountInfo, ab);
                    if (val < 0)
                    {
                        val = 0;
                    }
                    break;
                // Jp caps val at Command_available_qty. With enable_false_type 1 it is cut down to
                // the available quantity. With any other setting it is cut only when the excess is
                // under one lot, and set to 0 when the excess is larger. Example: available 1050,
                // val 1100 and minunit 100 give an excess of 50, so val becomes 1050.
                case (int)EnumTraderDir.Jp:
                    //交易方向平仓增加可用数量判断
                    if (val > calcAccountInfo.Command_available_qty)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                        {
                            val = (long)calcAccountInfo.Command_available_qty;
                        }
                        else
                        {
                            if ((val - calcAccountInfo.Command_available_qty) < minunit)
                            {
                                val = (long)calcAccountInfo.Command_available_qty;
                            }
                            else
                            {
                                val = 0;
                            }
                        }
                    }

                    //判断持仓量，卖出持仓必须是100股的整倍数
                    int type = ConfigCenter.Instance.GetConfigInt(ConfigType.EXEC_SEND_NEW_ORDER_RANGE_RATIO, "sell_zero_deal", (int)SellZeroDealType.NotOperate);
                    // sell_zero_deal, default NotOperate, picks the lot rounding. Round goes to
                    // the nearest lot using Math.Round's default midpoint-to-even rule, so 250
                    // with minunit 100 becomes 200. After rounding, a val above the available
                    // quantity, or one leaving less than a lot behind, is replaced by the whole
                    // available quantity. Example: available 1050 and val 980 round to 1000, which
                    // leaves 50, so val becomes 1050.
                    if (type == (int)SellZeroDealType.Round)
                    {
                        //四舍五入过后，数量大于可用数量，强制全平
                        val = (long)Math.Round((double)val / minunit, 0) * minunit;
                        if (val - calcAccountInfo.Command_available_qty > 0.000001)
                        {
                            val = (long)calcAccountInfo.Command_available_qty;
                        }
                        else if (calcAccountInfo.Command_available_qty - val > 0.000001 && calcAccountInfo.Command_available_qty - val < minunit)
                        {
                            val = (long)calcAccountInfo.Command_available_qty;
                        }
                    }
                    //取余零数量等于全平零股，强制取整
                    else if (type == (int)SellZeroDealType.Up)
                    {
                        //进位过后，数量大于可用数量，强制全平
                        val = (long)Math.Ceiling((double)val / minunit) * minunit;
                        // Up rounds up to the next lot and then applies the same two corrections.
                        // Example: available 1050 and val 1010 round up to 1100, which is over
                        // 1050, so val becomes 1050.
                        if (val - calcAccountInfo.Command_available_qty > 0.000001)
                        {
                            val = (long)calcAccountInfo.Command_available_qty;
                        }
                        else if (calcAccountInfo.Command_available_qty - val > 0.000001 && calcAccountInfo.Command_available_qty - val < minunit)
                        {
                            val = (long)calcAccountInfo.Command_available_qty;
                        }
                    }
                    else
                    {
                        // Any other setting rounds down to whole lots, which can leave the odd
                        // shares of a holding unsold.
                        val = val / minunit * minunit;
                    }

                    // For Jp the available quantity, not ab, is the bound given to
                    // MinCommandQtyDeal.
                    val = MinCommandQtyDeal(val, calcAccountInfo, calcAccountInfo.Command_available_qty);
                    if (val < 0)
                        val = 0;
                    break;
                //卖出
                case (int)EnumTraderDir.Kc:
                case (int)EnumTraderDir.Jk:
                    // check_amt (default true) turns on the free-margin bound, FreeMargin /
                    // MarginLevelValue / price. Example: 100,000 / 1.25 / 20 gives 4000. The cap
                    // applies only while cmdCapit is true; with check_amt off, ab stays 0.
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "check_amt", true))
                    {
                        //卖出开仓增加保证金判断
                        if (price > 0)
                        {
                            ab = CalculateHelper.ConvertToInt64(calcAccountInfo.FreeMargin / MarginLevelValue(calcAccountInfo) / price);
                        }

                        if (val > ab && cmdCapit)
                        {
                            if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                            {
                                var enableRatio = ConfigCenter.Instance.GetConfigDouble(configtype, "enable_ratio", 100);
                                val = CalculateHelper.ConvertToInt64(ab * enableRatio / 100);
                            }
                            else
                            {
                                val = 0;
                            }
                        }
                    }
                    // Rounds down to whole lots, then passes the margin bound ab to
                    // MinCommandQtyDeal.
                    val = val / minunit * minunit;
                    val = MinCommandQtyDeal(val, calcAccountInfo, ab);
                    if (val < 0)
                        val = 0;
                    break;
                //还券
                case (int)EnumTraderDir.Jq:
                    // Uses the same cap as Jp, but applies it only while cmdPosi is true.
                    if (val > calcAccountInfo.Command_available_qty && cmdPosi)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                        {
                            val = (long)calcAccountInfo.Command_available_qty;
                        }
                        else
                        {
                            if ((val - calcAccountInfo.Command_available_qty) < minunit)
                            {
                                val = (long)calcAccountInfo.Command_available_qty;
                            }
                            else
                            {
                                val = 0;
                            }
                        }
                    }
                    //科创板不支持零碎股的交易
                    if (SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode))
                    {
                        //配置类型，1 2 3
                        int enableType = ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1);
                        // This applies to STAR Market codes and compares against the contract's
                        // MinQty. When both the available quantity and val are under MinQty,
                        // Restrict and Reset round the available quantity down to lots, and any
                        // other setting gives 0.
                        if ((calcAccountInfo.Command_available_qty < SelectedContractCode.MinQty) && (val < SelectedContractCode.MinQty))//可用数量小于最小数量，数量小于最小数量
                        {
                            if (enableType == (int)EnableType.Restrict || enableType == (int)EnableType.Reset)
                            {
                                //限制和自动调整：向下取整
                                val = (long)calcAccountInfo.Command_available_qty / minunit * minunit;
                            }
                            else
                            {
                                //不支持：数量清零
                                val = 0;
                            }

                        }
                        else if ((calcAccountInfo.Command_available_qty >= SelectedContractCode.MinQty) && (val < SelectedContractCode.MinQty))//可用数量大于最小数量，数量小于最小数量
                        {
                            // When enough is available but val is under MinQty, Restrict rounds to
                            // the nearest multiple of MinQty: with MinQty 200, a val of 150
                            // becomes 200 and a val of 80 becomes 0. Reset raises val to MinQty,
                            // and any other setting gives 0.
                            if (enableType == (int)EnableType.Restrict)
                            {
                                //限制
                                val = (long)(Math.Round((val * 1.0) / SelectedContractCode.MinQty, 0) * SelectedContractCode.MinQty);
                            }
                            else if (enableType == (int)EnableType.Reset)
                            {
                                //自动调整：最小数量
                                val = Convert.ToInt64(SelectedContractCode.MinQty);
                            }
                            else
                            {
                                //不支持
                                val = 0;
                            }
                        }
                        else
                        {
                            //数量取整
                            val = val / minunit * minunit;
                        }
                    }
                    //剩余取零点于可用不能取零碎股
                    if (val % minunit != calcAccountInfo.Command_available_qty % minunit)
                    {
                        // When val's odd part differs from the available quantity's odd part, val
                        // is aligned to lots. It rounds down if the next lot would exceed the
                        // available quantity and cmdPosi holds, rounds up for a nonzero
                        // QtyType_Debt quantity, and rounds down otherwise. Example: with 1050
                        // available, val 1030 becomes 1000. With 5000 available under Debt, val
                        // 1030 becomes 1100. When the odd parts match, as with val 1050 and 1050
                        // available, val is left alone so the whole holding can be returned.
                        if ((val / minunit * minunit + minunit) > calcAccountInfo.Command_available_qty && cmdPosi)
                        {
                            val = (val / minunit * minunit);
                        }
                        else if (val != 0 && intqtytype == (int)EnumQtyType.QtyType_Debt)
                        {
                            val = (val / minunit * minunit + minunit);
                        }
                        else
                        {
                            val = (val / minunit * minunit);
                        }

                    }

                    // For Jq the available quantity is the bound given to MinCommandQtyDeal.
                    val = MinCommandQtyDeal(val, calcAccountInfo, calcAccountInfo.Command_available_qty);
                    if (val < 0)
                        val = 0;
                    break;
                //买券还券
                case (int)EnumTraderDir.Myhq:
                    if (price > 0)
                    {
                        // The Myhq bound is funds divided by price, capped at MarginDebt when
                        // funds cover more than the debt. A debt that is not on a lot boundary is
                        // then rounded up to a whole lot so the last odd shares can be bought.
                        // Example: MarginDebt 1050 with minunit 100 makes ab 1100.
                        ab = CalculateHelper.ConvertToInt64(calcAccountInfo.AvailableCommand / price);
                        if (ab > calcAccountInfo.MarginDebt)
                        {
                            ab = (long)calcAccountInfo.MarginDebt;
                            //送券、买券的数量小于最小数量时
                            if (calcAccountInfo.MarginDebt % minunit > 0)
                            {
                                ab = (int)(calcAccountInfo.MarginDebt / minunit) * minunit + minunit;
                            }
                        }
                    }
                    // Uses the same check_amt, cmdCapit and enable_false_type handling as Kc and
                    // Jk, here against the debt-limited bound.
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "check_amt", true))
                    {
                        if (val > ab && cmdCapit)
                        {
                            if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                            {
                                double enableRatio = ConfigCenter.Instance.GetConfigDouble(configtype, "enable_ratio", 100);
                                val = CalculateHelper.ConvertToInt64(ab * enableRatio / 100);
                            }
                            else
                            {
                                val = 0;
                            }
                        }
                    }

                    // Rounds down to whole lots. An unscaled bound of 1100 stays 1100, but a bound
                    // scaled by enable_ratio to 990 becomes 900.
                    val = val / minunit * minunit;
                    val = MinCommandQtyDeal(val, calcAccountInfo, ab);
                    if (val < 0)
                        val = 0;
                    break;
                default:
                    break;
            }

            #endregion
            // Every path that reaches here stores the working price as OrderPrice.
            // LimitActualPrice is set only when the price was derived from LastPrice, so an
            // entered limit price leaves it unchanged; the early returns above set neither field.
            calcAccountInfo.OrderPrice = price;
            if (Price < 0.00001)
            {
                calcAccountInfo.LimitActualPrice = price;
            }
            return val;
        }
    }
}
