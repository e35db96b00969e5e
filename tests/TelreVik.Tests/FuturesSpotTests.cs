using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Threading;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.FuturesSpot;
using WELVAVEX.ClientPlugin;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The futures-spot order summary (010): its spreads are per contract unit, so a row whose
    /// futures contract is unknown shows no spread rather than dividing by nothing.
    /// </summary>
    public class FuturesSpotTests
    {
        [Fact]
        public void OrderSum_WithUnknownContract_ShowsNoSpreads()
        {
            var row = new FutuSpotOrderSumModel
            {
                ContractCode = "IF9999",
                DealPanKou = 12.5,
                ConsultPanKou = 7.5,
            };

            row.calcPanKou();

            Assert.Equal(0, row.DealPanKou);
            Assert.Equal(0, row.ConsultPanKou);
        }

        [Fact]
        public void CommandSum_ValuesAMarketPricedStockCommandAtItsActualPrice()
        {
            CommandOrderTests.WithHedgeContractAndEmptyCenters(centers =>
            {
                // 3000 shares commanded at market, valued at 10: 30000, or 100 a contract unit.
                centers.InStockTradingDataCenter.UpdateStockCommandInfo(new StockCommandInfoModel { Command_id = 1, Batch_no = 5, LimitActualPrice = 10, Command_qty = 3000 });
                var row = new FutuSpotCommandSumModel { CommandBatchNo = 5, ContractCode = "IF2612", FutuDealMarketValue = 1200000 };

                row.calcPanKou();

                Assert.Equal(3900, row.ConsultPanKou, 6);
            });
        }
    }

    /// <summary>
    /// The rollover and the synchronized hedge wait-order lists (010): pushes come on the data
    /// center's thread, and the list is the UI thread's; two pushes of one new row before the UI
    /// thread runs make one row.
    /// </summary>
    [Collection("Site configuration")]
    public class FutuExtensionWaitOrderTests : SiteServerTest
    {
        [Fact]
        public void TwoPushesOfANewRow_BeforeTheScreenThreadRuns_MakeOneRow()
        {
            SignIn();
            TraderDataCenterManager centers = TraderDataCenterManager.Instance;
            StockTradingDataCenter stock = centers.InStockTradingDataCenter;
            centers.InStockTradingDataCenter = new StockTradingDataCenter();
            var list = new FutuExtensionWaitOrderViewModel();
            var sync = new FutuSpotSyncWaitOrderViewModel();
            try
            {
                ObservableCollection<FutuExtensionWaitOrderModel> loaded = list.FutuExtensionWaitOrderList;
                ObservableCollection<FutuSpotSyncWaitOrderModel> syncLoaded = sync.FutuSpotSyncWaitOrderList;
                Assert.True(SpinWait.SpinUntil(() => list.FutuExtensionWaitOrderList != loaded && sync.FutuSpotSyncWaitOrderList != syncLoaded, 10000));
                var screen = new ScreenThread();
                list.Dispatcher = new UIDispatcher(screen);
                sync.Dispatcher = new UIDispatcher(screen);

                centers.InStockTradingDataCenter.UpdateFutuExtensionWaitOrder(new FuncpubL_19_424Model { row_id = 77, order_qty = 10 });
                centers.InStockTradingDataCenter.UpdateFutuExtensionWaitOrder(new FuncpubL_19_424Model { row_id = 77, order_qty = 12 });
                centers.InStockTradingDataCenter.UpdateFutuSpotSyncWaitOrder(new FuncpubL_19_412Model { row_id = 78, order_qty = 10 });
                centers.InStockTradingDataCenter.UpdateFutuSpotSyncWaitOrder(new FuncpubL_19_412Model { row_id = 78, order_qty = 12 });
                screen.Run();

                Assert.Equal(12, Assert.Single(list.FutuExtensionWaitOrderList, m => m.RowId == 77).OrderQty);
                Assert.Equal(12, Assert.Single(sync.FutuSpotSyncWaitOrderList, m => m.RowId == 78).OrderQty);
            }
            finally
            {
                list.UnInit();
                sync.UnInit();
                centers.InStockTradingDataCenter = stock;
            }
        }

        /// <summary>A screen's thread: what is handed to it runs only when it gets to it (Run).</summary>
        private class ScreenThread : SynchronizationContext
        {
            private readonly ConcurrentQueue<Action> work = new ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                work.Enqueue(() => d(state));
            }

            public void Run()
            {
                Action action;
                while (work.TryDequeue(out action))
                {
                    action();
                }
            }
        }
    }
}
