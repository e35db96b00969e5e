/*
 * Exercises two T0 screen objects that read shared static state. The close order reads the
 * contract list on ContractCodeCenter, and the cash bar reads T0SourceSumDataCenter.Instance. Each
 * test swaps that state for its own and puts the saved value back in finally, so other tests keep
 * the real data.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.T0Order;
using WELVAVEX.Client.T0Trade;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The T0 screens (019): the algorithm order that closes a position, the T0 cash bar.
    /// </summary>
    public class T0TradeTests
    {
        [Fact]
        public void ClosingAShortPositionBuysItAllBackAtTheCloseCostWithTheContractsSteps()
        {
            var saved = ContractCodeCenter.StockCodeInfos;
            ContractCodeCenter.StockCodeInfos = new System.Collections.Generic.List<StockCodeInfo>
            {
                new StockCodeInfo { StockCodeNo = 600000, Step_price = 0.01, MinQty = 100, MinUnit = 100 },
            };
            try
            {
                // A Holding_qty of -300 is a short position, so closing it is a buy of 300 at
                // Close_cost_price.
                var position = new T0PositionInfo { StockCodeNo = 600000, StockCode = "600000", Holding_qty = -300, Close_cost_price = 10.5 };

                var order = new T0AlgorithmPosiOrderModel(position);

                Assert.Equal((int)ENUM_TS_BUYSELL.ENUM_TS_BUY, order.Direction);
                Assert.Equal(300, order.OrderQty);
                Assert.Equal(300, order.MaxQty);
                Assert.Equal(10.5, order.OrderPrice);
                // The step price and lot size come from the contract entry whose StockCodeNo
                // matches, 600000 here.
                Assert.Equal(0.01, order.UnitPrice);
                Assert.Equal(100, order.MinUnit);
            }
            finally
            {
                ContractCodeCenter.StockCodeInfos = saved;
            }
        }

        [Fact]
        public void AClosedCashBarNoLongerFollowsTheSourceListsMarketValue()
        {
            T0SourceSumDataCenter saved = T0SourceSumDataCenter.Instance;
            T0SourceSumDataCenter.Instance = new T0SourceSumDataCenter();
            try
            {
                var bar = new T0CashViewModel();
                // UnInit runs before the publish. A bar that still followed the source list would
                // show 2500 in Holding_amt instead of 0.
                bar.UnInit();

                T0SourceSumDataCenter.Instance.PublishSourceMarketValue(2500);

                Assert.Equal(0.0, bar.T0SourceSumInfo.Holding_amt);
            }
            finally
            {
                T0SourceSumDataCenter.Instance = saved;
            }
        }
    }
}
