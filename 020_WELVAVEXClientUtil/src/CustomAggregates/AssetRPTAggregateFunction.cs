/*
 * Telerik grid aggregate functions that compute what share of a group's net asset value one asset
 * category makes up. Each class sums the asset fields chosen by CalcType over the group's rows and
 * divides that by the summed nav_asset. The constructor binds AggregationExpression to a lambda
 * that reads CalcType only when the aggregate is evaluated, so CalcType may be set after
 * construction. The five classes differ in their row type and in whether the STOCK case adds
 * repo_asset, and only the first has an AVAILAMT case. A sum that falls in a small band around
 * zero yields 0 instead of a ratio.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.Util.CustomAggregates
{
    /// <summary>
    /// 资产统计表占比汇总列不包含回购
    /// </summary>
    public class AsssetRatioNoRepoCalcFunction : AggregateFunction<AssetUnitInfoObject, double>
    {
        /// <summary>
        /// 计算标准
        /// </summary>
        public string CalcType { get; set; }

        public AsssetRatioNoRepoCalcFunction()
        {
            // The lambda captures this, so CalcType is read on each evaluation rather than at
            // construction time. A null or unrecognised value falls to the default branch.
            AggregationExpression = items => CaclSumAssestRatio(items, CalcType);
        }

        /// <summary>
        /// Returns the selected sum divided by the group's total nav_asset. Example: rows with
        /// stock 30, fund 10, bond 5, hk 5 and nav 100, aggregated under STOCK, give 50 / 100 =
        /// 0.5.
        /// </summary>
        private static double CaclSumAssestRatio(IEnumerable<AssetUnitInfoObject> source, string CalcType)
        {
            // The summed nav_asset is the denominator for every case. The source is enumerated
            // once here and once more in the chosen case.
            double o = source.Sum(p => p.nav_asset);
            double s = 0.0;
            switch (CalcType)
            {
                case "STOCK":
                    // In this class STOCK leaves repo_asset out, unlike the repo-including classes
                    // further down.
                    s = source.Sum(p => p.stock_asset + p.fund_asset + p.bond_asset + p.hk_thrgh_stock_asset);
                    break;
                case "ASTOCKASSET":
                    s = source.Sum(p => p.stock_asset);
                    break;
                case "SECUASSET":
                    s = source.Sum(p => p.stock_asset + p.hk_thrgh_stock_asset);
                    break;
                case "FUTUASSET":
                    s = source.Sum(p => p.futu_asset);
                    break;
                case "BONDASSET":
                    s = source.Sum(p => p.bond_asset);
                    break;
                case "FUNDASSET":
                    s = source.Sum(p => p.fund_asset);
                    break;
                case "HKASSET":
                    s = source.Sum(p => p.hk_thrgh_stock_asset);
                    break;
                // AVAILAMT exists only in this class; in the other four classes that value falls
                // to the default branch.
                case "AVAILAMT":
                    s = source.Sum(p => p.avail_amt);
                    break;
                // The default branch, which also catches a null CalcType, uses stock_asset alone,
                // giving the same result as ASTOCKASSET.
                default:
                    s = source.Sum(p => p.stock_asset);
                    break;
            }
            // A sum above 1e-8 or below -1e-7 gives the ratio s / o. Anything between those
            // bounds, including exactly 0, returns 0 without dividing.
            if (s > 0.00000001 || s < -0.0000001)
                return s / o;
            else
                return 0;
        }
    }

    /// <summary>
    /// 交易统计表占比汇总列包含回购
    /// </summary>
    public class TradeAsssetRatioCalcFunction : AggregateFunction<AssetRptModel, double>
    {
        /// <summary>
        /// 计算标准
        /// </summary>
        public string CalcType { get; set; }

        public TradeAsssetRatioCalcFunction()
        {
            // This is the same deferred read of CalcType as in the class above, applied to
            // AssetRptModel rows.
            AggregationExpression = items => CaclSumAssestRatio(items,CalcType);
        }

        private static double CaclSumAssestRatio(IEnumerable<AssetRptModel> source,string CalcType)
        {
            double o = source.Sum(p => p.nav_asset);
            double s = 0.0;
            switch (CalcType)
            {
                case "STOCK":
                    // Here STOCK also adds repo_asset. With stock 30, fund 10, bond 5, hk 5, repo
                    // 20 and nav 100 the ratio is 70 / 100 = 0.7, against 0.5 in the no-repo
                    // classes.
                    s = source.Sum(p => p.stock_asset + p.fund_asset + p.bond_asset + p.hk_thrgh_stock_asset + p.repo_asset);
                    break;
                case "ASTOCKASSET":
                    s = source.Sum(p => p.stock_asset);
                    break;
                case "SECUASSET":
                    s = source.Sum(p => p.stock_asset + p.hk_thrgh_stock_asset);
                    break;
                case "FUTUASSET":
                    s = source.Sum(p => p.futu_asset);
                    break;
                case "BONDASSET":
                    s = source.Sum(p => p.bond_asset);
                    break;
                case "FUNDASSET":
                    s = source.Sum(p => p.fund_asset);
                    break;
                case "HKASSET":
                    s = source.Sum(p => p.hk_thrgh_stock_asset);
                    break;
                // There is no AVAILAMT case here, so that value also lands in this branch and
                // returns the stock_asset share.
                default:
                    s = source.Sum(p => p.stock_asset);
                    break;
            }
            // The same near-zero band applies: a sum between -1e-7 and 1e-8 returns 0 instead of
            // the ratio.
            if (s > 0.00000001 || s < -0.0000001)
                return s / o;
            else
                return 0;
        }
    }

    /// <summary>
    /// 交易统计表占比汇总列不包含回购
    /// </summary>
    public class TradeAsssetRatioNoRepoCalcFunction : AggregateFunction<AssetRptModel, double>
    {
        /// <summary>
        /// 计算标准
        /// </summary>
        public string CalcType { get; set; }

        public TradeAsssetRatioNoRepoCalcFunction()
        {
            AggregationExpression = items => CaclSumAssestRatio(items, CalcType);
        }

        private static double CaclSumAssestRatio(IEnumerable<AssetRptModel> source, string CalcType)
        {
            double o = source.Sum(p => p.nav_asset);
            double s = 0.0;
            switch (CalcType)
            {
                case "STOCK":
                    // STOCK omits repo_asset; every other case matches
                    // TradeAsssetRatioCalcFunction over the same AssetRptModel rows.
                    s = source.Sum(p => p.stock_asset + p.fund_asset + p.bond_asset + p.hk_thrgh_stock_asset);
                    break;
                case "ASTOCKASSET":
                    s = source.Sum(p => p.stock_asset);
                    break;
                case "SECUASSET":
                    s = source.Sum(p => p.stock_asset + p.hk_thrgh_stock_asset);
                    break;
                case "FUTUASSET":
                    s = source.Sum(p => p.futu_asset);
                    break;
                case "BONDASSET":
                    s = source.Sum(p => p.bond_asset);
                    break;
                case "FUNDASSET":
                    s = source.Sum(p => p.fund_asset);
                    break;
                case "HKASSET":
                    s = source.Sum(p => p.hk_thrgh_stock_asset);
                    break;
                default:
                    s = source.Sum(p => p.stock_asset);
                    break;
            }
            // A sum inside the near-zero band returns 0; otherwise the result is the share of the
            // summed nav_asset.
            if (s > 0.00000001 || s < -0.0000001)
                return s / o;
            else
                return 0;
        }
    }

   

    /// <summary>
    /// 产品总资产统计包含回购
    /// </summary>
    public class TradeProductRatioCalcFunction : AggregateFunction<PdAssetRptModel, double>
    {
        /// <summary>
        /// 计算标准
        /// </summary>
        public string CalcType { get; set; }

        public TradeProductRatioCalcFunction()
        {
            // Works over PdAssetRptModel rows, with CalcType again read only when the aggregate
            // runs.
            AggregationExpression = items => CaclSumAssestRatio(items, CalcType);
        }

        private static double CaclSumAssestRatio(IEnumerable<PdAssetRptModel> source, string CalcType)
        {
            double o = source.Sum(p => p.nav_asset);
            double s = 0.0;
            switch (CalcType)
            {
                case "STOCK":
                    // STOCK includes repo_asset here, matching TradeAsssetRatioCalcFunction: 30 +
                    // 10 + 5 + 5 + 20 over nav 100 gives 0.7.
                    s = source.Sum(p => p.stock_asset + p.fund_asset + p.bond_asset + p.hk_thrgh_stock_asset + p.repo_asset);
                    break;
                case "ASTOCKASSET":
                    s = source.Sum(p => p.stock_asset);
                    break;
                case "SECUASSET":
                    s = source.Sum(p => p.stock_asset + p.hk_thrgh_stock_asset);
                    break;
                case "FUTUASSET":
                    s = source.Sum(p => p.futu_asset);
                    break;
                case "BONDASSET":
                    s = source.Sum(p => p.bond_asset);
                    break;
                case "FUNDASSET":
                    s = source.Sum(p => p.fund_asset);
                    break;
                case "HKASSET":
                    s = source.Sum(p => p.hk_thrgh_stock_asset);
                    break;
                default:
                    // An unknown or null CalcType falls back to the stock_asset share.
                    s = source.Sum(p => p.stock_asset);
                    break;
            }
            // A sum between -1e-7 and 1e-8 returns 0 rather than dividing by the summed nav_asset.
            if (s > 0.00000001 || s < -0.0000001)
                return s / o;
            else
                return 0;
        }
    }

    /// <summary>
    /// 产品总资产统计不包含回购
    /// </summary>
    public class TradeProductRatioNoRepoCalcFunction : AggregateFunction<PdAssetRptModel, double>
    {
        /// <summary>
        /// 计算标准
        /// </summary>
        public string CalcType { get; set; }

        public TradeProductRatioNoRepoCalcFunction()
        {
            AggregationExpression = items => CaclSumAssestRatio(items, CalcType);
        }

        private static double CaclSumAssestRatio(IEnumerable<PdAssetRptModel> source, string CalcType)
        {
            double o = source.Sum(p => p.nav_asset);
            double s = 0.0;
            switch (CalcType)
            {
                case "STOCK":
                    // STOCK excludes repo_asset, so the same example rows give 50 / 100 = 0.5.
                    s = source.Sum(p => p.stock_asset + p.fund_asset + p.bond_asset + p.hk_thrgh_stock_asset);
                    break;
                case "ASTOCKASSET":
                    s = source.Sum(p => p.stock_asset);
                    break;
                case "SECUASSET":
                    s = source.Sum(p => p.stock_asset + p.hk_thrgh_stock_asset);
                    break;
                case "FUTUASSET":
                    s = source.Sum(p => p.futu_asset);
                    break;
                case "BONDASSET":
                    s = source.Sum(p => p.bond_asset);
                    break;
                case "FUNDASSET":
                    s = source.Sum(p => p.fund_asset);
                    break;
                case "HKASSET":
                    s = source.Sum(p => p.hk_thrgh_stock_asset);
                    break;
                default:
                    s = source.Sum(p => p.stock_asset);
                    break;
            }
            // This is the same near-zero band as in the other classes, returning 0 for tiny sums.
            if (s > 0.00000001 || s < -0.0000001)
                return s / o;
            else
                return 0;
        }
    }
}
