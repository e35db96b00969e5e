/*
 * Checks the StockRealTime rows that the price panels show. A stock quote pushed to
 * QuotationDataCenter reaches a subscribed T0 quote panel, whose row divides integer prices by
 * PriceUnit and exposes price levels, limits and decimals. A futures row takes its decimals from
 * the contract's step price. The split-levels screen derives its price band from the pushed quote.
 * Each test that registers with a shared singleton undoes that in a finally block, so later tests
 * start from the same state.
 */
using System.Collections.Generic;
using System.Linq;
using LDsdkDefineEx;
using MelviZo;
using TradeBase;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.T0Order;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The quote row (StockRealTime) the order screens' price panels show, made from a pushed
    /// market data record.
    /// </summary>
    public class RealTimeRowTests
    {
        /// <summary>
        /// Prices are integers over PriceUnit 1000, so 9100 reads as 9.1. Bids fall by 10 from
        /// 9050, asks rise by 10 from 9060, and only bid levels 1 and 5 carry volume. The code is
        /// padded with two NUL characters, which the row must strip.
        /// </summary>
        private static StockLevelRealTimeData Quote(string code)
        {
            return new StockLevelRealTimeData
            {
                StockCode = (code + "\0\0").ToCharArray(),
                PriceUnit = 1000,
                Decimal = 2,
                NewPrice = 9100,
                PrevClose = 9000,
                UpPrice = 9900,
                DownPrice = 9000,
                BuyPrice1 = 9050, BuyPrice2 = 9040, BuyPrice3 = 9030, BuyPrice4 = 9020, BuyPrice5 = 9010,
                SellPrice1 = 9060, SellPrice2 = 9070, SellPrice3 = 9080, SellPrice4 = 9090, SellPrice5 = 9100,
                BuyCount1 = 300, BuyCount5 = 500, SellCount1 = 200,
                Total = 12000,
            };
        }

        [Fact]
        public void T0QuotePanelShowsThePushedQuotesLastPriceLevelsLimitsAndDecimals()
        {
            var panel = new T0PanKouViewModel { StockCodeNo = 700001, Stock_code = "700001", Exchange_no = 1, Stock_name = "row test" };
            // Registers the panel before the push, so the center routes the 700001 quote on
            // exchange 1 to it.
            panel.ReqLastQuotation();
            try
            {
                QuotationDataCenter.Instance.OnPush(TopicType.QUOTE_REALTIME, new QuotationData { ExchangeNo = 1, Code = "700001", stockData = Quote("700001") });

                var row = panel.RealTimeData;
                Assert.Equal("700001", row.StockCode);
                object codeNo = row.StockCodeNo;
                // Comparing boxed values also requires StockCodeNo to hold an int, since a boxed
                // long never equals a boxed int.
                Assert.Equal<object>(700001, codeNo);
                Assert.Equal(9.1, row.LastPrice, 9);
                Assert.Equal(2, row.PriceDecimal);
                Assert.Equal(9.9, ContractCodeCenter.GetLimitMaxPrice(row), 9);
                Assert.Equal(9.0, row.LowerLimitPrice, 9);
                var bids = QuoteLevels.Read(row, true);
                var asks = QuoteLevels.Read(row, false);
                // Rounded to two places because dividing by PriceUnit can leave binary fraction
                // error.
                Assert.Equal(new[] { 9.05, 9.04, 9.03, 9.02, 9.01 }, bids.Select(l => System.Math.Round(l.Price, 2)));
                Assert.Equal(9.1, asks[4].Price, 9);
                // Bid volumes are 300 at level 1 and 500 at level 5, with levels 2 to 4 at zero,
                // so the five-level sum is 800.
                Assert.Equal(800, QuoteLevels.SumVolume(bids, 5));
                // With these arguments GetPrice returns the first ask, 9060 / 1000.
                Assert.Equal(9.06, row.GetPrice(false, true, 11, 21), 9);
                Assert.Equal(0, row.StopFlag);
            }
            finally
            {
                // Removing the panel keeps the singleton center from pushing to it in later tests.
                QuotationDataCenter.Instance.RemoveSubQuotation(panel);
            }
        }

        [Theory]
        [InlineData(0.2f, 1)]
        [InlineData(1f, 0)]
        [InlineData(0.05f, 2)]
        public void FuturesRowTakesItsDecimalsFromTheContractsStepPrice(float stepPrice, int decimals)
        {
            var quote = new FutuLevelRealTimeData
            {
                InstrumentID = "IF2612", LastPrice = 3912.4, PreSettlementPrice = 3900,
                UpperLimitPrice = 4290, LowerLimitPrice = 3510, BidPrice1 = 3912.2, AskPrice1 = 3912.6,
            };

            // A step of 0.2 gives one decimal, 1 gives none and 0.05 gives two, so the decimals
            // follow the places of the step price.
            var row = new StockRealTime(9, "IF2612", quote, stepPrice, null, 0);

            Assert.Equal(decimals, row.PriceDecimal);
            Assert.Equal(3912.2, row.GetPrice(true, false, 11, 21));
            Assert.Equal(3900, row.PrevSett);
            Assert.Equal(4290, row.UpperLimitPrice);
        }

        [Fact]
        public void SplitLevelsBandRunsNineStepsDownFromTheBestBidAndStopsAtTheLimitDown()
        {
            // Keeps the shared code list so the finally block can restore it.
            var saved = ContractCodeCenter.StockCodeInfos;
            // Registers 700002 so the split screen can resolve the code passed to SetStockCode.
            ContractCodeCenter.SetCodeInfos(new List<StockCodeInfo> { new StockCodeInfo { StockCodeNo = 700002, Exchange_no = 1, StockCode = "700002" } }, null);
            try
            {
                QuotationDataCenter.Instance.OnPush(TopicType.QUOTE_REALTIME, new QuotationData { ExchangeNo = 1, Code = "700002", stockData = Quote("700002") });
                var split = new SplitLevelsOrderParamViewModel();

                split.SetStockCode(new CodeInfo { CodeNo = 700002, ExchangeNo = 1, StockCode = "700002" });
                split.SplitPriceTypeInit();

                Assert.Equal(2, split.PriceDecimal);
                Assert.Equal(0.01, split.StepPrice, 9);
                // The band's top is the best bid, 9.05. Nine 0.01 steps down would reach 8.96,
                // which is below the 9.0 limit down, so the bottom stops at 9.0.
                Assert.Equal(9.05, split.MaxPrice, 9);
                Assert.Equal(9.0, split.MinPrice, 9);
            }
            finally
            {
                ContractCodeCenter.SetCodeInfos(saved, null);
            }
        }
    }
}
