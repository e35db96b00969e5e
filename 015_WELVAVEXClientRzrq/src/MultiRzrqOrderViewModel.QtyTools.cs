/*
 * Sizes margin-trading orders per account and keeps the totals the order panel shows.
 * DistributeProdQty splits a total order quantity among the trade-group and asset-account pairs of
 * one product, using the chosen allotment type. ZeroDeal then rounds a quantity to whole lots and,
 * for collateral buys, raises it to a configured minimum amount.
 * Binding_Accounts2StockPositionInfosEx sets each account's direction from the panel flags and
 * totals the selected accounts. SetParameter turns the same flags, plus the quantity and allotment
 * types, into the codes intqtytype, intallottype and traderdir.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Controls;
using WELVAVEX.Client.Commom.Controls.KeyBoard;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TradeBase;
using Direction = WELVAVEX.Client.Commom.Enums.Direction;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqOrderViewModel : TradeBaseViewModel, IQuotaCallBack
    {
        /// <summary>
        /// 按分配方式计算
        /// </summary>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        /// <param name="orderQty"></param>
        /// <param name="calcPrice"></param>
        /// <returns></returns>
        public long DistributeProdQty(AccountItem account, CalcParam calcParam, long orderQty, double calcPrice)
        {
            // A null account gets nothing, and zero is returned before calcParam is read.
            if (account == null)
                return 0;

            // The quantity starts as the full order, so an allotment type of 0 (no AllotTypeInfo)
            // or any value outside 1 to 5 gives this account the whole orderQty.
            double splitQty = orderQty;
            var innerAllotType = calcParam.AllotTypeInfo == null ? 0 : calcParam.AllotTypeInfo.Qty_type;

            //计算出字典  //（交易组+账户）
            var accountsDict = calcParam.accounts
                .Where(p => p.PdNo == account.PdNo)
                .GroupBy(p => new { p.ExchGroupNo, p.AssetAccoNo });

            // Each case divides among the groups of accounts that share this account's product
            // number, with one group per trade-group and asset-account pair. Weight and NAV sums
            // take only the first account of each group, while position and starting-fund sums add
            // every account in the group.
            switch (innerAllotType)
            {
                //平均数量
                case 1:
                    // orderQty is a long and Count() an int, so this is integer division before
                    // the result is stored as a double: 1000 over 3 groups gives 333.
                    splitQty = orderQty / accountsDict.Count();
                    break;
                //按权重比例
                case 2:
                    //按权重比例下单
                    double totalWeightRatio = accountsDict.Sum(p => p.First().WeightRatio);
                    // Weight share: with orderQty 1000, this account's WeightRatio 2 and a group
                    // total of 5, the share is 1000 * 2 / 5 = 400.
                    splitQty = orderQty * account.WeightRatio / totalWeightRatio;
                    break;
                //按当前产品净值比例
                case 3:
                    //当前产品的总资产
                    double nav = accountsDict.Sum(p => p.First().Nav);
                    // NAV share follows the same pattern: the account's Nav over the summed Nav of
                    // the groups.
                    splitQty = orderQty * account.Nav / nav;
                    break;
                //持仓比例
                case 4:
                    var StockPositionInfo = account.StockPositionInfo;
                    if (StockPositionInfo == null)
                        return 0;

                    //取出符合条件的交易组账户
                    double totalStockPosiQty = accountsDict.Sum(p => p.Sum(o => o.StockPositionInfo != null ? o.StockPositionInfo.CurrentQty : 0));
                    // A total position at or below 1e-05 counts as none and returns 0, which also
                    // keeps the next division off zero.
                    if (totalStockPosiQty <= 1e-05)
                    {
                        return 0;
                    }

                    double positionQty = account.StockPositionInfo != null ? account.StockPositionInfo.CurrentQty : 0;
                    // Example: positions of 300 and 700 with orderQty 1000 give the account
                    // holding 300 a share of 1000 * 300 / 1000 = 300.
                    splitQty = orderQty * positionQty / totalStockPosiQty;
                    break;
                //增量比例（买：净值 卖：原始持仓）
                case 5:
                    // Incremental allotment splits buys by starting funds (AccountInfo.BeginAmt)
                    // and every other direction by starting position (BeginQty).
                    if (calcParam.Dir == Direction.BUY)
                    {
                        //买：净值
                        double totalAmt = accountsDict.Sum(p => p.Sum(o => o.AccountInfo.BeginAmt));
                        // A zero total starting funds returns 0 instead of dividing by zero.
                        if (totalAmt <= 1e-05)
                        {
                            return 0;
                        }
                        double BeginAmt = account.AccountInfo.BeginAmt;
                        splitQty = orderQty * BeginAmt / totalAmt;
                    }
                    else
                    {
                        //卖：原始持仓
                        StockPositionInfo = account.StockPositionInfo;
                        if (StockPositionInfo == null)
                            return 0;
                        double totalBeginPosiQty = accountsDict.Sum(p => p.Sum(o => o.StockPositionInfo != null ? o.StockPositionInfo.BeginQty : 0));
                        if (totalBeginPosiQty <= 1e-05)
                        {
                            return 0;
                        }

                        var BeginQty = account.StockPositionInfo != null ? account.StockPositionInfo.BeginQty : 0;
                        splitQty = orderQty * BeginQty / totalBeginPosiQty;
                    }
                    break;
            }

            // The cast truncates toward zero, so a share of 333.6 becomes 333; leftover shares are
            // not passed on to any account.
            long ret = (long)splitQty;

            return ret;
        }

        //零股交易 处理
        private long ZeroDeal(int traderdir, long unitQty, double calcPrice, int minUnit)
        {
            //须数量大于0并且计算价大于0
            if (unitQty > 0 && traderdir == 1 && calcPrice > 0)
            {
                //原数量
                long bef = unitQty;
                // Only traderdir 1 with a positive quantity and price reaches here. buy_zero_deal
                // 1 rounds to the nearest lot, 2 rounds up, and any other value rounds down. With
                // unitQty 250 and minUnit 100, Math.Round uses banker's rounding, so 2.5 becomes 2
                // and the result is 200; Ceiling gives 300 and truncation gives 200.
                int nZero = ConfigCenter.Instance.GetConfigInt(GlobalConstant.CONFIG_XTXS, "buy_zero_deal", 0);
                if (nZero == 1)
                {
                    //零股四舍五入
                    unitQty = (long)Math.Round(((double)unitQty / (double)minUnit), 0) * minUnit;
                }
                else if (nZero == 2)
                {
                    //零股自动进位
                    unitQty = (long)Math.Ceiling(((double)unitQty / (double)minUnit)) * minUnit;
                }
                else
                {
                    //零股自动舍去
                    unitQty = (unitQty / minUnit) * minUnit;
                }
                LogHelper.Logger.Debug("融资融券零股处理:" + bef + "," + unitQty);
                //计算金额,免五
                double minornamt = ConfigCenter.Instance.GetConfigDouble(GlobalConstant.CONFIG_PZHJ, "min_order_amt", 0);
                // After rounding, the order value quantity × price is checked against
                // min_order_amt. When that setting is 0, no value falls below it and the quantity
                // is left as rounded.
                if (Math.Abs(unitQty * calcPrice) < minornamt)
                {
                    //小于最小委托金额,自动进1
                    unitQty = (CalculateHelper.ConvertToInt64(minornamt / calcPrice) + minunit);
                    LogHelper.Logger.Debug("融资融券存在计算金额小于最小委托金额:" + unitQty + "," + Math.Abs(unitQty * calcPrice) + "," + minornamt);
                }
            }
            else if (unitQty > 0 && traderdir == 2 && calcPrice > 0)
            {
                //原数量
                long bef = unitQty;
                // The sell side (traderdir 2) reads sell_zero_deal with the same codes but has no
                // minimum-amount step.
                int nZero = ConfigCenter.Instance.GetConfigInt(GlobalConstant.CONFIG_XTXS, "sell_zero_deal", 0);
                if (nZero == 1 || nZero == 2)
                {
                    unitQty = nZero == 1 ? (long)Math.Round(((double)unitQty / (double)minUnit), 0) * minUnit : (long)Math.Ceiling(((double)unitQty / (double)minUnit)) * minUnit;
                }
                else
                {

                    unitQty = (unitQty / minUnit) * minUnit;
                }
                LogHelper.Logger.Debug("融资融券零股处理:" + bef + "," + unitQty);
            }
            // Any other traderdir, such as 5 to 8, or a non-positive quantity or price, returns
            // unitQty unchanged.
            return unitQty;
        }

        #region 下单
        /// <summary>
        /// Both the product's and the current operator's configuration strings must hold '1' at
        /// position 47. Any exception, such as a missing product or a string shorter than 48
        /// characters, gives false.
        /// </summary>
        private bool IsNeedCheckDebt(int pd_no)
        {
            try
            {
                var product = DataToNoMap.Instance.GetProductInfoByNo(pd_no);
                var o = product.busi_config_str[47] == '1';
                var ope = OperatorManager.Instance.GetOperatorInfo();
                var i = ope.Busi_config_str[47] == '1';//'配置了剩余融资额校验'
                return o && i;
            }
            catch
            {

            }
            return false;
        }

        private bool IsNeedCheckAvailF(int pd_no)
        {
            try
            {
                var product = DataToNoMap.Instance.GetProductInfoByNo(pd_no);
                // The index read is the enum value itself. A null product makes o null, which
                // never equals the enum value, and an out-of-range index is caught and returns
                // false.
                var o = product?.busi_config_str[(int)rzrq_available_finance_type.RZRQ_AVAILABLE_FINANCE_TYPE_USE]; 
                return (int?)o == (int)rzrq_available_finance_type.RZRQ_AVAILABLE_FINANCE_TYPE_USE;
            }
            catch
            {

            }
            return false;
        }

        #endregion


        //统计汇总
        private void Binding_Accounts2StockPositionInfosEx(List<AccountItem> newAccounts)
        {
            //股票数量
            double totalCurrentHoldQty = 0;
            //原始持仓
            double totalBeginHoldQty = 0;
            //账户净值
            double nav = 0;
            //权重比例
            double weight = 0;
            //原始资金
            double beginAmt = 0;
            //账户可用数量
            double availableQty = 0;

            //账户保证金
            double availableMargin = 0;
            //账户数量
            int accountCount = 0;

            // A null list leaves every total at zero, and those zeros are still written to the
            // properties below.
            if (newAccounts != null)
            {
                foreach (AccountItem model in newAccounts)
                {
                    // Direction is set on every account, selected or not. Collateral buy and sell
                    // take precedence; in the margin panel a non-buy becomes direct repayment when
                    // IsSpecial is set, otherwise sell-to-repay. In the normal panel a special buy
                    // becomes LOANSTOCK and a non-buy is SELL.
                    if (IsCollateralSelectBuy)
                    {
                        model.Direction = Direction.BUY;
                    }
                    else if (IsCollateralSelectSell)
                    {
                        model.Direction = Direction.SELL;
                    }
                    else //融资融券下单区域
                    {
                        if (IsRZRQChecked)
                        {
                            model.Direction = IsSelectBuy ? Direction.MARGINBUY : IsSpecial ? Direction.R_DIRECT_REPAYMENT : Direction.SQUARE_REPAYMENT;
                        }
                        else
                        {
                            //普通下单区域 买入 卖出
                            model.Direction = IsSelectBuy ? IsSpecial ? Direction.LOANSTOCK : Direction.BUY : Direction.SELL;
                        }
                    }
                    // Only selected accounts add to the totals, so TotalAccountCount is the number
                    // of selected accounts rather than the list length.
                    if (model.IsSelect)
                    {
                        totalCurrentHoldQty += model.StockPositionInfo.CurrentQty;
                        totalBeginHoldQty += model.StockPositionInfo.BeginQty;
                        nav += model.AccountInfo.NAV;
                        weight += model.WeightRatio;
                        beginAmt += model.AccountInfo.BeginAmt;
                        availableQty += model.StockPositionInfo.OrderAvailableQty;
                        availableMargin += model.FreeMargin;
                        accountCount++;
                    }
                }
            }

            TotalCurrentHoldQty = totalCurrentHoldQty;
            TotalBeginHoldQty = totalBeginHoldQty;
            TotalNAV = nav;
            TotalWeightRatio = weight;
            TotalBeginAmt = beginAmt;
            TotalAvailableQty = availableQty;
            TotalAvailableMargin = availableMargin;
            TotalAccountCount = accountCount;
        }

        private void SetParameter()
        {
            if (QtyTypeInfo == null)
            {
                return;
            }
            // The quantity type is recorded first, so it changes even when a later early return
            // skips the allotment type and the direction.
            intqtytype = QtyTypeInfo.Qty_type;
            // Quantity types 1, 2 and 14 need an allotment method. If none is chosen, the method
            // returns here and traderdir keeps its previous value.
            if (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2 || QtyTypeInfo.Qty_type == 14)
            {
                //如果选择了持仓比例或者增量比例或者通配符,那么按它的分配方式来设置intallottype
                if (AllotTypeInfo == null)
                {
                    return;
                }
                intallottype = AllotTypeInfo.Qty_type;
            }


            //设置交易方向
            if (IsCollateralSelectBuy)
            {
                // Direction codes are 1 for collateral buy, 2 for collateral sell, 5 or 6 for
                // margin buy or non-buy, and 8 or 7 for normal buy or sell. ZeroDeal adjusts only
                // codes 1 and 2.
                traderdir = 1;
            }
            else if (IsCollateralSelectSell)
            {
                traderdir = 2;
            }
            else if (IsRZRQChecked)
            {
                traderdir = IsSelectBuy ? 5 : 6;
            }
            else
            {
                traderdir = IsSelectBuy ? 8 : 7;
            }
        }

        //设置数量类型
        public void SetQuickQtyType(int qtyType)
        {
            if (QtyTypeInfos != null)
            {
                // With no list loaded or no matching type, QtyTypeInfo keeps its current value.
                OrderQtyTypeInfo rs = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == qtyType);
                if (rs != null)
                {
                    QtyTypeInfo = rs;
                }
            }
        }
    }
}
