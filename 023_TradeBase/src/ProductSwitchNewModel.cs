/*
 * Computes rebalancing quantities for product switch orders. CalcQty is the entry point. It can
 * first total the basket value into the shared ProductSwitchParamNewCenter. It then calls
 * CalcOneQty for every selected sub-item, which sets CalcQty, CalcPrice, Rate and Dir on that
 * sub-item. Finally, depending on the account Qty_type, it passes the groups to QtyCheck (capital
 * checked per group) or StockQtyCheck (per stock: sells first, then buys in weight order). Both
 * checks read the CalcQty and CalcPrice values that CalcOneQty wrote, so CalcOneQty must run
 * before them.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Controls;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util;
using TradeBase.BaseInfo;
using TradeBase.ProductSwitchNewTrade.Center;

namespace TradeBase
{
    /// <summary>
    /// 产品新调仓
    /// </summary>
    public partial class ProductSwitchNewModel
    {
        /// <summary>
        /// 计算表格中的数量
        /// </summary>
        /// <param name="Infos"></param>
        /// <param name="param"></param>
        public void CalcQty(ref ObservableCollection<ProductSwitchNewPosiInfo> Infos, ProductSwitchNewParam param)
        {
            // A null collection or parameter leaves every quantity unchanged.
            if (Infos == null || param == null)
                return;

            // When no group has sub-items, the method returns before the basket total is refreshed
            // and before any check runs.
            if (Infos.Sum(p => p.SubItems.Count()) == 0)
            {
                return;
            }

            //计算篮子股的份额合计比例
            if (param.BasketInfo != null && param.AccountDimension.Qty_type == 1 && param.SharesDimension == 1 && param.BasketInfo.WeightType == 1)
            {
                // Sums last price × rate × ComposQty over the selected sub-items that match a
                // basket component. For example, price 10, rate 1 and ComposQty 200 add 2000. Rate
                // is read here before CalcOneQty refreshes it further down, so it holds the value
                // from the previous calculation.
                double bastetRatio = 0;
                foreach (BasketComponent basketInfo in param.BasketInfo.GetComs())
                {
                    // This picks the first group whose first sub-item is a basket. Groups with no
                    // sub-items are passed over, and if no group matches, infos is null and the
                    // component is skipped.
                    var infos = Infos.FirstOrDefault(p => p.SubItems.FirstOrDefault()?.IsBasket == true)?.SubItems;
                    if (infos != null)
                    {
                        var tempsub = infos.FirstOrDefault(p => p.Stock_Code_No == basketInfo.StockCodeNo && p.IsSelected.Value);
                        if (tempsub != null)
                        {
                            bastetRatio += (tempsub.Last_Price) * tempsub.Rate * basketInfo.ComposQty;
                        }
                    }
                }

                // Publishes the basket total to the shared singleton once all components are
                // summed, even when the total is 0.
                ProductSwitchParamNewCenter.GetInstance().UpdatetoTalBasketRatio(bastetRatio);
            }

            // Any exception in the loop is logged as a warning and the method returns. Sub-items
            // computed before the failure keep their new CalcQty, and neither QtyCheck nor
            // StockQtyCheck runs.
            try
            {
                //改由单只数量计算子项数量，而不是子项数量计算单只数量
                foreach (ProductSwitchNewPosiInfo info in Infos.Where(p => p.SubItems.Count() != 0))
                {
                    if (param.AccountDimension.Qty_type == 1 && param.SharesDimension == 2)
                    {
                        int allDistributeRatio = 0;
                        // For Qty_type 1 with SharesDimension 2, this group's selected
                        // DistributeRatio values are summed and published before its sub-items are
                        // computed.
                        allDistributeRatio = info.SubItems.Where(p => p.IsSelected == true).Sum(o => o.DistributeRatio);

                        ProductSwitchParamNewCenter.GetInstance().UpdatetoAllDistributeRatio(allDistributeRatio);
                    }

                    // Skips non-basket groups when Qty_type is 1 and SharesDimension is 1. Their
                    // quantities stay as they were, and QtyCheck skips the same groups.
                    if (param.AccountDimension.Qty_type != 1 || param.SharesDimension != 1 || info.IsBasket)
                    {
                        info.QtyTypeInfo = param.QtyTypeInfo;

                        foreach (ProductSwitchNewPosiInfo subItem in info.SubItems)
                        {
                            if (subItem.IsSelected == true)
                            {
                                subItem.CalcQty = CalcOneQty(subItem, param);//根据单只数量；各调仓类型如比例调仓  ，按权重调仓计算而来
                            }
                            else
                            {
                                // Unselected sub-items are zeroed, so they add nothing to the
                                // amount sums the checks make.
                                subItem.CalcQty = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Warn("持仓中的数据可能还在修改。" + ex.ToString());
                return;
            }
            // Only Qty_type 1 and 3 get a capital or position check. For any other type, the
            // computed quantities stand as they are.
            if (param.AccountDimension.Qty_type == 1)
            {
                //每个账户的权限为100%，不分单个和篮子
                QtyCheck(ref Infos, param);
            }
            else if (param.AccountDimension.Qty_type == 3)
            {
                StockQtyCheck(ref Infos, param);
            }
        }

        /// <summary>
        /// 计算单只数量
        /// </summary>
        /// <param name="subItem"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public double CalcOneQty(ProductSwitchNewPosiInfo subItem, ProductSwitchNewParam param)
        {
            // The mode in param.QtyTypeInfo picks the switch branch below. A mode with no matching
            // case returns 0, but Rate, CalcPrice and VolumeText are still updated.
            int selectQty_type = param.QtyTypeInfo.Qty_type;

            long returnQty = 0;
            double calcPrice = 0;

            double rate = 1;
            //计算单只数量
            CodeData code = CodeDC.Ins.FindLast(p => p.CodeInfo.CodeNo == subItem.Stock_Code_No);

            if (code != null && code.CodeInfo.IsHK)
            {
                //获取这只票在港股通时的汇率
                rate = HKRateDC.Ins.GetRate(
                    new AccountKey(subItem.AccountInfo.Product_No, subItem.AccountInfo.AssetAccoNo, 0), subItem.Exchange_No, param.Dir);
            }

            // For example, last price 20 at rate 0.9 gives calcPrice 18. The checks multiply this
            // stored price by CalcQty, so their amounts are in converted terms.
            calcPrice = subItem.Last_Price * rate;

            subItem.Rate = rate;
            subItem.CalcPrice = calcPrice;

            //重新获取比例上下文
            if (param.Volume != 0 || subItem.CalcQtyBefore == 0)
            {

                // Modes 23 and 24 with IsAmtRatio false take Volume as an amount in 万元. Every
                // other case is labelled as a percentage.
                if (param.IsAmtRatio || (selectQty_type != 23 && selectQty_type != 24))//市值：22      卖出金额比例：23         资金差额比例 :24
                {
                    subItem.VolumeText = param.Volume.ToString() + "%";//Format_Type % ;
                }
                else
                {
                    subItem.VolumeText = param.Volume.ToString() + "万元";
                }
            }


            switch (selectQty_type)
            {
                case 11://权重:11; unit：万元
                case 19:
                    // ratio is Volume percent of the context value. For example, Volume 5 on a
                    // value of 1,000,000 gives 50,000. Under Qty_type 3 at calcPrice 18, that is
                    // about 2777.78 before conversion to an integer.
                    double posiAmt = 0;
                    double contextUnitValue = GetNavByType(selectQty_type, subItem);
                    double ratio = param.Volume / 100 * contextUnitValue;

                    if (param.AccountDimension.Qty_type == 1 && param.SharesDimension == 1)
                    {
                        posiAmt = BasketComposCalc(ratio, param, calcPrice, subItem);
                    }
                    else if (param.AccountDimension.Qty_type == 1 && param.SharesDimension == 2)
                    {
                        // Splits the amount by this sub-item's share of AllDistributeRatio. For
                        // example, 50,000 × 30 / 100 / 10 gives 1500. A zero price or zero total
                        // leaves posiAmt at 0.
                        if (calcPrice != 0 && param.AllDistributeRatio != 0)
                            posiAmt = ratio * subItem.DistributeRatio / param.AllDistributeRatio / calcPrice;
                    }
                    else if (param.AccountDimension.Qty_type == 3)
                    {
                        if (calcPrice != 0)
                            posiAmt = ratio / calcPrice;
                    }

                    //订清仓后调仓
                    if (param.Dir == Direction.BUY && CalculateHelper.ZeroJudge(calcPrice))
                    {
                        subItem.Dir = Direction.BUY;
                        if (posiAmt < 0)
                        {
                            posiAmt = 0;
                        }
                    }
                    else if (param.Dir == Direction.SELL && CalculateHelper.ZeroJudge(calcPrice))
                    {
                        subItem.Dir = Direction.SELL;

                        if (posiAmt < 0)
                        {
                            posiAmt = 0;
                        }
                        // Sell quantities are returned as negative numbers. A computed 500 becomes
                        // -500, and a negative value is first clipped to 0.
                        posiAmt *= -1;
                    }
                    else if (param.Dir == Direction.TARGET && CalculateHelper.ZeroJudge(calcPrice))
                    {
                        // In target mode the result is the change from the position held before.
                        // For example, target 1000 against 1500 held gives -500, a sell, unless
                        // BuyLess zeroes it. SellMore zeroes any positive change.
                        posiAmt = posiAmt - subItem.Posi_Qty_Before;
                        if (posiAmt > 0 && param.SellMore)
                        {
                            posiAmt = 0;
                        }
                        if (posiAmt < 0 && param.BuyLess)
                        {
                            posiAmt = 0;
                        }

                        if (posiAmt >= 0)
                        {
                            subItem.Dir = Direction.BUY;
                            // A zero change under SellMore is still marked SELL, not BUY.
                            if (posiAmt == 0 && param.SellMore)
                            {
                                subItem.Dir = Direction.SELL;
                            }
                        }
                        else
                        {
                            subItem.Dir = Direction.SELL;
                        }
                    }
                    returnQty = CalculateHelper.ConvertToInt64(posiAmt);
                    break;
                case 5://按比例减仓
                    subItem.Dir = Direction.SELL;
                    // Reduces the position by a percentage and keeps it negative. For example,
                    // 1000 held with Volume 30 gives -300.
                    returnQty = (long)CalculateHelper.ConvertToInt64(subItem.Posi_Qty_Before * param.Volume * -1 / 100);
                    break;
                case 23://卖出金额比例
                    subItem.Dir = Direction.BUY;
                    if (param.AllDistributeRatio != 0 && calcPrice != 0)
                    {
                        // Takes Volume percent of SellAmt, or Volume × 10000 when IsAmtRatio is
                        // false. For example, Volume 2 gives 20,000. With a share of 50/100 and
                        // price 10, that is 1000 shares.
                        double ratioTotalSellAmt = param.SellAmt * param.Volume / 100;
                        if (!param.IsAmtRatio)
                        {
                            ratioTotalSellAmt = param.Volume * 10000;
                        }
                        returnQty = CalculateHelper.ConvertToInt64(ratioTotalSellAmt * subItem.DistributeRatio / param.AllDistributeRatio / calcPrice);//以各自分配比例
                    }
                    break;
                case 24://资金差额比例
                    {
                        subItem.Dir = Direction.BUY;
                        if (param.AllDistributeRatio != 0 && calcPrice != 0)
                        {
                            // The absolute value means a negative DiffBalance still yields a
                            // positive buy amount.
                            double ratioBalance = Math.Abs(param.DiffBalance) * param.Volume / 100;//保证起点为0  0% 
                            if (!param.IsAmtRatio)
                            {
                                ratioBalance = param.Volume * 10000;
                            }
                            returnQty = CalculateHelper.ConvertToInt64(ratioBalance * subItem.DistributeRatio / param.AllDistributeRatio / calcPrice);//以各自分配比例
                        }
                    }
                    break;
            }

            LogHelper.Logger.Debug("产品新调仓计算：股票名称" + subItem.Stock_Name + "数量：" + returnQty + "参数信息" + param.ToString());
            return returnQty;
        }

        /// <summary>
        /// 以只为单位计算调仓数量
        /// </summary>
        /// <param name="Infos"></param>
        /// <param name="param"></param>
        public void StockQtyCheck(ref ObservableCollection<ProductSwitchNewPosiInfo> Infos, ProductSwitchNewParam param)
        {
            //卖的的六种表单头
            ObservableCollection<ProductSwitchNewPosiInfo> sellSubItems = new ObservableCollection<ProductSwitchNewPosiInfo>();
            //买的六种表单头
            ObservableCollection<ProductSwitchNewPosiInfo> buySubItems = new ObservableCollection<ProductSwitchNewPosiInfo>();

            // Splits sub-items by the sign of their resulting quantity. Target mode uses CalcQty
            // alone; other modes add CalcQtyBefore. A result of zero goes to the buy list. IsCalc
            // is cleared on buy items to mark them as not yet handled in the weight pass.
            // Unselected items are included here but filtered out later.
            foreach (var item in Infos)
            {
                foreach (ProductSwitchNewPosiInfo subItem in item.SubItems)
                {
                    if (param.Dir == Direction.TARGET)//目标调仓
                    {
                        if (subItem.CalcQty < 0)
                            sellSubItems.Add(subItem);

                        if (subItem.CalcQty >= 0)
                        {
                            subItem.IsCalc = false;
                            buySubItems.Add(subItem);
                        }
                    }
                    else
                    {
                        if (subItem.CalcQty + subItem.CalcQtyBefore < 0)
                            sellSubItems.Add(subItem);

                        if (subItem.CalcQty + subItem.CalcQtyBefore >= 0)
                        {
                            subItem.IsCalc = false;
                            buySubItems.Add(subItem);
                        }
                    }
                }
            }

            foreach (var sellItem in sellSubItems.Where(p => p.IsSelected == true))
            {
                // A product missing from AccountDC leaves the position check on.
                var productData = AccountDC.Ins.Prodc.FastFindFirst(sellItem.AccountInfo.Product_No);
                var productCommandCheck = true;
                if (productData != null)
                {
                    productCommandCheck = productData.CheckValidCommandPosi(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
                }

                //卖出账户持仓不足以满足调仓股票时，以账户持仓数量进行调仓。
                if (productCommandCheck)
                {
                    CheckSellQty(sellItem, param);
                }
                else
                {
                    var codeData = CodeDC.Ins.FastFindFirst(sellItem.Stock_Code_No);
                    var minUnit = codeData == null ? 100 : codeData.CodeInfo.MinUnit;

                    var changeQty = sellItem.CalcQty + sellItem.CalcQtyBefore;
                    // With the position check off, the combined position goes through SellZeroDeal
                    // with the minimum unit (100 when the code is unknown). CalcQtyBefore is then
                    // taken off and the sign flipped. The result is written to both Qty and
                    // CalcQty.
                    sellItem.Qty = sellItem.CalcQty = (SellZeroDeal((long)changeQty, minUnit, 0) - sellItem.CalcQtyBefore) * -1;
                }
            }

            //买入只重新计算此产品添加的股票的权重不大于当前股票权重的股票
            var newItemList = new ObservableCollection<ProductSwitchNewPosiInfo>(buySubItems.Where(p => p.IsSelected == true && p.Weight != 0).
                OrderBy(p => p.Weight));

            foreach (var item in buySubItems.Where(p => p.IsSelected == true && p.Weight == 0))
            {
                newItemList.Add(item);
            }

            //根据产品计算一次买入权重修改
            foreach (var buyItem in newItemList)
            {
                var productData = AccountDC.Ins.Prodc.FastFindFirst(buyItem.AccountInfo.Product_No);
                var productCapitalCheck = true;
                if (productData != null)
                {
                    productCapitalCheck = productData.CheckValidCommandCapitl(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
                }
                if (productCapitalCheck)
                {
                    // Collects the buy items in the same product that are already processed, with
                    // weight no greater than this item's. IsCalc becomes true only at the end of
                    // each iteration, so this set grows as the loop goes on and excludes the
                    // current item.
                    var ratioEqOrGtBuyItem = buySubItems.Where(p => p.AccountInfo.Product_No == buyItem.AccountInfo.Product_No
                    && p.Weight <= buyItem.Weight && p.Weight != 0 && p.IsCalc);

                    if (buyItem.Weight == 0)
                    {
                        // A zero-weight item compares against every processed item in the product
                        // whose Weight is at least 0, not just the lower-weight ones.
                        ratioEqOrGtBuyItem = buySubItems.Where(p => p.AccountInfo.Product_No == buyItem.AccountInfo.Product_No
                                                                    && p.Weight >= buyItem.Weight && p.IsCalc);
                    }

                    // Exchanges 3 and 4 count as HK; all others count as A-share.
                    double allHKPrice = ratioEqOrGtBuyItem.Where(p => p.Exchange_No == 3 || p.Exchange_No == 4).Sum(o => o.CalcPrice * o.CalcQty);//港股
                    double allPrice = ratioEqOrGtBuyItem.Where(p => p.Exchange_No != 3 && p.Exchange_No != 4).Sum(o => o.CalcPrice * o.CalcQty);//A股

                    //该账户内不改变的股票的金额,与计算的股票买入总金额比较  在功能允许下，可用资金要减上实时价的说明。
                    double productAvaliable = 0, productHKAvaliable = 0, productFee = 0;
                    GetStockPdAvaliable(sellSubItems, param, ref productAvaliable, ref productHKAvaliable, ref productFee, buyItem);

                    // The HK pool is reduced by both the A-share and HK amounts, while the A-share
                    // pool is reduced only by the A-share amount. For example, 100k and 80k
                    // available with 30k A-share and 20k HK already taken leave 70k and 30k.
                    productAvaliable = productAvaliable - allPrice;
                    productHKAvaliable = productHKAvaliable - allPrice - allHKPrice;

                    //数量计算提示 区分 A股 港股

                    int productCheck = 1;
                    bool flag = true;
                    var buystockamt = buyItem.CalcPrice * buyItem.CalcQty;

                    if (buyItem.Exchange_No == 3 || buyItem.Exchange_No == 4)
                    {
                        if (productHKAvaliable < buystockamt)
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        if (productAvaliable < buystockamt)
                        {
                            flag = false;
                        }
                    }

                    // When capital falls short, an EnableRatio of 0 reports the product and resets
                    // the quantity. Otherwise the quantity is rescaled to that percentage of what
                    // remains. For example, 30k × 50% / 15 gives 1000.
                    if (productCheck == 0 || flag == false)
                    {
                        if (param.EnableRatio == 0)
                        {
                            MessageLogCenter.Instance.AddErrorMessage(buyItem.AccountInfo.Product_Name + "该产品可用资金不足，剔除买入清单部分，请注意！");
                            ResetQty(buyItem, param);
                        }
                        else
                        {
                            if (buyItem.Exchange_No == 3 || buyItem.Exchange_No == 4)
                            {
                                buyItem.CalcQty = productHKAvaliable * param.EnableRatio / 100 / buyItem.CalcPrice;
                            }
                            else
                            {
                                buyItem.CalcQty = productAvaliable * param.EnableRatio / 100 / buyItem.CalcPrice;
                            }
                        }
                    }
                }
                // Set even when the capital check is off, so this item still counts toward the
                // amounts later items compare against.
                buyItem.IsCalc = true;

            }

            // The final buy check receives every buy-list item, selected or not.
            CheckBuyQty(buySubItems.ToList(), param);
        }

        /// <summary>
        /// 按金额调仓检查资金是否足够
        /// </summary>
        /// <param name="Infos"></param>
        /// <param name="param"></param>
        public void QtyCheck(ref ObservableCollection<ProductSwitchNewPosiInfo> Infos, ProductSwitchNewParam param)
        {
            foreach (var item in Infos.Where(p => p.SubItems.Count() != 0))
            {
                // Skips the same non-basket groups that CalcQty left untouched.
                if (param.SharesDimension == 1 && param.AccountDimension.Qty_type == 1 && !item.IsBasket)
                {
                    continue;
                }

                // The first sub-item stands for the group's product in the lookups, error messages
                // and capital checks.
                var tempItem = item.SubItems.FirstOrDefault();

                var pd = AccountDC.Ins.Prodc.FastFindFirst(tempItem.AccountInfo.Product_No);
                var productCommandCheck = true;
                if (pd != null)
                {
                    productCommandCheck = pd.CheckValidCommandPosi(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
                }

                // Deferred query of sub-items whose resulting position is at most 0. Target mode
                // replaces it with CalcQty at most 0, but only in the checked branch. The forced
                // branch always uses the combined position.
                var invalidPosi = item.SubItems.Where(p => p.CalcQty + p.CalcQtyBefore <= 0);
                if (productCommandCheck) //则持仓数量小于0的股票不做卖出
                {
                    if (param.Dir == Direction.TARGET)
                    {
                        invalidPosi = item.SubItems.Where(p => p.CalcQty <= 0);
                    }
                    foreach (var posiInfo in invalidPosi)
                    {
                        posiInfo.Dir = Direction.SELL;
                        // Each such sub-item is marked SELL before CheckSellQty runs on it.
                        CheckSellQty(posiInfo, param);
                    }
                }
                else //不判断持仓直接生成清仓单
                {
                    foreach (var posiInfo in invalidPosi)
                    {
                        posiInfo.Dir = Direction.SELL;
                        //数量要考虑到可用数据 策略看不到电子对账单上的理论数量
                        var codeData = CodeDC.Ins.FastFindFirst(posiInfo.Stock_Code_No);
                        var minUnit = codeData == null ? 100 : codeData.CodeInfo.MinUnit;

                        var tempChangeQty = posiInfo.CalcQty + posiInfo.CalcQtyBefore;
                        // Unlike StockQtyCheck, CalcQtyBefore is not subtracted here, so the sell
                        // equals the negated SellZeroDeal result on the combined position.
                        posiInfo.Qty = posiInfo.CalcQty = SellZeroDeal((long)tempChangeQty, minUnit, 0) * (-1);
                    }
                }

                var capitalCommandCheck = true;
                if (pd != null)
                {
                    capitalCommandCheck = pd.CheckValidCommandCapitl(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
                }

                double productAvaliable = 0, productHKAvaliable = 0, productFee = 0, productFeeSum = 0;
                // Despite the variable names, both sums cover BUY-direction sub-items only. They
                // are computed after the sell marking above, so rows just set to SELL are left
                // out.
                var sellExchSum = item.SubItems.Where(p => p.Exchange_No != 3 && p.Exchange_No != 4 && p.Dir == Direction.BUY).Sum(o => o.CalcPrice * o.CalcQty); //这是买入的
                var sellHKSum = item.SubItems.Where(p => (p.Exchange_No == 3 || p.Exchange_No == 4) && p.Dir == Direction.BUY).Sum(o => o.CalcPrice * o.CalcQty);

                //有可能同一个产品不同的通道   此方法在获取时会排除掉计算中的金额	
                ProductSwitchNewPosiInfo productFeeTotals = Infos.FirstOrDefault(p => p.AccountInfo.Product_No == item.AccountInfo.Product_No && !p.IsBasket);
                if (param.SharesDimension == 2 && param.AccountDimension.Qty_type == 1)
                {
                    productFeeTotals = null;//即分篮子，也分单只时，每只股票会单独调用
                }

                GetPdAvaliable(item.SubItems, param, ref productAvaliable, ref productHKAvaliable, ref productFee, productFeeTotals, ref productFeeSum);

                // Any amount by which productFeeSum falls short of the A-share buy total is taken
                // off the HK pool. For example, 10k against 15k reduces the HK pool by 5k.
                if (productFeeSum - sellExchSum < 0)
                {
                    productHKAvaliable += productFeeSum - sellExchSum;
                }

                //数量计算提示 区分 A股 港股
                bool flagA = true, flagHK = true;
                // A shortage is flagged only when the capital check is on and the available amount
                // is positive. A zero or negative balance never triggers it.
                if ((productAvaliable < sellExchSum) && capitalCommandCheck && productAvaliable > 0)
                {
                    flagA = false;
                }
                if ((productHKAvaliable < sellHKSum) && capitalCommandCheck && productHKAvaliable > 0)
                {
                    flagHK = false;
                }

                if (!flagA || !flagHK)
                {
                    // With EnableRatio 0 the whole group is reset and reported. Otherwise
                    // ReCalcQty scales it using the buy sums and the fee reference.
                    if (param.EnableRatio == 0)
                    {
                        MessageLogCenter.Instance.AddErrorMessage(tempItem.AccountInfo.Product_Name + "该产品可用资金不足，剔除买入清单部分，请注意！");
                        ResetQty(item, param);
                    }
                    else
                    {
                        ReCalcQty(item, param, sellExchSum, sellHKSum, productFeeTotals);
                    }
                }

                // The buy check gets a fixed list of sub-items with a non-negative resulting
                // position. In target mode that means CalcQty is non-negative.
                var tempInfo = item.SubItems.Where(p => (p.CalcQty + p.CalcQtyBefore) >= 0).ToList();
                if (param.Dir == Direction.TARGET)
                {
                    tempInfo = item.SubItems.Where(p => p.CalcQty >= 0).ToList();
                }

                CheckBuyQty(tempInfo, param);
            }
        }
    }
}
