/*
 * Checks that a holding row built from a position record with no account attached keeps the
 * record's quantity, cost price and holding amount, and leaves the product number and net value at
 * zero, whichever constructor builds it.
 */
using TradeBase.BaseInfo;
using WELVAVEX.Client.DataCenter.Data;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The stock holding row of TradeBase (023), built from a position record.
    /// </summary>
    public class StockPosiInfoTests
    {
        [Fact]
        public void PositionWithoutAccount_KeepsItsQuantities_AndLeavesTheAccountFiguresAtZero()
        {
            StockPosiData posi = new StockPosiData
            {
                Code = new CodeData { CodeInfo = new CodeInfo { CodeNo = 5, ExchangeNo = 1, Code = "600000", StockUnit = "股" } },
                codeNo = 5,
                HoldQty = 1000,
                CostAmt = 9000.0,
                TodayCostAmt = 1000.0,
                MarketValue = 10000,
                RMBMarketValue = 10000,
            };

            // Both constructors are checked; the second one's extra figure of 1000000 changes none
            // of the asserted values, the product fields included.
            foreach (StockPosiInfo row in new[] { new StockPosiInfo(posi), new StockPosiInfo(posi, 1000000) })
            {
                Assert.Equal(1000, row.CurrentQty);
                Assert.Equal(10, row.CostPrice);
                Assert.Equal(10000, row.HoldingAmt);
                Assert.Equal(0, row.Product_No);
                Assert.Equal(0, row.ProductNAV);
            }
        }
    }
}
