using System;
using System.Threading;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The strategy grids' row (MotherOrderModel): made from a strategy loaded after sign-in as the
    /// strategy grids make it (Create), turned back into a strategy for the grids' actions, and a
    /// pushed change copied onto a kept row.
    /// </summary>
    [Collection("Site configuration")]
    public class StrategyRowTests : SiteServerTest
    {
        [Fact]
        public void RowFromLoadedStrategy_ShowsItsValues_AndCopyUpdatesAKeptRow()
        {
            SignIn();
            DcService.Ins.Init();
            new ProgramInitializer().Init();
            TraderDataCenterManager.Instance.Init();
            Assert.True(SpinWait.SpinUntil(() => StrategyDC.Ins.FastFindFirst(900001UL) != null, 10000));

            // As LDStrategyInfoViewModel.GetInfo makes a row per strategy.
            var row = new MotherOrderModel();
            row.Create(StrategyDC.Ins.FastFindFirst(900001UL));
            Assert.Equal(900001UL, row.strategy_id);
            Assert.Equal("900001", row.StrategyId);
            Assert.Equal("600000", (object)row.stock_code);
            Assert.Equal(1, row.strategy_dir);
            Assert.Equal(2000, row.strategy_qty);
            Assert.Equal(500L, row.strike_qty);
            Assert.Equal("2", row.strategy_status);
            Assert.Equal("稳健一号证券", (object)row.asset_acco_name);
            // The grids' actions turn the row back into a strategy.
            Assert.Equal(11, new StrategyInfo(row).AssetAccoNo);

            // A pushed change copied onto the row a grid keeps (and has selected).
            row.IsSelected = true;
            var pushed = new MotherOrderModel();
            pushed.Copy(row);
            pushed.strategy_status = "7";
            pushed.strike_qty = 2000;
            row.Copy(pushed);
            Assert.Equal("7", row.strategy_status);
            Assert.Equal(2000L, row.strike_qty);
            Assert.Equal(900001UL, row.strategy_id);
            Assert.True(row.IsSelected);
        }
    }
}
