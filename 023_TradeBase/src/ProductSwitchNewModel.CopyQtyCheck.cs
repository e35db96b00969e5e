/*
 * Risk-checks the share quantities of one product's rebalance. CopyQtyCheck first checks the sell
 * side against summed position quantities, or recomputes sells when the product's position
 * permission check fails. It then compares buy amounts against fund figures from GetPdAvaliable,
 * split between exchange numbers 3 and 4 and all other exchanges. It ends by handing the buy side
 * to CheckBuyQty. GetStockPdAvaliable builds similar fund figures for one buy item. ResetQty
 * zeroes positive quantities according to the account dimension's quantity type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using Microsoft.Practices.Prism.PubSubEvents;
using TradeBase.BaseInfo;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.Model;
using DC = WELVAVEX.Client.DataCenter.DC;


namespace TradeBase
{
    /// <summary>
    /// 对产品调仓份数进行风控判断
    /// </summary>
    public partial class ProductSwitchNewModel
    {
        /// <summary>
        /// Returns 0 when a sell needs more than the available position, 1 when buy funds fall
        /// short, and 2 after buy quantities are checked. SubItems must be non-empty, because the
        /// product is read from the first sub item and applied to every sub item.
        /// </summary>
        public int CopyQtyCheck(ProductSwitchNewPosiInfo item, ProductSwitchNewParam param)
        {

            var start = item.SubItems.FirstOrDefault();
            // A null product skips both permission checks below, so both flags stay true.
            ProductData productInfo = DC.AccountDC.Ins.Prodc.FastFindFirst(start.AccountInfo.Product_No);
            //当有禁止下单/持仓的账户时，直接置零
            bool flg = true;
            if (productInfo != null)
            {
                // The result depends on the current operator's business configuration string.
                flg = productInfo.CheckValidCommandPosi(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
            }
            // Sell-side items are those whose net quantity CalcQty + CalcQtyBefore is zero or
            // below. The query is deferred and is evaluated by the loop that follows.
            var subItems = item.SubItems.Where(p => p.CalcQty + p.CalcQtyBefore <= 0);
            if (flg)
            {
                if (param.Dir == Direction.TARGET)
                {
                    // In TARGET direction only CalcQty counts, and CalcQtyBefore is ignored.
                    subItems = item.SubItems.Where(p => p.CalcQty <= 0);
                }
                //sell item状态放在前面
                foreach (var subItem in subItems)
                {
                    // Position quantities are summed over every position with the same code, the
                    // same product and InvestType 1, across all accounts of that product.
                    double availableQty =
                        DC.PosiDC.Ins.StockPosi.AllData().Where(o =>o.codeNo == subItem.Stock_Code_No && o.Account.Product.No == subItem.AccountInfo.Product_No && o.InvestType==1)
                            .Sum(p => p.CommAvailableQty);
                    //要处理的卖数量
                    double resolveQty = Math.Abs(subItem.CalcQty + subItem.CalcQtyBefore);
                    if (param.Dir == Direction.TARGET)
                    {
                        resolveQty = Math.Abs(subItem.CalcQty);
                    }
                    if (resolveQty > availableQty)
                    {
                            // The method exits at the first failing item. Items already passed to
                            // CheckSellQty keep its changes, and later items are not checked.
                            return 0;
                    }
                    // CheckSellQty runs only for items whose quantity fits the available position.
                    CheckSellQty(subItem, param);
                }
            }
            else
            {
                foreach (var subItem in subItems)
                {
                    CodeData info = DC.CodeDC.Ins.FastFindFirst(subItem.Stock_Code_No);
                    // When the code is not found, a minimum unit of 100 is used.
                    int minunit = info != null ? info.CodeInfo.MinUnit : 100;
                    double qty = subItem.CalcQty + subItem.CalcQtyBefore;
                    // Casting to long truncates toward zero, so -250.7 becomes -250 before
                    // SellZeroDeal. The result is negated and written to both Qty and CalcQty.
                    // This branch never returns 0.
                    subItem.Qty = subItem.CalcQty = SellZeroDeal((long)qty, minunit, 0) * -1;
                }
            }
            //允许的条件下，超出可下最大客户权益
            bool eanbleExDownMoney = true;
            if (productInfo != null)
            {
                // When this check fails, eanbleExDownMoney is false, so neither funds check below
                // can fail and the method goes on to buy handling.
                eanbleExDownMoney = productInfo.CheckValidCommandCapitl(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
            }
            double stkH = 0.0;
            double otherH = 0.0;
            double stkHOld = 0.0;
            double otherHOld = 0.0;
            bool isStkHOk = true;
            bool isOtherHOk = true;
            // Buy amount is CalcPrice * CalcQty summed over BUY items. This line sums items
            // outside exchanges 3 and 4, and the next line sums items on them.
            double resultCalcAmt = item.SubItems.Where(p => p.Exchange_No !=3 && p.Exchange_No != 4 && p.Dir == Direction.BUY).Sum(o => o.CalcPrice * o.CalcQty);
            double result2CalcAmt = item.SubItems.Where(p => (p.Exchange_No == 3 || p.Exchange_No == 4) && p.Dir == Direction.BUY).Sum(o => o.CalcPrice * o.CalcQty);
            // The outputs map to stkH = AStockAvaliable, otherH = HKStockAvaliable, otherHOld =
            // MarginAvailable and stkHOld = ExceptHKAvaliable. Passing null for notBasketInfo
            // makes that method's notBasketInfo sums zero.
            GetPdAvaliable(item.SubItems, param, ref stkH, ref otherH,ref otherHOld,null,ref stkHOld);
            // A shortfall on the figure that excludes exchanges 3 and 4 is taken from otherH. For
            // example, stkHOld 1000 and resultCalcAmt 1500 lower otherH by 500.
            if (stkHOld - resultCalcAmt < 0)
            {
                otherH += stkHOld - resultCalcAmt;
            }
            if (stkH < resultCalcAmt & eanbleExDownMoney)
            {
                isStkHOk = false;
            }
            if (otherH < result2CalcAmt & eanbleExDownMoney)
            {
                isOtherHOk = false;
            }
            // Returning 1 leaves the buy quantities unchanged.
            if (!isStkHOk || !isOtherHOk)
            {
                return 1;
            }
            // Items whose net quantity is exactly zero appear in both the sell and buy lists.
            var subItems2 = item.SubItems.Where(p => (p.CalcQty + p.CalcQtyBefore >= 0)).ToList();
            if (param.Dir == Direction.TARGET)
            {
                subItems2 = item.SubItems.Where(p => (p.CalcQty >= 0)).ToList();
            }
            // Buy quantities are checked only after both funds checks pass.
            CheckBuyQty(subItems2, param);
            return 2;
        }

        

        /// <summary>
        /// Fund figures are taken from visible stock accounts of the buy item's product with asset
        /// account type 1 or 5. They are then raised by diff balances and sell proceeds, or lowered
        /// by BuyList amounts. MarginAvailable is assigned only when IsAddFreeMargin is set.
        /// </summary>
        private void GetStockPdAvaliable(ObservableCollection<ProductSwitchNewPosiInfo> sellItems, ProductSwitchNewParam param, ref double AStockAvaliable, ref double HKStockAvaliable, ref double MarginAvailable,ProductSwitchNewPosiInfo buyItem)
        {
             //同结算帐户是否有其它股票账户

            var otherStockAcc=DC.AccountDC.Ins.AllStockAccount().Where(p => p.Product.No == buyItem.AccountInfo.Product_No && p.IsShow && (p.AssetAccount.Type == 1 || p.AssetAccount.Type == 5));


            // Each figure sums a different capital field over the same set of accounts.
            HKStockAvaliable = otherStockAcc.Sum(p => p.Capital.HkAvailableCommand);
            AStockAvaliable = otherStockAcc.Sum(p => p.Capital.AvailableCommand);
            if (param.IsAddFreeMargin)
            {
                //添加融资可用
                MarginAvailable = otherStockAcc.Where(o => o.AssetAccount.Type == 5).Sum(p => p.Capital.MarginAvailableCommand);
                AStockAvaliable = AStockAvaliable + MarginAvailable;
            }
            #region
            if (param.IsAddDiffBalance)
            {
            
                double subSum = 0; //产品赎回处理资金
                double subSumA= 0; //产品赎回处理资金
                if(sellItems!=null && sellItems.Count()!=0)
                {
                    // Sell proceeds are priced with ActulQty, not CalcQty, and only sell items of
                    // the same product count.
                    subSum = sellItems.Where(p => p.AccountInfo.Product_No == buyItem.AccountInfo.Product_No && (p.Exchange_No == 3 || p.Exchange_No == 4)).Sum(o => o.CalcPrice*o.ActulQty);
                    subSumA = sellItems.Where(p => p.AccountInfo.Product_No == buyItem.AccountInfo.Product_No && p.Exchange_No != 3 && p.Exchange_No != 4).Sum(o => o.CalcPrice * o.ActulQty);
                }

                double resultSum = 0; //产品申购处理资金  depend
                double resultSumA = 0; //产品申购处理资金  depend
                if(param.DiffList!=null&&param.DiffList.Count()!=0)
                {
                    // The lookup is keyed by the buy item's AccountInfo and is skipped when the
                    // list is null or empty, so the amount stays 0.
                    param.DiffList.TryGetValue(buyItem.AccountInfo, out resultSumA);
                }
                if (param.HKDiffList != null && param.HKDiffList.Count() != 0)
                {
                    param.HKDiffList.TryGetValue(buyItem.AccountInfo, out resultSum);
                }


                // The exchange-3/4 figure gets all four amounts, but the other figure gets only
                // the non-3/4 ones. For example, 100, 200, 50 and 30 add 380 and 230.
                HKStockAvaliable = HKStockAvaliable + (resultSum  + resultSumA + subSum + subSumA);
                AStockAvaliable = AStockAvaliable + (resultSumA + subSumA);
            }
            else
            {
                // BuyList amounts of the same product are subtracted. For example, 500 on
                // exchanges 3/4 and 300 elsewhere lower the first figure by 800 and the other by
                // 300.
                double subUseSum = param.BuyList.Where(p => p.AccountInfo.Product_No == buyItem.AccountInfo.Product_No && (p.Exchange_No == 3 || p.Exchange_No == 4)).Sum(o => o.Abs_Amt_RMB);
                double subUseSumA = param.BuyList.Where(p => p.AccountInfo.Product_No == buyItem.AccountInfo.Product_No && p.Exchange_No != 3 && p.Exchange_No != 4).Sum(o => o.Abs_Amt_RMB);
                HKStockAvaliable = HKStockAvaliable - (subUseSum + subUseSumA);
                AStockAvaliable = AStockAvaliable - subUseSumA;
            }
            #endregion
        }


        /// <summary>
        /// Accounts are split by whether their HoldCodeList has an entry on exchange 3 or 4 with
        /// Status "1". HKStockAvaliable sums HkAvailableCommand over accounts that have such an
        /// entry. ExceptHKAvaliable sums AvailableCommand over those that do not. AStockAvaliable
        /// sums AvailableCommand over all of them.
        /// </summary>
        private void GetPdAvaliable(ObservableCollection<ProductSwitchNewPosiInfo> subItems, ProductSwitchNewParam param, ref double AStockAvaliable, ref double HKStockAvaliable, ref double MarginAvailable,ProductSwitchNewPosiInfo notBasketInfo, ref double ExceptHKAvaliable)
        {
            var subInfo = subItems.FirstOrDefault();
            //同结算帐户是否有其它股票账户
            var otherStockAcc =
                DC.AccountDC.Ins.AllStockAccount()
                    .Where(
                        p =>
                            p.Product.No == subInfo.AccountInfo.Product_No && p.IsShow &&
                            (p.AssetAccount.Type == 1 ||
                             p.AssetAccount.Type == 5));

            HKStockAvaliable =  otherStockAcc.Where(p=>p.AssetAccount.HoldCodeList.FirstOrDefault(m =>(m.ExchNo == 3 ||m.ExchNo==4) && m.Status == "1")!=null).Sum(p => p.Capital.HkAvailableCommand);
            AStockAvaliable = otherStockAcc.Sum(p => p.Capital.AvailableCommand);
            ExceptHKAvaliable = otherStockAcc.Where(p => p.AssetAccount.HoldCodeList.FirstOrDefault(m => (m.ExchNo == 3 || m.ExchNo == 4) && m.Status == "1") == null).Sum(p => p.Capital.AvailableCommand);
            if (param.IsAddFreeMargin)
            {
                //添加融资可用
                MarginAvailable =
                    otherStockAcc.Where(o => o.AssetAccount.Type == 5)
                        .Sum(p => p.Capital.MarginAvailableCommand);
                // Margin is added to the A figure and the except figure, but not to the
                // exchange-3/4 figure.
                AStockAvaliable = AStockAvaliable + MarginAvailable;
                ExceptHKAvaliable = ExceptHKAvaliable + MarginAvailable;
            }
            #region
            if (param.IsAddDiffBalance)
            {

                double subSum = 0;
                double subSumA = 0;
                // Only sell items (CalcQty < 0) of notBasketInfo count, priced with ActulQty.
                if (notBasketInfo != null && notBasketInfo.SubItems!=null &&notBasketInfo.SubItems.Count()!=0)
                {
                    subSum =
                        notBasketInfo.SubItems.Where(
                            p =>
                                p.CalcQty < 0 && (p.Exchange_No == 3 || p.Exchange_No == 4)).Sum(o => o.CalcPrice*o.ActulQty);
                     subSumA =
                        notBasketInfo.SubItems.Where(
                            p =>
                                p.CalcQty < 0 && p.Exchange_No != 3 && p.Exchange_No != 4).Sum(o => o.CalcPrice*o.ActulQty);
                }
                double addSB = subItems.Where(p => p.CalcQty < 0 && (p.Exchange_No == 3 || p.Exchange_No == 4))
                      .Sum(o => o.CalcPrice * o.ActulQty); //产品赎回处理资金
                double addSBA = subItems.Where(p => p.CalcQty < 0 && p.Exchange_No != 3 && p.Exchange_No != 4).Sum(o => o.CalcPrice * o.ActulQty); //产品赎回处理资金

                double resultSum = 0;
                double resultSumA = 0;
                if (param.DiffList != null && param.DiffList.Count() != 0)
                {
                    param.DiffList.TryGetValue(subItems.FirstOrDefault().AccountInfo, out resultSumA);
                }
                if (param.HKDiffList != null && param.HKDiffList.Count() != 0)
                {
                    param.HKDiffList.TryGetValue(subItems.FirstOrDefault().AccountInfo, out resultSum);
                }
                bool exsitBNNum = false;

                // The flag needs notBasketInfo to be non-null, so a null from CopyQtyCheck always
                // leads to the diff-balance branch.
                exsitBNNum = notBasketInfo != null && (notBasketInfo.SubItems.Where(p => p.CalcQty < 0).Count() != 0 || subItems.Where(p => p.CalcQty < 0).Count() != 0);
                if (param.Dir == Direction.TARGET && exsitBNNum)
                {
                    HKStockAvaliable = HKStockAvaliable + (addSB + addSBA);
                    AStockAvaliable = AStockAvaliable + addSBA;
                    ExceptHKAvaliable = ExceptHKAvaliable + addSBA;
                    HKStockAvaliable = HKStockAvaliable + (subSum + subSumA);
                    AStockAvaliable = AStockAvaliable + subSumA;
                    ExceptHKAvaliable = ExceptHKAvaliable + subSumA;
                }
                else
                {
                    // The A diff balance is left out of the exchange-3/4 figure when adding it
                    // would make the except figure negative. For example, 100 + (-300) = -200, so
                    // only resultSum is added, and the except figure becomes -200.
                    if ((ExceptHKAvaliable+resultSumA)<0)
                    {
                        HKStockAvaliable = HKStockAvaliable + resultSum;
                    }
                    else
                    {
                        HKStockAvaliable = HKStockAvaliable + (resultSum+resultSumA);
                    }  
                    ExceptHKAvaliable = ExceptHKAvaliable + resultSumA;
                }
            }
            else
            {
                // Items with a positive CalcQtyBefore are priced at CalcPrice and subtracted. The
                // exchange-3/4 figure loses both sums, and the other two figures lose only the
                // non-3/4 sum.
                double subHKUseSum = subItems.Where(p => p.CalcQtyBefore > 0 && (p.Exchange_No == 3 || p.Exchange_No == 4)).Sum(o => o.CalcPrice * o.CalcQtyBefore);
                double subAUseSum = subItems.Where(p => p.CalcQtyBefore > 0 && p.Exchange_No != 3 && p.Exchange_No != 4).Sum(o => o.CalcPrice * o.CalcQtyBefore);
                HKStockAvaliable = HKStockAvaliable - (subHKUseSum + subAUseSum); //卖出占用额
                AStockAvaliable = AStockAvaliable - subAUseSum; //卖出A股占用额
                ExceptHKAvaliable = ExceptHKAvaliable - subAUseSum; //卖出A股占用额
            }
            #endregion
        }

        /// <summary>
        /// 数量风控计算不通过改为零
        /// </summary>
        private void ResetQty(ProductSwitchNewPosiInfo Info, ProductSwitchNewParam param)
        {


            // Quantity type 1 zeroes positive CalcQty on selected sub items, and type 3 zeroes the
            // parent's CalcQty. Any other type changes nothing, and negative quantities are kept.
            // IsSelected must hold a value for the type 1 filter.
            if (param.AccountDimension.Qty_type == 1)
            {
                foreach (var item in Info.SubItems.Where(o => o.IsSelected.Value))
                {
                    if (item.CalcQty > 0)
                    {
                        item.CalcQty = 0;
                    }
                }
            }
            else if (param.AccountDimension.Qty_type == 3)
            {
                if (Info.CalcQty > 0)
                {
                    Info.CalcQty = 0;
                }
            }
        }
    }
}
