using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.T0Trade;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The T0 algorithm screens (019): the order that closes a position.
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
                var position = new T0PositionInfo { StockCodeNo = 600000, StockCode = "600000", Holding_qty = -300, Close_cost_price = 10.5 };

                var order = new T0AlgorithmPosiOrderModel(position);

                Assert.Equal((int)ENUM_TS_BUYSELL.ENUM_TS_BUY, order.Direction);
                Assert.Equal(300, order.OrderQty);
                Assert.Equal(300, order.MaxQty);
                Assert.Equal(10.5, order.OrderPrice);
                Assert.Equal(0.01, order.UnitPrice);
                Assert.Equal(100, order.MinUnit);
            }
            finally
            {
                ContractCodeCenter.StockCodeInfos = saved;
            }
        }
    }
}
