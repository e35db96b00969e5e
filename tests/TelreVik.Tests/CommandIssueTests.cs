/*
 * Drives RiskModel's command and order send paths and checks what comes back on the reloaded desk
 * stores. Most tests use the shared server through SignIn(server.Port). The refusal and repayment
 * tests instead start a bare TradeServer.Server from a temp directory. Its functions.txt lists the
 * only functions that server answers, and operators.txt holds the sign-in. Both are stopped and
 * deleted in finally. Tests that replace ConfigCenter.Instance restore the saved instance in
 * finally, and results are awaited with ten-second SpinWait.SpinUntil polls on the ids or flags
 * that the sends set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TelreVik;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The command input screens' send path: RiskModel.CommandrConfirm issues the commands to the
    /// trading-server stand-in (tdsecuL.3.1) when the screen's settings ask for no confirmation,
    /// and they come back on the desk's command load; a command the server refuses comes back
    /// marked, with the server's text, which the message log gets too. The margin command
    /// screen's repayments go through the shared order send as repayment orders. A futures command
    /// issued on the futures desk's account comes back with its contract's number.
    /// </summary>
    [Collection("Site configuration")]
    public class CommandIssueTests : SiteServerTest
    {
        /// <summary>
        /// Builds a new, unissued buy command for 600000 in batch 7. Only the quantity varies, so
        /// commands made here differ only in Command_qty.
        /// </summary>
        private static StockCommandInfoRsp Command(long qty)
        {
            return new StockCommandInfoRsp
            {
                Product_No = 1, Exch_group_No = 101, AssetAccoNo = 11, Exchange_no = 1, StockCode = "600000",
                Command_dir = 1, Command_qty = qty, Limit_price = 10.5, Batch_no = 7, Command_oper_way = "13",
            };
        }

        [Fact]
        public void CommandrConfirm_WithConfirmationOff_IssuesTheCommandsAndTheCommandLoadShowsThem()
        {
            SignIn(server.Port);
            ConfigCenter saved = ConfigCenter.Instance;
            ConfigCenter.Instance = new ConfigCenter();
            try
            {
                ConfigCenter.Instance.SetConfigBool(ConfigType.MultiCommandInputParams, "befor_confirm", false);
                // Two commands of 3000 and 2000; the 5000 passed below equals their sum.
                var commands = new List<StockCommandInfoRsp> { Command(3000), Command(2000) };

                new RiskModel().CommandrConfirm(commands, null, null, 5000, false, ConfigType.MultiCommandInputParams, false);

                Assert.True(SpinWait.SpinUntil(() => commands.TrueForAll(c => c.Command_id > 0), 10000));
                // ReturnFlag is true on success; in the refused test it stays false.
                Assert.True(commands[0].ReturnFlag);
                Assert.NotEqual(commands[0].Command_id, commands[1].Command_id);
                DcService.Ins.Init();
                new ProgramInitializer().Init();
                TraderDataCenterManager.Instance.Init();
                // The second command is polled for after the reload. Then its stock, its quantity
                // of 2000 (as a double) and its product 1 are read back from the store.
                Assert.True(SpinWait.SpinUntil(() => CommandDC.Secu.FastFindFirst(commands[1].Command_id) != null, 10000));
                CommandData loaded = CommandDC.Secu.FastFindFirst(commands[1].Command_id);
                Assert.Equal("600000", loaded.StockCode);
                Assert.Equal(2000d, loaded.CommandQty);
                Assert.Equal(1, loaded.ProductNo);
            }
            finally
            {
                ConfigCenter.Instance = saved;
            }
        }

        [Fact]
        public void FutuInvestCommandConfirm_FromTheRiskTrial_IssuesTheCommandAndTheFuturesCommandLoadShowsIt()
        {
            SignIn(server.Port);
            var command = new StockCommandInfoRsp
            {
                Product_No = 1, Exch_group_No = 101, AssetAccoNo = 11, Exchange_no = 11, StockCode = "IF2412",
                Command_dir = 1, ContrcDir = 1, HedgeType = 1, Command_qty = 3, Limit_price = 3900, Command_oper_way = "92",
            };

            // A futures command on exchange 11: 3 lots of IF2412 at 3900, with way "92".
            new RiskModel().FutuInvestCommandConfirm(new List<StockCommandInfoRsp> { command }, null, null, null, 3, true, ConfigType.MultiCommandInputParams, true);

            Assert.True(SpinWait.SpinUntil(() => command.Command_id > 0, 10000));
            DcService.Ins.Init();
            new ProgramInitializer().Init();
            TraderDataCenterManager.Instance.Init();
            // Read from CommandDC.Futu, the futures store, not CommandDC.Secu.
            Assert.True(SpinWait.SpinUntil(() => CommandDC.Futu.FastFindFirst(command.Command_id) != null, 10000));
            Assert.Equal("IF2412", CommandDC.Futu.FastFindFirst(command.Command_id).StockCode);
        }

        [Fact]
        public void AFuturesCommandOnTheFuturesDesksAccount_ReloadsWithItsContractNumber()
        {
            SignIn(server.Port);
            DcService.Ins.Init();
            new ProgramInitializer().Init();
            TraderDataCenterManager.Instance.Init();
            // Exactly one account must load for this operator, with asset account 12. The command
            // copies its product, group and account from that account.
            AccountModel account = Assert.Single(AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts());
            Assert.Equal(12, account.AssetAccoNo);
            var command = new StockCommandInfoRsp
            {
                Product_No = account.Product_No, Exch_group_No = account.Exch_group_No, AssetAccoNo = account.AssetAccoNo, Exchange_no = 11, StockCode = "IC2412",
                Command_dir = 1, ContrcDir = 1, HedgeType = 1, Command_qty = 2, Limit_price = 5600, Batch_no = 58, Command_oper_way = "92",
            };

            new RiskModel().FutuInvestCommandConfirm(new List<StockCommandInfoRsp> { command }, null, null, null, 2, true, ConfigType.MultiCommandInputParams, true);

            Assert.True(SpinWait.SpinUntil(() => command.Command_id > 0, 10000));
            FutuTradingDataCenter futu = TraderDataCenterManager.Instance.InFutuTradingDataCenter;
            // Re-queries the futures summary so that batch 58 is present, then requires it to
            // carry contract number 9003.
            futu.QueryFutuCommandSumInfo();
            // 007's futures and spot execution takes the contract of the batch's sum.
            Assert.Equal(9003, futu.GetFutuCommandSumInfo().Single(s => s.comm_batch_no == 58).contrc_code_no);
        }

        [Fact]
        public void SendSecuOrders_TheMarginCommandScreensRepayments_GoAsRepaymentOrders()
        {
            // A server that takes repayment orders (tdsecuL.4.130) only.
            string dir = Path.Combine(Path.GetTempPath(), "hrepay-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Only sign-in and tdsecuL.4.130 are listed, so the server refuses any other function
            // the client sends.
            File.WriteAllText(Path.Combine(dir, "functions.txt"), "pubL.1.1 login 1194 1197\ntdsecuL.4.130 create secu_order 1462\n");
            // Registers operator 8001 so that SignIn on this server succeeds.
            File.WriteAllText(Path.Combine(dir, "operators.txt"), "8001 123456\n");
            TradeServer.Server bare = new TradeServer.Server(dir);
            // Starts the server on port 0. The port it actually uses is read back through
            // bare.Port for the sign-in.
            bare.Start(0);
            try
            {
                SignIn(bare.Port);
                var repay = new OrderInfo { Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 6, LimitPrice = 10.5, VolumeTotalOriginal = 100 };
                var buy = new OrderInfo { Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 5, LimitPrice = 10.5, VolumeTotalOriginal = 100 };

                // The predicate picks the repayment orders. Only direction 6 matches, so repay
                // goes out as a repayment order and buy takes the ordinary order function, which
                // this server lacks.
                RiskModel.SendSecuOrders(new List<OrderInfo> { repay, buy }, o => o.Direction == 6);

                // Waits for both outcomes: repay gets an order id and buy is marked in error.
                Assert.True(SpinWait.SpinUntil(() => repay.OrderId > 0 && buy.HasError, 10000));
                Assert.False(repay.HasError);
                // buy's error names tdsecuL.4.138, the ordinary order function this server
                // refused.
                Assert.Contains("tdsecuL.4.138", buy.OrderMsg);
            }
            finally
            {
                bare.Stop();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CommandrConfirm_RefusedByTheServer_MarksTheCommandWithTheServersText()
        {
            // The same operator signed in to a server without the command function.
            string dir = Path.Combine(Path.GetTempPath(), "hcmd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Only sign-in is listed, so the command function tdsecuL.3.1 is refused.
            File.WriteAllText(Path.Combine(dir, "functions.txt"), "pubL.1.1 login 1194 1197\n");
            File.WriteAllText(Path.Combine(dir, "operators.txt"), "8001 123456\n");
            TradeServer.Server bare = new TradeServer.Server(dir);
            bare.Start(0);
            try
            {
                SignIn(bare.Port);
                var command = Command(1000);
                int before = MessageLogCenter.Instance.GetMessages().Count;

                new RiskModel().CommandrConfirm(new List<StockCommandInfoRsp> { command }, null, null, 1000, true, ConfigType.MultiCommandInputParams);

                // The command is marked before its message is logged: wait for both.
                Assert.True(SpinWait.SpinUntil(() => command.IsError && MessageLogCenter.Instance.GetMessages().Count > before, 10000));
                // On refusal ReturnFlag stays false, Command_id stays 0, and OrderMsg names the
                // refused function.
                Assert.False(command.ReturnFlag);
                Assert.Equal(0UL, command.Command_id);
                Assert.Contains("tdsecuL.3.1", command.OrderMsg);
                // The same text must appear among the messages logged after the send.
                Assert.Contains(MessageLogCenter.Instance.GetMessages().Skip(before), m => m.Text == command.OrderMsg);
            }
            finally
            {
                // Stops the server and removes its directory even if an assertion failed.
                bare.Stop();
                Directory.Delete(dir, true);
            }
        }
    }
}
