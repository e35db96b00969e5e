/*
 * Computes, for a group of asset unit rows, the share that one asset category takes of total net
 * asset value. CalcType picks the category. Both totals are summed over every row passed to the
 * aggregate, so the result is a ratio of sums, not an average of per-row ratios.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Data;
using System.Linq.Expressions;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.Util.CustomAggregates
{
    /// <summary>
    /// 资产市占比汇总聚合函数 占比计算方式 total(单项资产价值)/total(净资产)
    /// </summary>
    public class AsssetRatioCalcFunction : AggregateFunction<AssetUnitInfoObject, double>
    {
        /// <summary>
        /// 类型：STOCK(证券资产占净值比) 现进行对比的资产类 ，证券类，股票类 期货类 债券 基金 港股通
        /// </summary>
        public string CalcType { set; get; }

        public AsssetRatioCalcFunction()
        {
            // The lambda captures this, so CalcType is read each time the aggregate is evaluated,
            // and a value set after construction still applies.
            this.AggregationExpression = items => CaclSumAssestRatio(items, CalcType);
        }

        private static double CaclSumAssestRatio(IEnumerable<AssetUnitInfoObject> source, string CalcType)
        {
            //先得到这段时间的所有净值的和
            double totalAmt = source.Sum(p => p.nav_asset);
            double totalCategory = 0;

            // A null or unrecognised CalcType falls to the default branch, which uses stock_asset
            // alone, the same as ASTOCKASSET.
            switch (CalcType)
            {
                case "STOCK": totalCategory = source.Sum(p => p.stock_asset + p.fund_asset + p.bond_asset + p.hk_thrgh_stock_asset + p.repo_asset);
                    break;
                case "ASTOCKASSET":
                    totalCategory = source.Sum(p => p.stock_asset);
                    break;
                case "SECUASSET": totalCategory = source.Sum(p => p.stock_asset + p.hk_thrgh_stock_asset);
                    break;
                case "FUTUASSET":
                    totalCategory = source.Sum(p => p.futu_asset);
                    break;
                case "BONDASSET": totalCategory = source.Sum(p => p.bond_asset);
                    break;
                case "FUNDASSET": totalCategory = source.Sum(p => p.fund_asset);
                    break;
                case "HKASSET": totalCategory = source.Sum(p => p.hk_thrgh_stock_asset);
                    break;
                case "AVAILAMT": totalCategory = source.Sum(p => p.avail_amt);
                    break;
                default:
                    totalCategory = source.Sum(p => p.stock_asset);
                    break;
            }

            // Only the category total is tested against the near-zero band; for example, net
            // assets summing to 1000 and stock assets to 300 give 0.3.
            if (totalCategory > 0.00000001 || totalCategory < -0.0000001)
            {
                return totalCategory / totalAmt;
            }
            return 0;
        }
    }

}
