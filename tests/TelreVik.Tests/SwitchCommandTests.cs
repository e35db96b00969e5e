using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SwitchCommand.StandardBasketCommand;
using WELVAVEX.ClientPlugin;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The standard-basket command screens (016): the holdings the user picked on the benchmark
    /// account are handed to the command generator only when they are of the tradable (Easy)
    /// investment type; a pushed position reaches the picked holding without holding up the push.
    /// </summary>
    public class SwitchCommandTests
    {
        [Fact]
        public void OnlyTheTradableHoldingsOfTheSelectionAreHandedToTheCommandGenerator()
        {
            var center = StandardAccountCommandDataCenter.Instance;
            center.SelectPositionInfosChanged(new List<StockPositionInfo>
            {
                new StockPositionInfo { StockCode = "600000", Invest_type = 1 },
                new StockPositionInfo { StockCode = "600036", Invest_type = 2 },
            });

            Assert.Equal(new[] { "600000" }, center.GetSelectedPositionInfos().Select(p => p.StockCode).ToArray());
        }

        [Fact]
        public void APushedPosition_ReachesThePickedHolding_WithoutWaitingForTheScreenThread()
        {
            var center = StandardAccountCommandDataCenter.Instance;
            var held = new StockPositionInfo { StockCode = "600519", StockCodeNo = 600519, Exchange_no = 1, Product_No = 901, Exch_group_No = 902, AssetAccoNo = 903, Invest_type = 1, Current_qty = 100 };
            center.SelectPositionInfosChanged(new List<StockPositionInfo> { held });
            UIDispatcher saved = center.Dispatcher;
            var screen = new ScreenThread();
            center.Dispatcher = new UIDispatcher(screen);
            try
            {
                // The push comes on the connection's thread while the screen thread is busy.
                Task push = Task.Run(() => TraderDataCenterManager.Instance.InStockTradingDataCenter.UpdateStockPosition(new StockPositionInfoModel
                {
                    Stock_code = "600519", StockCodeNo = 600519, Exchange_no = 1, Product_No = 901, Exch_group_No = 902, AssetAccoNo = 903, Invest_type = 1, Current_qty = 300,
                }));
                Assert.True(push.Wait(2000));
                Assert.Single(center.GetSelectedPositionInfos());

                screen.Run();
                Assert.Equal(300d, held.Current_qty);
            }
            finally
            {
                screen.Run();
                center.Dispatcher = saved;
                center.SelectPositionInfosChanged(null);
            }
        }

        /// <summary>A screen's thread: what is handed to it runs only when it gets to it (Run).</summary>
        private class ScreenThread : SynchronizationContext
        {
            private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                work.Add(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                using (var done = new ManualResetEventSlim())
                {
                    work.Add(() => { d(state); done.Set(); });
                    done.Wait();
                }
            }

            public void Run()
            {
                Action action;
                while (work.TryTake(out action, 200))
                {
                    action();
                }
            }
        }
    }
}
