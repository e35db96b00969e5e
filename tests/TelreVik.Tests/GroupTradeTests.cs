/*
 * Tests parts that run without the trading server. A StockTradingDataCenter takes its group
 * positions from a replaceable loader delegate and reports loads and pushed rows through events.
 * ClassHelper copies a received row onto the screen's record. The sell screen's position list,
 * after UnInit, no longer takes quotes that the QuotationDataCenter singleton pushes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LDsdkDefineEx;
using MelviZo;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.GroupTrade;
using WELVAVEX.ClientPlugin;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// What the group trading screens (012) rest on in the core: the securities desk's kept group
    /// positions, loaded by a query and replaced by pushed changes, and the copy of a received
    /// row onto the screen's record; and a closed sell screen's position list letting go of its
    /// quotes.
    /// </summary>
    public class GroupTradeTests
    {
        [Fact]
        public void GroupPositionsAreLoadedByTheQueryAndReplacedByAPushedChangeOfTheSameRow()
        {
            var center = new StockTradingDataCenter();
            // The loader stands in for the server query and returns two rows of group G1 that
            // differ in RowId and stock code.
            center.StockGroupPositionLoader = () => new List<StockGroupPositionModel>
            {
                new StockGroupPositionModel { RowId = 1UL, ComboCode = "G1", ProductNo = 10, ExchGroupNo = 2, AssetAccoNo = 3, StockCodeNo = 600000, PosiQty = 100 },
                new StockGroupPositionModel { RowId = 2UL, ComboCode = "G1", ProductNo = 10, ExchGroupNo = 2, AssetAccoNo = 3, StockCodeNo = 600036, PosiQty = 200 },
            };
            List<StockGroupPositionModel> loaded = null;
            StockGroupPositionModel pushed = null;
            // The handlers capture what the center raises: the whole list on a query, and the
            // single row on a push.
            center.OnStockGroupPositionRecevied += rows => loaded = rows;
            center.OnStockGroupPositionUpdate += row => pushed = row;

            center.QueryStockGroupPositionInfo();
            var change = new StockGroupPositionModel { RowId = 1UL, ComboCode = "G1", ProductNo = 10, ExchGroupNo = 2, AssetAccoNo = 3, StockCodeNo = 600000, PosiQty = 300 };
            // The change has RowId 1, the same as the first loaded row, so it replaces that row
            // instead of being added. The kept quantities go from 100, 200 to 300, 200, with order
            // and count unchanged.
            center.UpdateStockGroupPosition(change);

            Assert.Equal(2, loaded.Count);
            // The center raises the very instance it was given, not a copy.
            Assert.Same(change, pushed);
            Assert.Equal(new[] { 300, 200 }, center.GetStockGroupPosiInfos().Select(p => p.PosiQty).ToArray());
        }

        [Fact]
        public void AReceivedRowIsCopiedOntoTheScreensRecordByPropertyName()
        {
            var received = new StockGroupUnitModel { ComboCode = "G7", CombName = "blue chips" };
            var shown = new StockGroupUnitModel { ComboCode = "G7", CombName = "old name" };

            // Properties are copied by name onto the existing target, which stays a separate
            // object from the source.
            ClassHelper<StockGroupUnitModel>.CopyTProperty(received, ref shown);

            Assert.Equal("blue chips", shown.CombName);
            Assert.NotSame(received, shown);
        }

        [Fact]
        public void TheSellScreensPositionList_OnceClosed_GetsNoMoreQuotes()
        {
            // Passing null to UIDispatcher means there is no UI thread, so the view model's work
            // runs at once.
            var vm = new StockGroupSellTradePosiViewModel { Dispatcher = new UIDispatcher(null) };
            var held = new StockGroupPositionModelForTrade { StockCode = "600998" };
            vm.StockGroupInComeInfos.Add(new StockGroupInComeModel { StockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade> { held } });
            // As the listed position subscribes it.
            QuotationDataCenter.Instance.SubQuotation(new List<SubQuotationCode> { new SubQuotationCode { ExchangeNo = 1, Code = "600998" } }, vm);

            // UnInit comes before the push; a still-subscribed list would otherwise set LastPrice
            // on the held position.
            vm.UnInit();
            QuotationDataCenter.Instance.OnPush(TopicType.QUOTE_REALTIME, new QuotationData { ExchangeNo = 1, Code = "600998", stockData = new StockLevelRealTimeData() });

            // The cast to object lets Assert.Null check LastPrice whatever its declared type.
            Assert.Null((object)held.LastPrice);
        }
    }
}
