/*
 * Exercises the client's in-memory data centers through their public calls. A push is accepted
 * only for the center's own topic, and it replaces the kept record with the same key instead of
 * adding one. Look-ups answer from what was filled, and data-change publication reaches only
 * subscribers of the matching filter. Some tests build fresh centers, while others go through
 * shared statics and singletons (DataChangedHelper, WorkDispatcher.CurrWorkDispatcher,
 * DataToNoMap.Instance, QuotationDataCenter.Instance, QuotationDC.Instance) whose state lasts for
 * the rest of the run. The theories fix CalculateHelper's numeric rules with worked inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MelviZo;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The data centers of 024: pushed updates, look-ups, data-change events, background work
    /// and the quantity and price rules of CalculateHelper.
    /// </summary>
    public class DataCenterTests
    {
        /// <summary>
        /// Every position shares one account key (product 1, asset account 11, exchange group 111),
        /// so records differ only by stock code number and quantity, and the code number decides
        /// which record a push replaces.
        /// </summary>
        private static StockPositionInfoModel Position(int codeNo, double qty)
        {
            return new StockPositionInfoModel { Product_No = 1, AssetAccoNo = 11, Exch_group_No = 111, StockCodeNo = codeNo, Current_qty = qty };
        }

        [Fact]
        public void PushedPositionReplacesTheRecordAndRaisesItsEvent()
        {
            var center = new StockTradingDataCenter();
            // Two positions are loaded first so the push can be seen replacing one of them in
            // place rather than adding a third.
            center.ReceiveStockPositions("", new List<StockPositionInfoModel> { Position(600000, 1000), Position(600001, 500) });
            StockPositionInfoModel raised = null;
            // The handler is attached after the load, so only the push can set raised.
            center.OnStockPositionUpdate += p => raised = p;

            Assert.True(center.OnPush(TopicType.SECU_ASACPOSI, Position(600000, 1200)));

            List<StockPositionInfoModel> kept = center.GetStockPositionInfo();
            // The count stays 2: code 600000 goes from 1000 to 1200 while 600001 keeps its 500.
            Assert.Equal(2, kept.Count);
            Assert.Equal(1200, kept.Single(p => p.StockCodeNo == 600000).Current_qty);
            Assert.Equal(600000, raised.StockCodeNo);
            // The same record under a topic this center does not handle is refused with false.
            Assert.False(center.OnPush(TopicType.QUOTE_UPDATE, Position(600000, 1)));
        }

        [Fact]
        public void PushedCapitalIsWhatACashQueryAnswers()
        {
            // The center is built for the stock capital topic, and the push of the futures capital
            // topic below is expected to be refused.
            var center = new AccountDataCenter(TopicType.SECU_ASACCAPITAL);
            center.ReceiveAccounts(new List<AccountModel> { new AccountModel { Product_No = 1, AssetAccoNo = 11, Exch_group_No = 111 } });
            AccountModel updated = null;
            center.OnAccountUpdated += a => updated = a;
            var answers = new List<AccountModel>();
            // A failed answer is stored as null, so both queries' outcomes and their order can be
            // compared in one list.
            center.OnAccountForQueryUpdated += (type, a, ok, error) => answers.Add(ok ? a : null);

            var pushed = new AccountModel { Product_No = 1, AssetAccoNo = 11, Exch_group_No = 111 };
            Assert.True(center.OnPush(TopicType.SECU_ASACCAPITAL, pushed));
            Assert.False(center.OnPush(TopicType.FUTU_ASACCAPITAL, new AccountModel()));
            // These numbers match the kept account (group 111, product 1, asset account 11), so
            // this query is expected to answer with the pushed account.
            center.QueryCash(default(WELVAVEX.Client.Commom.Enums.ClientType), 111, 1, 11);
            // This differs only in 111 becoming 112, so no account matches and the answer is the
            // failure recorded as null.
            center.QueryCash(default(WELVAVEX.Client.Commom.Enums.ClientType), 112, 1, 11);

            // Assert.Same shows that the center keeps and raises the pushed object itself.
            Assert.Same(pushed, updated);
            // The push replaced the loaded account instead of adding a second one.
            Assert.Single(center.GetAccounts());
            Assert.Equal(new[] { pushed, null }, answers);
        }

        [Fact]
        public void CenterUpdatePublishesToSubscribersOfItsFilterUntilUnsubscribed()
        {
            var center = new CommandDC();
            var received = new List<DataChangedEventArgs<CommandData>>();
            // DataChangedHelper is static, so this subscription would outlive the test without the
            // Unsubscribe below; the token is what identifies it there.
            var token = DataChangedHelper.Subscribe<CommandData>(FilterData.Operator, received.Add);

            // CommandDC.Update is expected to publish under the Operator filter, which is the only
            // event received.
            center.Update(new CommandData { CommandId = 7, CommandQty = 1000 });
            // This is published under the Program filter, so it must not reach the Operator
            // subscriber.
            DataChangedHelper.Publish(new List<CommandData> { new CommandData { CommandId = 8 } }, FilterData.Program);
            DataChangedHelper.Unsubscribe<CommandData>(token);
            // After unsubscribing, this update is not delivered, which leaves exactly one event,
            // for id 7.
            center.Update(new CommandData { CommandId = 9 });

            Assert.Single(received);
            Assert.Equal(7UL, received[0].Datas.Single().CommandId);
        }

        [Fact]
        public void CenterAnswersLookUpsAfterItIsFilled()
        {
            var center = new CommandDC();
            center.Update(new List<CommandData>
            {
                new CommandData { CommandId = 1, BatchNo = 10, CommandQty = 100 },
                new CommandData { CommandId = 2, BatchNo = 10, CommandQty = 200 },
                new CommandData { CommandId = 3, BatchNo = 20, CommandQty = 300 },
            });
            // Updating an existing CommandId replaces that record, so the count stays 3 and id 2
            // now has 250.
            center.Update(new CommandData { CommandId = 2, BatchNo = 10, CommandQty = 250 });

            Assert.Equal(250, center.FastFindFirst(2).CommandQty);
            Assert.Null(center.FastFindFirst(4));
            // The sequence comparison also checks order: batch 10 comes back as 1 then 2.
            Assert.Equal(new ulong[] { 1, 2 }, center.FindAll(c => c.BatchNo == 10).Select(c => c.CommandId));
            Assert.Equal(3, center.AllData().Count);
        }

        /// <summary>
        /// This row type adds no members, so the test sees only the selection behaviour of
        /// BaseSelectBindModel&lt;CommandData&gt;.
        /// </summary>
        private class CommandRow : BaseSelectBindModel<CommandData>
        {
        }

        [Fact]
        public void RowTellsItsGridOfEachSelectionChangeButNotOfABulkOne()
        {
            var row = new CommandRow();
            var told = new List<bool>();
            row.IsSelected_ChangedHandler += (sender, selected) => told.Add(selected);

            // Trace: this set raises true, and the repeat set does not raise because the value is
            // unchanged. MultiChangeIsSelected(false) changes it silently, and the last set raises
            // true again since the value goes from false to true, which gives [true, true].
            row.IsSelected = true;
            row.IsSelected = true;
            row.MultiChangeIsSelected(false);
            row.IsSelected = true;

            Assert.Equal(new[] { true, true }, told);
            Assert.True(row.IsSelected);
        }

        [Fact]
        public void WorkOfOneKeyRunsInQueuedOrder()
        {
            var done = new List<int>();
            var finished = new ManualResetEventSlim();
            // The returned id is used here only as the dispatcher queue key.
            int key = CalculateHelper.GetPluginId();
            for (int i = 0; i < 50; i++)
            {
                int n = i;
                // All 50 jobs go under one key, and the test expects them to run one after another
                // in the order queued.
                WorkDispatcher.CurrWorkDispatcher.BeginInvoke(key, () =>
                {
                    if (n == 10)
                    {
                        // Job 10 throws, and the jobs after it are still expected to run, so one
                        // failure does not stop the key's queue.
                        throw new InvalidOperationException("a failing job");
                    }
                    // The jobs run off the test thread, so the shared list is locked.
                    lock (done)
                    {
                        done.Add(n);
                    }
                    if (n == 49)
                    {
                        // Because order is kept, when job 49 runs every earlier job has already
                        // finished.
                        finished.Set();
                    }
                });
            }
            // The five-second bound makes a stalled queue fail the test instead of hanging it.
            Assert.True(finished.Wait(5000));
            // The expected sequence is 0 to 49 without 10, which is 49 values in ascending order.
            Assert.Equal(Enumerable.Range(0, 50).Where(n => n != 10), done);
        }

        private class QuoteScreen : IQuotaCallBack
        {
            public readonly List<QuotationData> Received = new List<QuotationData>();

            public void OnQuotationRecevied(QuotationData obj)
            {
                Received.Add(obj);
            }
        }

        [Fact]
        public void PushedQuotationIsKeptAndReachesTheScreensOfItsCode()
        {
            var center = new QuotationDataCenter();
            var screen = new QuoteScreen();
            var other = new QuoteScreen();
            // The screen subscribes to exchange 1 code 600000 (code number 5), and the other
            // screen subscribes to exchange 2 code 000001, so only the first matches the pushes
            // below.
            center.SubQuotation(new List<SubQuotationCode> { new SubQuotationCode { ExchangeNo = 1, Code = "600000", StockCodeNo = 5 } }, screen);
            center.SubQuotation(0, 2, "000001", other);

            Assert.True(center.OnPush(TopicType.QUOTE_REALTIME, new QuotationData { ExchangeNo = 1, Code = "600000" }));
            // After removal the second push is not delivered, which leaves the screen with exactly
            // one quotation.
            center.RemoveSubQuotation(screen);
            center.OnPush(TopicType.QUOTE_REALTIME, new QuotationData { ExchangeNo = 1, Code = "600000" });

            Assert.Single(screen.Received);
            Assert.Empty(other.Received);
            // The kept quotation is found by the same code number, exchange and code; a code never
            // pushed gives null.
            Assert.Equal("600000", center.GetLastQuotation(5, 1, "600000").Code);
            Assert.Null(center.GetLastQuotation(6, 1, "600001"));
        }

        [Fact]
        public void CodeTablesAnswerLookUpsByNumberAndByExchangeAndCode()
        {
            // SetCodeInfos is static and fills the shared DataToNoMap.Instance that the look-ups
            // below read.
            ContractCodeCenter.SetCodeInfos(
                new List<StockCodeInfo>
                {
                    new StockCodeInfo { StockCodeNo = 5, Exchange_no = 1, StockCode = "600000" },
                    new StockCodeInfo { StockCodeNo = 6, Exchange_no = 2, StockCode = "000001" },
                },
                new List<ContractCodeInfo> { new ContractCodeInfo { Contrc_code_no = 9, Exchange_no = 3, Contract_code = "IF2612" } });

            Assert.Equal("600000", DataToNoMap.Instance.GetStockCodeByNo(5).StockCode);
            Assert.Equal(6, DataToNoMap.Instance.GetStockCodeByStr(2, "000001").StockCodeNo);
            // The same code under another exchange is not found, so the key is the exchange and
            // code pair, not the code alone.
            Assert.Null(DataToNoMap.Instance.GetStockCodeByStr(1, "000001"));
            Assert.Equal("IF2612", DataToNoMap.Instance.GetContractCodeInfo(9).Contract_code);

            var codes = new CodeDC();
            codes.Update(new CodeData { CodeInfo = new CodeInfo { CodeNo = 5, ExchangeNo = 1, StockCode = "600000" } });
            // CodeDC is looked up by the same exchange and code pair, so exchange 2 misses.
            Assert.Equal(5, codes.FastFindFirst(1, "600000").CodeInfo.CodeNo);
            Assert.Null(codes.FastFindFirst(2, "600000"));
        }

        [Theory]
        [InlineData(1, "688001", true)]
        [InlineData(1, "689009", true)]
        [InlineData(2, "688001", false)]
        [InlineData(1, "600000", false)]
        public void StarMarketCodesAreShanghai688And689(int exchangeNo, string code, bool expected)
        {
            // From the data, a code on exchange 1 starting 688 or 689 counts, while the same code
            // on exchange 2 or a 600 code does not.
            Assert.Equal(expected, ContractCodeCenter.IsSTARMarketCode(exchangeNo, code));
        }

        [Theory]
        [InlineData(0, 10.5)]
        [InlineData(2, 10.0)]
        [InlineData(11, 10.49)]
        [InlineData(21, 10.51)]
        [InlineData(99, 0.0)]
        public void QuotationPriceByTypeIsTheRawPriceOverItsUnit(int priceType, double expected)
        {
            // Raw prices are integers in PriceUnit parts, so for example 10500 / 1000 = 10.5. Type
            // 0 gives NewPrice, 2 gives PrevClose 10.0, 11 gives BuyPrice1 10.49, and 21 gives
            // SellPrice1 10.51; an unlisted type such as 99 gives 0.
            var quote = new LDsdkDefineEx.StockLevelRealTimeData { PriceUnit = 1000, NewPrice = 10500, PrevClose = 10000, BuyPrice1 = 10490, SellPrice1 = 10510 };
            Assert.Equal(expected, ContractCodeCenter.GetQutationPriceByPriceType(priceType, quote, 1), 9);
        }

        [Fact]
        public void LastPriceIsTheKeptQuotationsLatestPrice()
        {
            // The push goes into the shared quotation singleton, and QuotationDC.Instance is
            // expected to answer from it.
            QuotationDataCenter.Instance.OnPush(TopicType.QUOTE_UPDATE, new QuotationData
            {
                ExchangeNo = 1,
                Code = "601398",
                stockData = new LDsdkDefineEx.StockLevelRealTimeData { PriceUnit = 1000, NewPrice = 5230 },
            });
            QuotationDataCenter.Instance.OnPush(TopicType.QUOTE_UPDATE, new QuotationData
            {
                ExchangeNo = 3,
                Code = "IF2612",
                futuData = new LDsdkDefineEx.FutuLevelRealTimeData { LastPrice = 3912.4 },
            });

            // A stock price is divided by its unit (5230 / 1000 = 5.23), a futures LastPrice is
            // used as is, and an unknown code gives 0.
            Assert.Equal(5.23, QuotationDC.Instance.GetLastPrice(1, "601398"), 9);
            Assert.Equal(3912.4, QuotationDC.Instance.GetLastPrice(3, "IF2612"), 9);
            Assert.Equal(0.0, QuotationDC.Instance.GetLastPrice(1, "000000"), 9);
        }

        [Theory]
        [InlineData(12.9, 12)]
        [InlineData(-12.9, -12)]
        [InlineData(0.29 * 100, 29)]
        [InlineData(double.NaN, 0)]
        [InlineData(double.PositiveInfinity, 0)]
        public void ConvertToInt64CutsToTheWholePart(double value, long expected)
        {
            // The whole part is taken toward zero, so 12.9 gives 12 and -12.9 gives -12. 0.29 *
            // 100 is 28.999999999999996 in double, yet 29 is expected, so tiny binary error is
            // absorbed rather than cut off. NaN and infinity give 0.
            Assert.Equal(expected, CalculateHelper.ConvertToInt64(value));
        }

        [Theory]
        [InlineData(12.5, 13)]
        [InlineData(12.49, 12)]
        [InlineData(-12.5, -13)]
        public void ConvertToRoundInt64RoundsHalvesAwayFromZero(double value, long expected)
        {
            // Halves round away from zero (12.5 to 13, -12.5 to -13), and 12.49 rounds down to 12.
            Assert.Equal(expected, CalculateHelper.ConvertToRoundInt64(value));
        }

        [Theory]
        [InlineData(2.515, 0)]
        [InlineData(2.513, 3)]
        public void ConvertToIntOfAPriceInThousandthsKeepsItsLastDigit(double price, int remainder)
        {
            // Whatever small binary error price * 1000 carries, 2.515 must become 2515 (remainder
            // 0 mod 5) and 2.513 must become 2513 (remainder 3).
            Assert.Equal(remainder, CalculateHelper.ConvertToInt(price * 1000) % 5);
        }

        [Theory]
        [InlineData(40.0, true)]
        [InlineData(0.0000001, false)]
        [InlineData(0.0, false)]
        [InlineData(-50.0, false)]
        public void ZeroJudgePassesOnlyValuesAboveZero(double value, bool expected)
        {
            // 0.0000001 is treated as zero, so only clearly positive values pass; zero and
            // negatives fail.
            Assert.Equal(expected, CalculateHelper.ZeroJudge(value));
        }

        [Theory]
        [InlineData(0.0000001, true)]
        [InlineData(-0.0000001, true)]
        [InlineData(100, false)]
        public void IsZeroIgnoresSign(double value, bool expected)
        {
            // Tiny values of either sign count as zero.
            Assert.Equal(expected, CalculateHelper.IsZero(value));
        }

        [Theory]
        [InlineData(10.26, 0.05, 2, 10.25)]
        [InlineData(10.28, 0.05, 2, 10.30)]
        [InlineData(3.1415, 0.001, 3, 3.142)]
        public void GetHKPriceSnapsToTheTickStep(double price, double step, int decimals, double expected)
        {
            // The price snaps to the nearest multiple of the step: 10.26 is 0.01 from 10.25 and
            // 0.04 from 10.30, so it gives 10.25, and 10.28 gives 10.30.
            Assert.Equal(expected, CalculateHelper.GetHKPrice(price, step, decimals), 9);
        }

        [Theory]
        [InlineData(0.001, 3)]
        [InlineData(0.05, 2)]
        [InlineData(0.5, 1)]
        [InlineData(1.0, 0)]
        public void GetPrecisionCountsTheDecimalsOfTheStep(double step, int expected)
        {
            // The result is the number of decimals in the step: 0.001 gives 3, 0.05 gives 2, 0.5
            // gives 1 and 1.0 gives 0.
            Assert.Equal(expected, CalculateHelper.GetPrecision(step));
        }

        [Fact]
        public void StrategyWindowSkipsTheMiddayBreak()
        {
            DateTime begin = new DateTime(2026, 12, 14, 11, 0, 0), end = begin;
            string error = "";
            // A 60-minute window from 11:00 is expected to end at 13:30. That is consistent with
            // 30 minutes up to 11:30, then the remaining 30 from 13:00.
            Assert.True(CalculateHelper.GetStrategySAET(60, ref begin, ref end, ref error, 1));
            Assert.Equal(new DateTime(2026, 12, 14, 11, 0, 0), begin);
            Assert.Equal(new DateTime(2026, 12, 14, 13, 30, 0), end);

            begin = new DateTime(2026, 12, 14, 14, 30, 0);
            // A window starting at 14:30 is refused, and a non-empty error is expected.
            Assert.False(CalculateHelper.GetStrategySAET(60, ref begin, ref end, ref error, 1));
            Assert.NotEqual("", error);
        }

        [Fact]
        public void RemoveNotNumberKeepsTheDigits()
        {
            // Both the dot and the letter suffix are dropped, and only the digits remain.
            Assert.Equal("600000", CalculateHelper.RemoveNotNumber("600000.SH"));
        }
    }
}
