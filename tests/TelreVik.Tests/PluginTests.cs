/*
 * Tests parts of the plugin code that run without a server or a window. TableFile.Write is run
 * with .xlsx and .csv paths, and the files are read back with NPOI or as raw bytes. UIDispatcher
 * is driven both from a worker through a private single-thread SynchronizationContext and with no
 * UI thread at all. Also covered are ViewModelBase.SetProperty with a lambda, QuoteLevels on a
 * private Quote type, and StockQuotationItem rows that each read the row before them. Unlike the
 * server tests, the class joins no collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using LDsdkDefineEx;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using WELVAVEX.Client.PanKou;
using WELVAVEX.ClientPlugin;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The WPF-free parts of the plugin base (025) and the quote panels (026): the grid export's
    /// file writing, the view models' dispatcher and SetProperty, the panels' reading of a quote,
    /// the tick rows. The windows, message boxes and panels themselves need WPF and don't run
    /// under Mono.
    /// </summary>
    public class PluginTests
    {
        [Fact]
        public void Export_ToXlsx_WritesHeaderThenRows_NumbersAsNumbers()
        {
            // A random name in the temp folder keeps concurrent runs apart. The extension is what
            // the two export tests vary.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            try
            {
                // The header is written as row 0 and each list becomes one following row in order.
                TableFile.Write(path, new[] { "代码", "数量" }, new List<IList<object>>
                {
                    new List<object> { "600000", 1500 },
                    new List<object> { "000001", 2.5 },
                });

                using (var stream = File.OpenRead(path))
                {
                    var sheet = new XSSFWorkbook(stream).GetSheetAt(0);
                    Assert.Equal("代码", sheet.GetRow(0).GetCell(0).StringCellValue);
                    Assert.Equal("600000", sheet.GetRow(1).GetCell(0).StringCellValue);
                    // The int 1500 becomes a numeric cell, while strings such as "600000" stay
                    // text cells.
                    Assert.Equal(CellType.Numeric, sheet.GetRow(1).GetCell(1).CellType);
                    Assert.Equal(2.5, sheet.GetRow(2).GetCell(1).NumericCellValue);
                    // LastRowNum is zero-based: a header plus two rows gives 2.
                    Assert.Equal(2, sheet.LastRowNum);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so no file is left behind.
                File.Delete(path);
            }
        }

        [Fact]
        public void Export_ToCsv_QuotesFieldsWithCommasAndQuotes_InUtf8WithMark()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            try
            {
                TableFile.Write(path, new[] { "名称", "备注" }, new List<IList<object>>
                {
                    new List<object> { "浦发银行", "a,b \"c\"" },
                });

                var bytes = File.ReadAllBytes(path);
                // EF BB BF is the UTF-8 byte order mark, which must come first.
                Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, new[] { bytes[0], bytes[1], bytes[2] });
                // Decoding starts after the 3-byte mark. A field containing a comma or quote is
                // wrapped in quotes with inner quotes doubled, so a,b "c" becomes "a,b ""c""".
                // Every line ends with CRLF, the last one included.
                Assert.Equal("名称,备注\r\n浦发银行,\"a,b \"\"c\"\"\"\r\n", new UTF8Encoding(false).GetString(bytes, 3, bytes.Length - 3));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Dispatcher_InvokeFromAWorker_RunsOnTheViewModelsThread_AndBringsBackItsError()
        {
            // Disposing completes the work queue and joins the thread, so the loop thread ends
            // with the test.
            using (var ui = new SingleThreadContext())
            {
                // The dispatcher is built on the context's thread, the same thread the Invoke
                // below is shown to run on.
                var dispatcher = ui.Run(() => new UIDispatcher());
                int ranOn = 0;

                dispatcher.Invoke(() => ranOn = Thread.CurrentThread.ManagedThreadId, "test", 1);
                // The exception raised on the UI thread comes back to the calling thread with its
                // type and message.
                var error = Assert.Throws<InvalidOperationException>(() => dispatcher.Invoke(() => throw new InvalidOperationException("boom")));

                Assert.Equal(ui.ThreadId, ranOn);
                Assert.Equal("boom", error.Message);
                // The test thread is not the dispatcher's thread, so CheckAccess is false.
                Assert.False(dispatcher.CheckAccess());
            }
        }

        [Fact]
        public void Dispatcher_WithoutAUIThread_RunsActionsAtOnce()
        {
            // With null there is no UI thread. BeginInvoke runs the action before returning, so
            // "begin" precedes "after".
            var dispatcher = new UIDispatcher(null);
            var order = new List<string>();

            dispatcher.BeginInvoke(() => order.Add("begin"));
            order.Add("after");

            Assert.Equal(new[] { "begin", "after" }, order);
        }

        [Fact]
        public void SetProperty_ByExpression_RaisesTheNameOfTheProperty_OnlyOnChange()
        {
            var model = new NamedModel();
            var raised = new List<string>();
            ((INotifyPropertyChanged)model).PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            model.Code = "600000";
            // Setting the same value again raises nothing, so exactly one event is seen, named
            // "Code" from the lambda.
            model.Code = "600000";

            Assert.Equal(new[] { "Code" }, raised);
        }

        [Fact]
        public void Panel_ReadsTheLevelsOfAQuote_AndSumsVolumeDownToTheClickedLevel()
        {
            // Only two prices and three volumes are set, mixing double, nullable and int members
            // and one field.
            var quote = new Quote { BuyPrice1 = 10.01, BuyPrice2 = 10.0, BuyVolume1 = 300, BuyVolume2 = 500, BuyVolume3 = 700 };

            var buy = QuoteLevels.Read(quote, true);

            // Read always yields five levels, and those without a price read as 0, as buy[2]
            // shows.
            Assert.Equal(5, buy.Count);
            Assert.Equal(10.01, buy[0].Price);
            Assert.Equal(0, buy[2].Price);
            // 300 + 500 = 800, so the sum down to level 2 covers the first two levels and leaves
            // out BuyVolume3's 700.
            Assert.Equal(800, QuoteLevels.SumVolume(buy, 2));
            // A null quote still gives levels with zero prices.
            Assert.Equal(0, QuoteLevels.Read(null, false)[0].Price);
        }

        [Fact]
        public void TickRow_TakesVolumeAndDirectionFromTheRowBefore()
        {
            // Raw prices are scaled by PriceUnit 1000, so 10490 reads as 10.49 with Decimal 2, and
            // TimeTick 93005 reads as "09:30:05".
            var first = new StockQuotationItem(new StockLevelRealTimeData { PriceUnit = 1000, NewPrice = 10500, Total = 1000, TimeTick = 93000, Decimal = 2 }, null);
            var next = new StockQuotationItem(new StockLevelRealTimeData { PriceUnit = 1000, NewPrice = 10490, Total = 1600, TimeTick = 93005, Decimal = 2 }, first);

            // With no row before it, the first row's volume is 0. The next row's volume is 1600 -
            // 1000 = 600, and its direction is -1 because the price fell from 10.50 to 10.49.
            Assert.Equal(0u, first.Volume);
            Assert.Equal(600u, next.Volume);
            Assert.Equal(-1, next.Direction);
            Assert.Equal("09:30:05", next.Time);
            Assert.Equal("10.49", next.PriceText);
        }

        /// <summary>
        /// The smallest ViewModelBase subclass that calls the expression overload of SetProperty.
        /// </summary>
        private class NamedModel : ViewModelBase
        {
            private string code;

            public string Code
            {
                get { return this.code; }
                set { this.SetProperty(ref this.code, value, () => this.Code); }
            }
        }

        /// <summary>
        /// A plain object handed to QuoteLevels.Read, with members of different kinds and the third
        /// to fifth prices absent.
        /// </summary>
        private class Quote
        {
            public double BuyPrice1 { get; set; }
            public double? BuyPrice2 { get; set; }
            public int BuyVolume1 { get; set; }
            public int BuyVolume2 { get; set; }
            public int BuyVolume3;
        }

        /// <summary>
        /// A thread with a SynchronizationContext that runs what is sent to it, as a UI thread does.
        /// </summary>
        private sealed class SingleThreadContext : SynchronizationContext, IDisposable
        {
            /// <summary>
            /// Queue of work run by the single thread. Send and Post both add to it.
            /// </summary>
            private readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();
            private readonly Thread thread;

            public SingleThreadContext()
            {
                this.thread = new Thread(() =>
                {
                    // Installs this context as the thread's current one, so code running there
                    // finds it.
                    SetSynchronizationContext(this);
                    // Blocks while the queue is empty. The loop ends once CompleteAdding has been
                    // called and the queue is drained.
                    foreach (var item in this.work.GetConsumingEnumerable())
                    {
                        item();
                    }
                });
                this.thread.Start();
            }

            public int ThreadId
            {
                get { return this.thread.ManagedThreadId; }
            }

            public T Run<T>(Func<T> func)
            {
                T result = default(T);
                // Send waits until func has run, so result is set before it is returned.
                this.Send(_ => result = func(), null);
                return result;
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                // done is set in finally, so the waiting caller is released even if d throws.
                using (var done = new ManualResetEventSlim())
                {
                    this.work.Add(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    // Blocks the caller until the worker has run d. Calling Send from the
                    // context's own thread would wait forever.
                    done.Wait();
                }
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                // Post queues the callback and returns without waiting.
                this.work.Add(() => d(state));
            }

            public void Dispose()
            {
                // CompleteAdding lets the loop finish what is queued, and Join waits for the
                // thread to exit.
                this.work.CompleteAdding();
                this.thread.Join();
            }
        }
    }
}
