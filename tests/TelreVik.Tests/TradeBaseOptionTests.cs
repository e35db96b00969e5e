/*
 * Feeds one market snapshot to an option quote row. The test checks which snapshot fields land in
 * which board columns, and that the row raises PropertyChanged while doing so.
 */
using LDsdkDefineEx;
using TradeBase.Option.Model;
using WELVAVEX.Client.DataCenter.Data;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The option quote board of TradeBase (023): a call or put row takes each market snapshot as
    /// the board shows it.
    /// </summary>
    public class TradeBaseOptionTests
    {
        [Fact]
        public void OptionRowShowsTheAskOnTheBuySideAndTheChangeAgainstSettlement()
        {
            var row = new OptionTQuotInfo(new CodeData { CodeInfo = new CodeInfo { CodeNo = 10001, ExchangeNo = 1001, Code = "10001", Name = "50ETF call", MinUnit = 10000 } });
            var changed = 0;
            row.PropertyChanged += (s, e) => changed++;

            row.UpdateQuot(new FutuLevelRealTimeData
            {
                AskPrice1 = 0.43, AskVolume1 = 5, BidPrice1 = 0.41, BidVolume1 = 7,
                Volume = 120, AveragePrice = 0.35, OpenInterest = 900,
                LastPrice = 0.42, PreSettlementPrice = 0.40,
            });

            // The board's buy column shows the snapshot's ask (0.43, 5), and its sell column shows
            // the bid (0.41).
            Assert.Equal(0.43, row.Buy1Price);
            Assert.Equal(5, row.Buy1Qty);
            Assert.Equal(0.41, row.Sell1Price);
            // 42 equals the volume of 120 times the average price of 0.35.
            Assert.Equal(42, row.StrikeAmount, 6);
            // 0.42 - 0.40 = 0.02 against the previous settlement, and 0.02 / 0.40 gives the 5.00%
            // string.
            Assert.Equal(0.02, row.Increase, 6);
            Assert.Equal("5.00%", row.IncreaseRatioStr);
            Assert.True(changed > 0);
        }
    }
}
