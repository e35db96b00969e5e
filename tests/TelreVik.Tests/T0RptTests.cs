/*
 * Builds T0 report rows straight from the server's row models in their constructors. The tests
 * check the figures each row works out rather than copies.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.T0Rpt.DataObject;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The rows of the T0 reports (018) as they are built from the server's report rows: the
    /// account report's turnover, the holding report's overnight profit, the trade detail's close
    /// price.
    /// </summary>
    public class T0RptTests
    {
        [Fact]
        public void AccountRowTurnoverIsTheLongAndShortOpenAndCloseValues()
        {
            var source = new FuncrptL_4_2Model
            {
                total_long_open_posi_value = 100.0,
                total_short_open_posi_value = 50.0,
                total_long_close_posi_value = 120.0,
                total_short_close_posi_value = 40.0,
                total_realize_pandl = 35.5,
            };

            var row = new AccountPandlModel(source);

            // 100 + 50 + 120 + 40 = 310, the long and short opening values plus the long and short
            // closing values. The realized profit is carried over unchanged.
            Assert.Equal(310.0, row.trade_amt);
            Assert.Equal(35.5, row.realize_pandl);
        }

        [Fact]
        public void HoldingRowOvernightProfitIsTheCumulativeLessTheDays()
        {
            var row = new HoldingPandlModel(new FuncrptL_4_1Model { sum_realize_pandl = 500, realize_pandl = 320 });

            // The cumulative realized profit of 500, less the day's 320, gives 180.
            Assert.Equal(180.0, row.over_night_pandl);
        }

        [Fact]
        public void TradeDetailClosePriceIsCloseValueOverCloseQuantityAndZeroWhenNothingClosed()
        {
            var closed = new TradeDetail(new FunctdsecuL_6_201Model
            {
                close_posi_qty = 1000,
                close_posi_market_value = 10500,
                open_posi_date = 20261211,
            });
            var open = new TradeDetail(new FunctdsecuL_6_201Model { close_posi_qty = 0, close_posi_market_value = 0 });

            // 10500 / 1000 = 10.5. The opening date is carried into init_date unchanged.
            Assert.Equal(10.5, closed.close_posi_price);
            Assert.Equal(20261211, closed.init_date);
            // With a close quantity of 0, the close price is 0.0 rather than the result of a
            // division.
            Assert.Equal(0.0, open.close_posi_price);
        }
    }
}
