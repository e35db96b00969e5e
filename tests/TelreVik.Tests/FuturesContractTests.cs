/*
 * Runs against a local trade server. The first test signs in, runs the program initializer, looks
 * up a loaded futures contract and receives its quote after pointing both market connections at
 * that server. The second starts a bare server without the futures contract query and expects the
 * contract load to report failure through ContractCodeCenter.OnRecevied. Each test undoes what it
 * set up in finally, because the centers and events are shared. The collection keeps these tests
 * from running alongside others that change the site configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TelreVik;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The futures contracts: loaded at sign-in beside the stock codes, found by code as the
    /// futures screens look them up, quoted over the futures market connection.
    /// </summary>
    [Collection("Site configuration")]
    public class FuturesContractTests : SiteServerTest
    {
        /// <summary>
        /// Quotes arrive on a connection's thread while the test thread polls, so the list is
        /// locked on both sides.
        /// </summary>
        private class QuoteScreen : IQuotaCallBack
        {
            public readonly List<QuotationData> Received = new List<QuotationData>();

            public void OnQuotationRecevied(QuotationData obj)
            {
                lock (Received)
                {
                    Received.Add(obj);
                }
            }
        }

        [Fact]
        public void AfterTheLoads_AContractIsFoundByCodeAndItsSubscriptionGetsItsQuote()
        {
            SignIn();
            DcService.Ins.Init();
            // Resetting the flag first lets the assertion after Init show that the initializer
            // itself set it.
            AccountDataCenterManager.Instance.IsLogined = false;
            new ProgramInitializer().Init();
            Assert.True(AccountDataCenterManager.Instance.IsLogined);

            ContractCodeInfo contract = DataToNoMap.Instance.GetContractCodeInfo(11, "IF2412");
            Assert.Equal(9001, contract.Contrc_code_no);
            Assert.Equal(300, contract.Contract_unit);
            Assert.Equal(20L, contract.MaxQty);
            Assert.Equal(20241220, contract.EndDeliDate);

            // The site file points the trade, stock quote and futures quote sections all at the
            // same test server port.
            WriteSite("[trade]\r\nIP=127.0.0.1\r\nport=" + server.Port + "\r\n[hq]\r\nIP=127.0.0.1\r\nport=" + server.Port
                + "\r\n[futuhq]\r\nIP=127.0.0.1\r\nport=" + server.Port + "\r\n");
            MarketConnection stocks = MarketConnectionManager.Instance.MarketConnection;
            MarketConnection futures = MarketConnectionManager.Instance.FutuMarketConnection;
            Assert.True(stocks.Init("42", 0));
            Assert.True(futures.Init("42", 0));
            var screen = new QuoteScreen();
            try
            {
                // The subscription is by contract number, exchange and code, and the quote is
                // expected on the futures connection.
                QuotationDataCenter.Instance.SubQuotation(contract.Contrc_code_no, 11, "IF2412", screen);

                Assert.True(SpinWait.SpinUntil(() => { lock (screen.Received) return screen.Received.Count > 0; }, 10000));
                QuotationData quote = screen.Received[0];
                Assert.Equal("IF2412", quote.futuData.InstrumentID);
                Assert.Equal(3900.2, quote.futuData.LastPrice, 9);
                Assert.Equal(3880.0, quote.futuData.PreSettlementPrice, 9);
            }
            finally
            {
                // The quotation center is a singleton, so the screen is removed and both
                // connections are closed even when an assertion fails.
                QuotationDataCenter.Instance.RemoveSubQuotation(screen);
                stocks.Connection.Close();
                futures.Connection.Close();
            }
        }

        [Fact]
        public void ContractLoad_RefusedByTheServer_FailsTheCodeLoad()
        {
            // A server with the stock codes but no futures contract query.
            string dir = Path.Combine(Path.GetTempPath(), "hfutu-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Only login and the stock code query are listed, so the futures contract query is a
            // function this server does not offer.
            File.WriteAllText(Path.Combine(dir, "functions.txt"), "pubL.1.1 login 1194 1197\npubL.1.2 query stock_code\n");
            File.WriteAllText(Path.Combine(dir, "operators.txt"), "8001 123456\n");
            TradeServer.Server bare = new TradeServer.Server(dir);
            bare.Start(0);
            bool? success = null;
            string message = null;
            var done = new ManualResetEventSlim();
            Action<bool, string> handler = (ok, msg) =>
            {
                success = ok;
                message = msg;
                done.Set();
            };
            // The handler is attached before Init so the load's outcome cannot be missed; since
            // the event is static, it is detached in finally.
            ContractCodeCenter.OnRecevied += handler;
            try
            {
                SignIn(bare.Port);
                DcService.Ins.Init();

                ContractCodeCenter.Init();

                Assert.True(done.Wait(10000));
                Assert.False(success);
                // The failure message is expected to name the refused function.
                Assert.Contains("pubL.1.6", message);
            }
            finally
            {
                ContractCodeCenter.OnRecevied -= handler;
                bare.Stop();
                Directory.Delete(dir, true);
            }
        }
    }
}
