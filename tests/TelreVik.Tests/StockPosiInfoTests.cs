/*
 * Checks that StockPosiInfo rows built from a StockPosiData record carry over quantity, cost price
 * and holding amount, with or without the extra numeric constructor argument. The second test
 * swaps the shared HKExchangeRateDataCenter rate for fixed values and puts the old one back
 * afterwards, so that a Hong Kong dollar cost price can be checked against known numbers.
 */
using TradeBase.BaseInfo;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Request;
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

            // Both constructor forms go through the same assertions, so passing 1000000 as the
            // second argument must not change any figure checked here.
            foreach (StockPosiInfo row in new[] { new StockPosiInfo(posi), new StockPosiInfo(posi, 1000000) })
            {
                Assert.Equal(1000, row.CurrentQty);
                // The expected 10 equals (CostAmt 9000 + TodayCostAmt 1000) / HoldQty 1000.
                Assert.Equal(10, row.CostPrice);
                // The expected 10000 matches the record's MarketValue.
                Assert.Equal(10000, row.HoldingAmt);
                Assert.Equal(0, row.Product_No);
                Assert.Equal(0, row.ProductNAV);
            }
        }

        [Fact]
        public void ConnectPosition_TakesItsCostBackToHongKongDollarsAtTheConnectRate()
        {
            FuncpubL_1_3Model kept = HKExchangeRateDataCenter.Instance.HKExchangeRate;
            HKExchangeRateDataCenter.Instance.HKExchangeRate = new FuncpubL_1_3Model
            {
                sh_hk_buy_ref_rate = 0.89, sh_hk_sell_ref_rate = 0.91, sz_hk_buy_ref_rate = 0.88, sz_hk_sell_ref_rate = 0.92,
            };
            try
            {
                StockPosiData posi = new StockPosiData
                {
                    Code = new CodeData { CodeInfo = new CodeInfo { CodeNo = 7, ExchangeNo = 3, Code = "00700", StockUnit = "股", CurrencyType = "HKD" } },
                    codeNo = 7,
                    HoldQty = 1000,
                    CostAmt = 8000.0,
                    TodayCostAmt = 1000.0,
                    MarketValue = 10000,
                    RMBMarketValue = 9000,
                };

                foreach (StockPosiInfo row in new[] { new StockPosiInfo(posi), new StockPosiInfo(posi, 1000000) })
                {
                    // The expected 9 equals (8000 + 1000) / 1000, and six decimal places absorb
                    // floating point rounding.
                    Assert.Equal(9, row.CostPrice, 6);
                    // The expected 10 equals the cost price of 9 divided by 0.90, which is the
                    // average of each market's buy and sell rates set above.
                    Assert.Equal(10, row.CostPriceOriginal, 6);
                }
            }
            finally
            {
                // Restoring the singleton's rate keeps the fixed values from reaching other tests
                // that read it.
                HKExchangeRateDataCenter.Instance.HKExchangeRate = kept;
            }
        }
    }
}
