/*
 * Computes, for a group of product rows, the share of summed net assets taken by one asset
 * category chosen by CalcType. The two classes share the same logic and differ only in the STOCK
 * category: one includes repo_asset and the other leaves it out.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Data;
using System.Linq.Expressions;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.Util.CustomAggregates
{
    /// <summary>
    /// 品种市占比汇总聚合函数 占比计算方式 total(单项资产价值)/total(净资产)
    /// </summary>
    public class ProductRatioCalcFunction : AggregateFunction<AssetProductInfoObject, double>
    {
        /// <summary>
        /// 类型：STOCK(证券资产占净值比) 现进行对比的资产类 ，证券类，股票类 期货类 债券 基金 港股通
        /// </summary>
        public string CalcType { set; get; }

        public ProductRatioCalcFunction()
        {
            // Because the lambda captures this, CalcType is read when the aggregate runs, so it
            // can be set after construction.
            this.AggregationExpression = items => CaclSumAssestRatio(items, CalcType);
        }
      

        private static double CaclSumAssestRatio(IEnumerable<AssetProductInfoObject> source,string CalcType)
        {
            //先得到这段时间的所有净值的和
            double totalAmt = source.Sum(p => p.nav_asset);
            double totalCategory = 0;

            // Neither class has an AVAILAMT case, so that value, like null or any unknown string,
            // falls to the default branch and uses stock_asset alone.
            switch (CalcType)
            {
                // STOCK adds stock_asset, fund_asset, bond_asset, hk_thrgh_stock_asset and
                // repo_asset for each row before summing.
                case "STOCK":totalCategory = source.Sum(p=>p.stock_asset + p.fund_asset + p.bond_asset + p.hk_thrgh_stock_asset + p.repo_asset);
                    break;
                case "ASTOCKASSET": totalCategory = source.Sum(p => p.stock_asset);
                    break;
                case "SECUASSET":totalCategory = source.Sum(p=>p.stock_asset+p.hk_thrgh_stock_asset);
                    break;
                case "FUTUASSET": totalCategory = source.Sum(p => p.futu_asset);
                    break;
                case "BONDASSET":totalCategory = source.Sum(p=>p.bond_asset);
                    break;
                case "FUNDASSET":totalCategory = source.Sum(p=>p.fund_asset);
                    break;
                case "HKASSET":totalCategory = source.Sum(p=>p.hk_thrgh_stock_asset);
                    break;
                default:totalCategory = source.Sum(p => p.stock_asset);
                    break;
            }
            // Only the category total is tested against the near-zero band; for example, net
            // assets summing to 5000 and bond assets to 1000 give 0.2.
            if (totalCategory > 0.00000001 || totalCategory < -0.0000001)
            {
                return totalCategory / totalAmt;
            }
            return 0;
        }
    }


    /// <summary>
    /// 品种市占比汇总聚合函数 占比计算方式 total(单项资产价值)/total(净资产)
    /// </summary>
    public class ProductRatioNoRepoCalcFunction : AggregateFunction<AssetProductInfoObject, double>
    {
        /// <summary>
        /// 类型：STOCK(证券资产占净值比) 现进行对比的资产类 ，证券类，股票类 期货类 债券 基金 港股通
        /// </summary>
        public string CalcType { set; get; }

        /// <summary>
        /// Same constructor wiring as above; CalcType is again read at evaluation time.
        /// </summary>
        public ProductRatioNoRepoCalcFunction()
        {
            this.AggregationExpression = items => CaclSumAssestRatio(items, CalcType);
        }


        private static double CaclSumAssestRatio(IEnumerable<AssetProductInfoObject> source, string CalcType)
        {
            //先得到这段时间的所有净值的和
            double totalAmt = source.Sum(p => p.nav_asset);
            double totalCategory = 0;

            switch (CalcType)
            {
                // Unlike ProductRatioCalcFunction, STOCK here leaves repo_asset out. With stock
                // 300, bond 100, repo 50 and net assets 1000, this gives 0.4 where the other class
                // gives 0.45.
                case "STOCK":
                    totalCategory = source.Sum(p => p.stock_asset + p.fund_asset + p.bond_asset + p.hk_thrgh_stock_asset);
                    break;
                case "ASTOCKASSET":
                    totalCategory = source.Sum(p => p.stock_asset);
                    break;
                case "SECUASSET":
                    totalCategory = source.Sum(p => p.stock_asset + p.hk_thrgh_stock_asset);
                    break;
                case "FUTUASSET":
                    totalCategory = source.Sum(p => p.futu_asset);
                    break;
                case "BONDASSET":
                    totalCategory = source.Sum(p => p.bond_asset);
                    break;
                case "FUNDASSET":
                    totalCategory = source.Sum(p => p.fund_asset);
                    break;
                case "HKASSET":
                    totalCategory = source.Sum(p => p.hk_thrgh_stock_asset);
                    break;
                default:
                    totalCategory = source.Sum(p => p.stock_asset);
                    break;
            }
            // A near-zero category total returns 0 rather than dividing.
            if (totalCategory > 0.00000001 || totalCategory < -0.0000001)
            {
                return totalCategory / totalAmt;
            }
            return 0;
        }
    }
}
