/*
 * Checks the grid footer aggregates by calling Calculate directly on a row list and comparing the
 * result with a hand-worked ratio. Each test fills in only the fields the aggregate reads, casts
 * the returned object to double and compares to ten decimal places.
 */
using System.Collections.Generic;
using Telerik.Windows.Data;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.CustomAggregates;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The grid footer aggregates of 020, computed the way the grid asks for them: Calculate over
    /// the shown items.
    /// </summary>
    public class UtilTests
    {
        [Fact]
        public void CostPrice_IsCostOverQuantity_OfTheRows()
        {
            // Held as the base AggregateFunction, so Calculate is reached through the type the
            // grid uses.
            AggregateFunction function = new CostPriceCalcFunction();
            var rows = new List<ProductPositionQueryObject>
            {
                new ProductPositionQueryObject { cost_amt = 1000, curr_qty = 100 },
                new ProductPositionQueryObject { cost_amt = 500, curr_qty = 50 },
            };

            // Costs sum to 1500 and quantities to 150, giving 10.
            Assert.Equal(10.0, (double)function.Calculate(rows), 10);
        }

        [Fact]
        public void ProductRatio_TakesTheCategoryOfCalcType_OverTheNetAssets()
        {
            var rows = new List<AssetProductInfoObject>
            {
                new AssetProductInfoObject { nav_asset = 1000, stock_asset = 100, fund_asset = 50, bond_asset = 30, hk_thrgh_stock_asset = 20, repo_asset = 40, futu_asset = 70 },
                new AssetProductInfoObject { nav_asset = 1000, stock_asset = 200, repo_asset = 60 },
            };

            // Net assets sum to 2000, so 0.25 asks for a STOCK numerator of 500.
            Assert.Equal(0.25, (double)new ProductRatioCalcFunction { CalcType = "STOCK" }.Calculate(rows), 10);
            // 0.2 is 400 over 2000: 100 less than above, which is the sum of the two repo amounts
            // (40 + 60).
            Assert.Equal(0.2, (double)new ProductRatioNoRepoCalcFunction { CalcType = "STOCK" }.Calculate(rows), 10);
            // Futures of 70 over 2000 give 0.035.
            Assert.Equal(0.035, (double)new ProductRatioCalcFunction { CalcType = "FUTUASSET" }.Calculate(rows), 10);
        }

        [Fact]
        public void AssetPositionNavRatio_CountsEachDaysNetAssetOnce()
        {
            AggregateFunction function = new AssetPositionNavRatioCalcSumPandlFunction();
            var rows = new List<UnitPositionQueryObject>
            {
                new UnitPositionQueryObject { init_date = 20240102, exch_group_no = 1, pd_no = 7, asset_acco_no = 3, nav_asset = 1000, posi_market_value = 200 },
                new UnitPositionQueryObject { init_date = 20240102, exch_group_no = 1, pd_no = 7, asset_acco_no = 3, nav_asset = 1000, posi_market_value = 300 },
                new UnitPositionQueryObject { init_date = 20240103, exch_group_no = 1, pd_no = 7, asset_acco_no = 3, nav_asset = 1500, posi_market_value = 500 },
            };

            // The two rows sharing a date, group, product and account add their net assets once.
            // That gives 1000 + 1500 = 2500 against market values of 200 + 300 + 500 = 1000, so
            // 0.4. Adding net assets per row would give 1000 / 3500 instead.
            Assert.Equal(0.4, (double)function.Calculate(rows), 10);
        }
    }
}
