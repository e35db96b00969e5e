using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// What the group trading screens (012) rest on in the core: the securities desk's kept group
    /// positions, loaded by a query and replaced by pushed changes, and the copy of a received
    /// row onto the screen's record. The screens themselves do not compile yet (see the README),
    /// so no test goes through them.
    /// </summary>
    public class GroupTradeTests
    {
        [Fact]
        public void GroupPositionsAreLoadedByTheQueryAndReplacedByAPushedChangeOfTheSameRow()
        {
            var center = new StockTradingDataCenter();
            center.StockGroupPositionLoader = () => new List<StockGroupPositionModel>
            {
                new StockGroupPositionModel { RowId = 1UL, ComboCode = "G1", ProductNo = 10, ExchGroupNo = 2, AssetAccoNo = 3, StockCodeNo = 600000, PosiQty = 100 },
                new StockGroupPositionModel { RowId = 2UL, ComboCode = "G1", ProductNo = 10, ExchGroupNo = 2, AssetAccoNo = 3, StockCodeNo = 600036, PosiQty = 200 },
            };
            List<StockGroupPositionModel> loaded = null;
            StockGroupPositionModel pushed = null;
            center.OnStockGroupPositionRecevied += rows => loaded = rows;
            center.OnStockGroupPositionUpdate += row => pushed = row;

            center.QueryStockGroupPositionInfo();
            var change = new StockGroupPositionModel { RowId = 1UL, ComboCode = "G1", ProductNo = 10, ExchGroupNo = 2, AssetAccoNo = 3, StockCodeNo = 600000, PosiQty = 300 };
            center.UpdateStockGroupPosition(change);

            Assert.Equal(2, loaded.Count);
            Assert.Same(change, pushed);
            Assert.Equal(new[] { 300, 200 }, center.GetStockGroupPosiInfos().Select(p => p.PosiQty).ToArray());
        }

        [Fact]
        public void AReceivedRowIsCopiedOntoTheScreensRecordByPropertyName()
        {
            var received = new StockGroupUnitModel { ComboCode = "G7", CombName = "blue chips" };
            var shown = new StockGroupUnitModel { ComboCode = "G7", CombName = "old name" };

            ClassHelper<StockGroupUnitModel>.CopyTProperty(received, ref shown);

            Assert.Equal("blue chips", shown.CombName);
            Assert.NotSame(received, shown);
        }
    }
}
