/*
 * Signs in and runs ProgramInitializer.Init, then checks that each center holds the server's rows.
 * InitAfterLogin's loads run on afterwards with no callback, so the test polls the stores. The
 * second test starts its own TradeServer.Server from a temporary folder that knows only login and
 * one operator. The product load then fails, and ProductInfoDataCenter's event reports false with
 * the missing function's name.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TelreVik;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The program's start after sign-in: ProgramInitializer loads the data centers from the
    /// trading-server stand-in (its seed rows in data/), and a load that the server refuses
    /// reports the failure through its center's event.
    /// </summary>
    [Collection("Site configuration")]
    public class LoadAfterLoginTests : SiteServerTest
    {
        public LoadAfterLoginTests()
        {
            // A fresh OperatorManager for each test, since xUnit builds a new instance per test,
            // so no operator state left by another test is reused.
            OperatorManager.Instance = new OperatorManager();
        }

        [Fact]
        public void Init_AfterSignIn_LoadsTheCentersFromTheServer()
        {
            SignIn(server.Port);
            DcService.Ins.Init();
            // Cleared first, so the assert after Init shows that this Init set it, not an earlier
            // test.
            AccountDataCenterManager.Instance.IsLogined = false;
            string ended = null;
            ProgramInitializer initializer = new ProgramInitializer();
            // The end message is kept so that a failed IsLogined assert prints why the load
            // stopped.
            initializer.OnEnded += (ok, msg) => ended = msg;

            initializer.Init();

            Assert.True(AccountDataCenterManager.Instance.IsLogined, ended);
            Assert.Equal(10011001, SystemFunctionCenter.Instance.GetMenuNoByFunction("tdsecuL.4.138"));
            Assert.Equal("上交所", DataDictionaryCenter.Instance.GetNameByFieldValue("exch_no", 1));
            Assert.Equal("浦发银行", DataToNoMap.Instance.GetStockCodeByStr(1, "600000").StockName);
            Assert.Equal("稳健一号交易组", DataToNoMap.Instance.GetExchGroupByNo(101).exch_group_name);
            AccountData account = AccountDC.Ins.FindAccount(1, 11, 101);
            // Same instance, not a copy: the account points at the product object the product
            // store keeps.
            Assert.Same(AccountDC.Ins.FindProduct(1), (object)account.Product);
            Assert.Equal("稳健一号", AccountDC.Ins.FindProduct(1).Name);
            Assert.True(account.StatusNormal);
            Assert.Equal(1000000d, AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccount(11).Available);

            // The loads after the shell shows report to no one: wait for their data.
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            // These loads report to no event, so the wait polls every store until all four hold
            // rows, for up to 10 seconds.
            initializer.InitAfterLogin();
            Assert.True(SpinWait.SpinUntil(() => stock.GetStockPositionInfo().Count > 0 && HKMinimumPriceDataCenter.Instance.InfoDatas.Count > 0
                && T0QueryOporTsholdSetDataCenter.Instance.GetT0OperateExchangeCapitalByNo(1, 101, 11) != null && AvailableMarginHelper.PassNoList.Count > 0, 10000));
            Assert.Contains(stock.GetStockPositionInfo(), p => p.Stock_code == "600000" && p.CurrentQty == 1000 && p.AssetAccoNo == 11);
            // The minimum-price band that contains a price of 5 (begin ≤ 5 < end) must have a step
            // of 0.01.
            Assert.Contains(HKMinimumPriceDataCenter.Instance.InfoDatas, o => o.begin_price <= 5 && 5 < o.end_price && o.step_price == 0.01);
            Assert.Equal(200000, T0QueryOporTsholdSetDataCenter.Instance.GetT0OperateExchangeCapitalByNo(1, 101, 11).avail_amt);
            Assert.Equal(1, AvailableMarginHelper.PassNoList.Single(p => p.asset_acco_no == 11).pass_no);
        }

        [Fact]
        public void Load_AnsweredWithAnError_ReportsFailure()
        {
            // A server that signs in but has no product query.
            string dir = Path.Combine(Path.GetTempPath(), "hload-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Only the login function pubL.1.1 is listed, so sign-in succeeds but the product
            // load's pubL.2.2 has no answer on this server.
            File.WriteAllText(Path.Combine(dir, "functions.txt"), "pubL.1.1 login 1194 1197\n");
            File.WriteAllText(Path.Combine(dir, "operators.txt"), "8001 123456\n");
            TradeServer.Server bare = new TradeServer.Server(dir);
            bare.Start(0);
            try
            {
                SignIn(bare.Port);
                DcService.Ins.Init();
                bool? success = null;
                string message = null;
                // The handler sets this event, so the test waits on it instead of spinning.
                ManualResetEventSlim done = new ManualResetEventSlim();
                Action<bool, string> handler = (ok, msg) =>
                {
                    success = ok;
                    message = msg;
                    done.Set();
                };
                // Subscribed before Init so the reply cannot arrive unseen, and removed in finally
                // so the singleton does not call this handler in later tests.
                ProductInfoDataCenter.Instance.OnProductInfoRecevied += handler;
                try
                {
                    ProductInfoDataCenter.Instance.Init();
                    Assert.True(done.Wait(10000));
                }
                finally
                {
                    ProductInfoDataCenter.Instance.OnProductInfoRecevied -= handler;
                }
                Assert.False(success);
                Assert.Contains("pubL.2.2", message);
            }
            finally
            {
                // Stops the server and deletes its folder even when an assert above fails.
                bare.Stop();
                Directory.Delete(dir, true);
            }
        }
    }
}
