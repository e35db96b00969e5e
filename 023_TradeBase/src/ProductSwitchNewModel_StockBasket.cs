/*
 * Turns calculated strategy-switch quantities into order quantities. ReCalcQty scales each
 * selected position's CalcQty by the tightest of three funding ratios. CheckBuyQty and
 * CheckSellQty read CalcQty and add or drop the amount already ordered (CalcQtyBefore, which is
 * ignored in TARGET direction). They then align the total to lot and minimum sizes under the
 * buy_zero_deal and sell_zero_deal modes and write the increment back to both Qty and CalcQty,
 * with sells stored as negative numbers. The other helpers size basket components from weights,
 * pick a NAV, gather operators per product and build distribution orders.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using Telerik.Windows.Controls;
using TradeBase.BaseInfo;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.Model;
using DC = WELVAVEX.Client.DataCenter.DC;
namespace TradeBase
{
    /// <summary>
    /// 策略切换模块的逻辑处理层
    /// </summary>
    public partial class ProductSwitchNewModel
    {
        #region 算量前校验
        /// <summary>
        /// 重新计算算量
        /// </summary>
        /// <param name="Info"></param>
        /// <param name="param"></param>
        /// <param name="notHKStockCommandAmt">港股非一篮子的订单量</param>
        /// <param name="HKStockCommandAmt">港股一篮子的订单量</param>
        /// <param name="notBasketInfo"></param>
        private void ReCalcQty(ProductSwitchNewPosiInfo Info, ProductSwitchNewParam param, double notHKStockCommandAmt, double HKStockCommandAmt, ProductSwitchNewPosiInfo notBasketInfo)
        {
            // The four totals start at zero and are filled by GetPdAvaliable through ref
            // parameters; the quotients below depend on the values it writes.
            double total_pdAvaliable = 0;
            double total_leftBasketAvaliable = 0;
            double total_HKBasketAvaliable = 0;
            double notHkBasketNav = 0;
            GetPdAvaliable(Info.SubItems, param, ref total_pdAvaliable, ref total_leftBasketAvaliable, ref total_HKBasketAvaliable, notBasketInfo, ref notHkBasketNav);
            // There are three coverage ratios: the NAV outside the HK basket plus leftover basket
            // funds over the whole commanded amount, product funds over the non-HK amount, and
            // leftover basket funds over the HK basket amount.
            var assetScale = (notHkBasketNav + total_leftBasketAvaliable) / (notHKStockCommandAmt + HKStockCommandAmt);
            var pdScale = total_pdAvaliable / notHKStockCommandAmt;
            var basketScale = total_leftBasketAvaliable / HKStockCommandAmt;
            // The smallest ratio wins, so the scaled quantities fit the tightest of the three
            // pools. Example: product 500 over 1000 gives 0.5, basket 300 over 200 gives 1.5, and
            // assets 1100 over 1200 give about 0.92, so 0.5 applies; with EnableRatio 80 a CalcQty
            // of 1000 becomes 400.
            var minNum = Math.Min(Math.Min(assetScale, pdScale), basketScale);
            // Only selected rows are rescaled; unselected rows keep their current CalcQty.
            foreach (var item in Info.SubItems.Where(o => o.IsSelected.Value))
            {
                //算量放大比例计算
                item.CalcQty = minNum * item.CalcQty * param.EnableRatio / 100d;
            }
        }
        #endregion

        #region 算量无零星计算处理
        /// <summary>
        /// 验证买入交易量
        /// </summary>
        /// <param name="subItems"></param>
        /// <param name="param"></param>
        private void CheckBuyQty(List<ProductSwitchNewPosiInfo> subItems, ProductSwitchNewParam param)
        {
            // The odd-lot mode comes from client config and defaults to 0. Mode 0 truncates, 1
            // rounds to nearest and 2 rounds up, both in the minimum-quantity step and in the lot
            // step.
            int buyZero = ConfigCenter.Instance.GetConfigInt(ConfigType.SameCompareClient, "buy_zero_deal", 0);
            foreach (var posi in subItems)
            {
                // Every row passed in is set to BUY, whatever direction it had before.
                posi.Dir = Direction.BUY; 
                var codeInfo = DC.CodeDC.Ins.FastFindFirst(posi.Stock_Code_No);
                // When the code lookup fails, lot size and minimum quantity both fall back to 100
                // and the STAR/HK minimum check below is skipped.
                var lotSize = codeInfo != null ? codeInfo.CodeInfo.MinUnit : 100;
                var minqty = codeInfo != null ? codeInfo.CodeInfo.MinQty : 100;
                //终止流程之前已经下过的交易
                double oldQty = param.Dir == Direction.TARGET ? 0 : posi.CalcQtyBefore;
                // Rounding works on the cumulative quantity (already placed plus new), so the
                // total is what gets aligned, not just the increment.
                double orderQty = oldQty + posi.CalcQty;
                if (codeInfo != null)
                {
                    //沪科函【2019】253号 关于下发《上海证券交易所科创板股票交易特别规定（2019年修订）》和《上海证券交易所科创板股票交易风险控制指引（2019年修订）》的通知
                    if ((ContractCodeCenter.IsSTARMarketCode(codeInfo.CodeInfo.ExchangeNo, codeInfo.CodeInfo.StockCode) || codeInfo.CodeInfo.ExchangeNo == (int)Exchange.HK) && (orderQty) < minqty)//科创板、港股零星交易量检查
                    {
                        // A zero quantity stays zero; only nonzero quantities under the minimum
                        // are adjusted. Example with minqty 200: 150 becomes 200 in mode 2,
                        // becomes 200 in mode 1 (Math.Round(0.75) is 1), and becomes 0 in mode 0.
                        if (orderQty != 0)
                        {
                            if (buyZero == 2)
                                orderQty = minqty;
                            else if (buyZero == 1)
                            {
                                orderQty = (long)Math.Round(orderQty * 1.0 / minqty, 0) * minqty;
                            }
                            else orderQty = 0;
                        }
                    }
                }
                // Mode 1 uses .NET's default banker's rounding. With lotSize 100, a quantity of
                // 250 gives 200 in mode 1, 300 in mode 2 and 200 in mode 0.
                if (buyZero == 1)
                {
                    orderQty = (long)Math.Round(Convert.ToDouble(orderQty) / lotSize, 0) * lotSize;
                }
                else if (buyZero == 2)
                {
                    orderQty = (long)Math.Ceiling(Convert.ToDouble(orderQty) / lotSize) * lotSize;
                }
                else
                {
                    orderQty = (long)orderQty / lotSize * lotSize;
                }
                if (lotSize > 0)
                {
                    // Only the new increment is stored, again truncated to whole lots; with oldQty
                    // 100 and orderQty 300, Qty and CalcQty become 200. If lotSize is not
                    // positive, both keep their earlier values.
                    posi.Qty = posi.CalcQty = (long)((long)orderQty - oldQty) / lotSize * lotSize;
                }
            }
        }

        /// <summary>
        /// 验证卖出交易量
        /// </summary>
        /// <param name="subItem"></param>
        /// <param name="param"></param>
        private void CheckSellQty(ProductSwitchNewPosiInfo subItem, ProductSwitchNewParam param)
        {
            var codeInfo = DC.CodeDC.Ins.FastFindFirst(subItem.Stock_Code_No);
            var lotsize = codeInfo != null ? codeInfo.CodeInfo.MinUnit : 100;
            var minqty = codeInfo != null ? codeInfo.CodeInfo.MinQty : 100;
            // The commandable quantity is summed over every position row of this code in the row's
            // product with InvestType 1.
            var avaliableCommandQty = DC.PosiDC.Ins.StockPosi.AllData().Where(o => o.codeNo == subItem.Stock_Code_No && o.Account.Product.No == subItem.AccountInfo.Product_No && o.InvestType == 1).Sum(p => p.CommAvailableQty);
            // Sell quantities are handled as magnitudes here, and the sign is applied when Qty is
            // written.
            var orderQty = Math.Abs(subItem.CalcQty + subItem.CalcQtyBefore);
            if (param.Dir == Direction.TARGET)
                orderQty = Math.Abs(subItem.CalcQty);
            // The order is capped at what can be commanded and zeroed when nothing is available.
            // Example: an order of 1200 against 1000 available becomes 1000.
            if (orderQty > avaliableCommandQty && avaliableCommandQty > 0)
            {
                orderQty = CalculateHelper.ConvertToInt64(avaliableCommandQty);
            }
            if (avaliableCommandQty <= 0)
            {
                orderQty = 0;
            }
            //终止流程前已经下过的单量
            double oldQty = param.Dir == Direction.TARGET ? 0 : subItem.CalcQtyBefore;
            // The mode meanings match buy_zero_deal: 0 drops, 1 rounds and 2 raises.
            int sellZero = ConfigCenter.Instance.GetConfigInt(ConfigType.SameCompareClient, "sell_zero_deal", 0);
            //沪科函【2019】253号 关于下发《上海证券交易所科创板股票交易特别规定（2019年修订）》和《上海证券交易所科创板股票交易风险控制指引（2019年修订）》的通知
            //添加港股支持零星卖出
            if ((codeInfo != null && ContractCodeCenter.IsSTARMarketCode(codeInfo.CodeInfo.ExchangeNo, codeInfo.CodeInfo.StockCode)) || subItem.Exchange_No == (int)Exchange.HK)//科创板、港股零星交易量检查
            {
                if (avaliableCommandQty < lotsize && orderQty != avaliableCommandQty)//全部清仓时，按策略计算的数量下单只覆盖已有持仓零股部分；当持仓不足最小交易单位，按策略计算数量下单
                {
                    // Position is below one lot but the order differs from it: the whole odd-lot
                    // position is sold. The result is negated below, like the other sells, before
                    // oldQty is subtracted.
                    orderQty = CalculateHelper.ConvertToInt64(avaliableCommandQty);
                }
                else if (avaliableCommandQty >= minqty && orderQty < minqty && orderQty != 0)//主单元大于策略计算交易量，并且算量之后持仓为0时，不下零股清仓单处理
                {
                    // When holding at least minqty but ordering fewer, mode 2 raises the sell to
                    // minqty, mode 1 rounds it to a multiple of minqty, and mode 0 cancels it.
                    if (sellZero == 2)
                        orderQty = minqty;
                    else if (sellZero == 1)
                    {
                        orderQty = (long)Math.Round(orderQty * 1.0 / minqty, 0) * minqty;
                    }
                    else orderQty = 0;
                }
                else
                {
                    // Otherwise the order is truncated to whole lots, so 350 with a lot size of
                    // 100 gives 300.
                    orderQty = (long)orderQty / lotsize * lotsize;
                }
                // The result is -orderQty - oldQty; for example, an order of 300 with oldQty 0 is
                // stored as -300.
                subItem.Qty = subItem.CalcQty = orderQty * -1 - oldQty;
            }
            else
            {
                // A full clearance (order equal to the available quantity) is sent unrounded so
                // odd shares are included. Any other size goes through SellZeroDeal, which returns
                // an already negated value.
                if (orderQty != avaliableCommandQty)
                {
                    var orderedAmount = SellZeroDeal((long)orderQty, lotsize, avaliableCommandQty);
                    subItem.Qty = subItem.CalcQty = orderedAmount - oldQty;
                }
                else
                {
                    subItem.Qty = subItem.CalcQty = orderQty * -1 - oldQty;
                }
            }
        }

        /// <summary>
        /// 零星交易量处理
        /// </summary>
        /// <param name="orderQty"></param>
        /// <param name="minUnit"></param>
        /// <param name="avaliableCommandQty"></param>
        /// <returns></returns>
        private long SellZeroDeal(long orderQty, int minUnit, double avaliableCommandQty)
        {
            // The mode is read again here rather than passed in by the caller.
            int sellZero = ConfigCenter.Instance.GetConfigInt(ConfigType.SameCompareClient, "sell_zero_deal", 0);
            if (sellZero == 1 || sellZero == 2)
            {
                orderQty = sellZero == 1
                    ? (long)Math.Round(Convert.ToDouble(orderQty) / minUnit, 0) * minUnit
                    : (long)Math.Ceiling(Convert.ToDouble(orderQty) / minUnit) * minUnit;
                // After rounding, a result less than one unit away from the available quantity is
                // snapped to that quantity, so the leftover odd shares are sold. Example: 950 with
                // minUnit 100 and 980 available rounds 9.5 to 10 in mode 1, giving 1000, which is
                // 20 from 980, so -980 is returned; mode 0 returns -900.
                if ((CalculateHelper.ZeroJudge(orderQty - avaliableCommandQty) || Math.Abs(orderQty - avaliableCommandQty) < minUnit) &&
                    avaliableCommandQty != 0)
                {
                    orderQty = (long)avaliableCommandQty;
                }
            }
            else
            {
                orderQty = orderQty / minUnit * minUnit;
            }
            // The result is negated because callers store sells as negative quantities.
            return orderQty * -1;
        }
        #endregion

        #region 一篮子成份股数量计算
        /// <summary>
        /// 一篮子成份股数量计算
        /// </summary>
        /// <param name="totalAmt">策略总金额</param>
        /// <param name="param"></param>
        /// <param name="calcPrice"></param>
        /// <param name="subItem"></param>
        /// <returns></returns>
        private long BasketComposCalc(double totalAmt, ProductSwitchNewParam param, double calcPrice, ProductSwitchNewPosiInfo subItem)
        {
            // The component is matched by stock code; codes not in the basket get 0.
            var ss = param.BasketInfo.GetComs().FirstOrDefault(p => p.StockCodeNo == subItem.Stock_Code_No);
            if (ss != null)
            {
                //当前成份股金额
                double compAmt = param.BasketInfo.WeightType == 1 ? ss.ComposQty * subItem.Last_Price * subItem.Rate : ss.ComposRatio;
                //成分股总权重
                double totalComposRatio = param.BasketInfo.WeightType == 1 ? param.TotalBasketRatio : param.BasketInfo.GetComs().Sum(p => p.ComposRatio);
                if (!CalculateHelper.ZeroJudge(totalComposRatio)) return (0);
                double curCompQty = 0;
                if (calcPrice > 0.00001)
                {
                    // The component's share of the total amount is divided by the price: 1,000,000
                    // × 5 / 100 / 10 gives 5000. A price not above 0.00001 leaves the quantity at
                    // 0.
                    curCompQty = totalAmt * compAmt / totalComposRatio / calcPrice;
                }
                return CalculateHelper.ConvertToInt64(curCompQty);//向下取整
            }
            return 0;
        }
        #endregion
		
		#region 方法-获取净值
        public double GetNavByType(int qtyType, ProductSwitchNewPosiInfo info)
        {
            // Any qtyType other than NetAsset or Total falls back to the net NAV.
            switch (qtyType)
            {
                case (int)QtyType.NetAsset:
                    return info.Product_Nav;
                case (int)QtyType.Total:
                    return info.Product_Total_Nav;
            }
            return info.Product_Nav;
        }
        #endregion
        #region 获取指定的产品的操作员信息
        /// <summary>
        /// 获取指定的产品的操作员信息
        /// </summary>
        /// <param name="pdInfos"></param>
        /// <returns></returns>
        public List<OperatorInfoModel> GetOperatorInfoModels(ObservableCollection<int> pdInfos)
        {
            List<OperatorInfoModel> oplist = new List<OperatorInfoModel>();
            foreach (var pdinfo in pdInfos)
            {
                // Each exchange group with this product number is scanned. Each operator is added
                // once, keyed by OperatorNo, and keeps the name from its first occurrence.
                foreach (var item in DC.AccountDC.Ins.ExchGroupDatas.Where(p => p.PdNo == pdinfo))
                {
                    foreach (var itemOp in item.OperatorInfoDatas)
                    {
                        if (oplist.FirstOrDefault(o => o.OperatorNo == itemOp.No) == null)
                        {
                            OperatorInfoModel model = new OperatorInfoModel();
                            model.OperatorNo = itemOp.No;
                            model.Operator_name = itemOp.Name;
                            oplist.Add(model);
                        }
                    }
                }
            }
            return oplist;
        }
        #endregion

        #region 股票的分配
        /// <summary>
        /// 股票分配下单的具体逻辑方法
        /// </summary>
        /// <param name="undealInfos"></param>
        /// <returns></returns>
        public ObservableCollection<ProductSwitchDistributeModel> DistributeCommand(List<ProductSwitchDistributeModel> undealInfos)
        {
            ObservableCollection<ProductSwitchDistributeModel> orders = new ObservableCollection<ProductSwitchDistributeModel>();
            // The parameter set is read once and shared by every item in this call.
            var param = ProductSwitchParamNewCenter.GetInstance().GetParam();
            foreach (var itemInfo in undealInfos)
            {
                var posi = DistributeCommandDetail(itemInfo, param);
                // Items for which DistributeCommandDetail returns null produce no order; the rest
                // keep their input order.
                if (posi != null)
                    orders.Add(posi);
            }
            return orders;
        }
        #endregion
    }
}
