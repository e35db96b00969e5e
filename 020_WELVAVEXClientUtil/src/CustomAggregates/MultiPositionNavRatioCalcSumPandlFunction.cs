/*
 * Holds aggregate functions for position grids: ratios of held market value to net assets and of
 * floating profit to cost. The StockPositionInfo variants take net assets from the shared
 * AccountDC account store. The query-object variants read net assets, costs and profits straight
 * from the rows; those deriving from CanAggregateFunction call the base CalcFunction first and
 * then work on canAggregateList. Each ratio returns 0 when its denominator is near zero.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using DC = WELVAVEX.Client.DataCenter.DC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.Util.CustomAggregates
{
    public class MultiPositionNavRatioCalcSumPandlFunction : AggregateFunction<StockPositionInfo, double>
    {
        public MultiPositionNavRatioCalcSumPandlFunction()
        {
            this.AggregationExpression = items => CaclSumPandlRatio(items);
        }

        private static double CaclSumPandlRatio(IEnumerable<StockPositionInfo> source)
        {

            double totalOtherAmt =0;
            // A null or empty group returns 0 before the first row is read to pick the mode.
            if (source == null || source.Count() == 0) { return 0; }
            try
            {
                // The first row's IsCheckByCode decides the mode for the whole group. When off,
                // the code sums the net assets of the account behind each exchange group. When on,
                // it uses the market-wide total.
                if (!source.FirstOrDefault().IsCheckByCode)
                {
                    foreach (var t in source.GroupBy(p => new { p.Exch_group_No }))
                    {
                        // Each exchange group is looked up once, using the product and asset
                        // account numbers of its first row, so its net asset is counted once
                        // however many positions it holds.
                        var accountData = DC.AccountDC.Ins.FindAccount(t.First().Product_No, t.First().AssetAccoNo, t.First().Exch_group_No);
                        if (accountData != null)
                        {
                            totalOtherAmt += accountData.ExchGroup.Nav.nav_asset;

                        }
                    }
                }
                else
                {
                    // In check-by-code mode the denominator is the summed NavAsset of every
                    // exchange group in the store whose Status is "1", whatever rows are in the
                    // group.
                    if (DC.AccountDC.Ins.ExchGroupDatas != null && DC.AccountDC.Ins.ExchGroupDatas.Count() != 0)
                    {
                        //目前按全市场进行计算
                        //ceck by code enabled 才可计算资产市占比
                        totalOtherAmt = DC.AccountDC.Ins.ExchGroupDatas.Where(p => p.Status == "1")
                            .Sum(o => o.NavAsset);
                    }


                }
            }
            catch(Exception ex)
            {
                // A failure is logged and not rethrown; the ratio then uses whatever net-asset
                // total had been added before it.
                LogHelper.Logger.Error("计算持仓占比汇总错误：" + ex.Data.ToString());

            }
            double totalValueAmt =  source.Sum(p => p.Holding_amt_RMB);
            // Only a positive net-asset total is used; for example, holdings of 500 against net
            // assets of 2000 give 0.25.
            if (totalOtherAmt > 0.00000001)
            {
                return totalValueAmt / totalOtherAmt;
            }
            return 0;
        }

    }

    /// <summary>
    /// Same ratio as the type above, but it always looks up accounts per exchange group and divides
    /// Holding_amt rather than Holding_amt_RMB, with no empty-group shortcut.
    /// </summary>
    public class PositionNavRatioCalcSumPandlFunction : AggregateFunction<StockPositionInfo, double>
    {
        public PositionNavRatioCalcSumPandlFunction()
        {
            this.AggregationExpression = items => CaclSumPandlRatio(items);
        }

        private static double CaclSumPandlRatio(IEnumerable<StockPositionInfo> source)
        {

            double totalOtherAmt = 0;
            try
            {
                foreach (var t in source.GroupBy(p => new { p.Exch_group_No }))
                {
                    var accountData = DC.AccountDC.Ins.FindAccount(t.First().Product_No, t.First().AssetAccoNo, t.First().Exch_group_No);
                    if (accountData != null)
                    {
                        totalOtherAmt += accountData.ExchGroup.Nav.nav_asset;

                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("计算持仓占比汇总错误：" + ex.Data.ToString()+"净资产："+totalOtherAmt);
            }
            double totalValueAmt = source.Sum(p => p.Holding_amt);
            if (totalOtherAmt > 0.00000001)
            {
                return totalValueAmt / totalOtherAmt;
            }
            return 0;
        }



    }

    public class AssetPositionNavRatioCalcSumPandlFunction : CanAggregateFunction<UnitPositionQueryObject, double>
    {
        public AssetPositionNavRatioCalcSumPandlFunction()
        {
        }
        protected override double CalcFunction(IEnumerable<UnitPositionQueryObject> source)
        {
            base.CalcFunction(source);
            double totalOtherAmt = 0;
            // Returns 0 when canAggregateList is null or empty after the base call.
            if (canAggregateList == null || canAggregateList.Count() == 0) { return 0; }

            // The first row's IsGroupByStockCode picks the denominator. When unset, it takes one
            // nav_asset per day, exchange group, product and asset account. When set, it takes one
            // all_nav_asset per day.
            if (!canAggregateList.FirstOrDefault().IsGroupByStockCode)
            {
                // Grouping keeps a net asset from being added once per position row; for example,
                // two accounts over two days with three rows each add four nav values, not twelve.
                foreach (var t in canAggregateList.GroupBy(p => new { p.init_date, p.exch_group_no, p.pd_no, p.asset_acco_no }))
                {
                    totalOtherAmt += t.First().nav_asset;//持仓比和当日净资产比
                }
            }
            else
            {
                foreach (var t in canAggregateList.GroupBy(p => new { p.init_date }))
                {
                    totalOtherAmt += t.First().all_nav_asset;//持仓比和当日净资产比
                }
            }
            double totalValueAmt = canAggregateList.Sum(p => p.posi_market_value);

            if (totalOtherAmt > 0.00000001)
            {
                return totalValueAmt / totalOtherAmt;
            }
            return 0;
        }


      
    }

    /// <summary>
    /// Floating profit over cost for summary rows; null rows are skipped, and any exception yields
    /// 0.
    /// </summary>
    public class SumAssetPositionCalcSumPandlFunction : AggregateFunction<UnitPositionSumQueryObject, double>
    {
        public SumAssetPositionCalcSumPandlFunction()
        {
            this.AggregationExpression = items => CaclSumPandlRatio(items);
        }

        private static double CaclSumPandlRatio(IEnumerable<UnitPositionSumQueryObject> source)
        {
            try
            {
                double totalCostAmt = source == null || source.Count() == 0 ? 0 : source.Where(p => p != null).Sum(p => p.cost_amt);
                double totalPandlAmt = source == null || source.Count() == 0 ? 0 : source.Where(p => p != null).Sum(p => p.float_pandl);
                if (totalCostAmt > 0.00000001 || totalCostAmt < -0.0000001)
                {
                    return totalPandlAmt / totalCostAmt;
                }
            }
            catch { }
         
            return 0;
        }

    }





    /// <summary>
    /// Same profit-over-cost ratio as the unit position version, applied to product position rows.
    /// </summary>
    public class ProductPositionCalcSumPandlFunction : CanAggregateFunction<ProductPositionQueryObject, double>
    {
        public ProductPositionCalcSumPandlFunction()
        {
        }
        protected override double CalcFunction(IEnumerable<ProductPositionQueryObject> source)
        {
            base.CalcFunction(source);
            double totalCostAmt = canAggregateList == null ? 0 : canAggregateList.Sum(p => p.cost_amt);
            double totalPandlAmt = canAggregateList == null ? 0 : canAggregateList.Sum(p => p.float_pandl);
            if (totalCostAmt > 0.00000001 || totalCostAmt < -0.0000001)
            {
                return totalPandlAmt / totalCostAmt;
            }
            return 0;
        }
    }

    public class ProductPositionRatiolFunction : CanAggregateFunction<ProductPositionQueryObject, double>
    {
        public ProductPositionRatiolFunction()
        {
        }
        protected override double CalcFunction(IEnumerable<ProductPositionQueryObject> source)
        {
            base.CalcFunction(source);

            if (canAggregateList != null)
            {
                //得到产品过去这段时间的总净资产
                double totalOtherAmt = 0;
                // Net assets are taken once per day and product, then market value summed over all
                // rows is divided by that total; a null list returns 0.
                foreach (var t in canAggregateList.GroupBy(p => new { p.init_date, p.pd_no }))
                {
                    totalOtherAmt += t.First().nav_asset;//持仓比和当日净资产比
                }

                double totalValueAmt = canAggregateList.Sum(p => p.posi_market_value);

                if (totalOtherAmt > 0.00000001 || totalOtherAmt < -0.0000001)
                {
                    return totalValueAmt / totalOtherAmt;
                }
                return 0;
            }

            return 0;
        }
    }
}
