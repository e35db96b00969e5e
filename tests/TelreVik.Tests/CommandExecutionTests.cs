/*
 * Signs in, loads the desk's data centres, and checks that commands and the orders sent under them
 * read back consistently through the stock and futures data centres, the CommandDC and OrderDC
 * stores and direct server requests. SignInAndLoad is the shared setup, and its three Init calls
 * fill the stores the tests read. The tests rely on data already held by the server: command
 * 900001 for executor 8001 in batch 1, and a futures summary entry with way "76". They poll until
 * the loaded lists show it. Direct requests go through SyncSend on the signed-in operator's
 * TradeLogic, and the error text becomes the assert message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Basket.EventArgs;
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The command execution screens: the securities desk's commands load after sign-in (the
    /// basket screens look them up by executor and batch), and the orders that a screen sends
    /// under a command (RiskModel.SendSecuOrders, tdsecuL.4.138) come back on the order reload
    /// with the command's number. A basket command (003's file import) is listed on the basket
    /// command summary, and the basket command screen shows its lines. A futures-spot hedging
    /// command's basket reads with its copies, and its stocks find the batch's spot commands.
    /// </summary>
    [Collection("Site configuration")]
    public class CommandExecutionTests : SiteServerTest
    {
        private void SignInAndLoad()
        {
            SignIn();
            DcService.Ins.Init();
            new ProgramInitializer().Init();
            TraderDataCenterManager.Instance.Init();
        }

        [Fact]
        public void OrdersSentUnderACommand_ReloadWithTheCommandsNumber()
        {
            SignInAndLoad();
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            // Waits up to ten seconds after the Init calls for both the executor 8001, batch 1
            // command list and the command summary to become non-empty.
            Assert.True(SpinWait.SpinUntil(() => stock.GetCommandInfo(8001, 1).Count > 0 && stock.GetStockCommandSumInfo().Count > 0, 10000));
            // Single fails if this executor has more than one command in batch 1.
            StockCommandInfoModel command = stock.GetCommandInfo(8001, 1).Single();
            Assert.Equal(900001UL, command.Command_id);
            Assert.Contains(stock.GetStockCommandSumInfo(), s => s.Batch_no == 1 && s.Command_executor == 8001 && s.Command_qty == 5000);

            var orders = new List<OrderInfo>
            {
                new OrderInfo { Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1, LimitPrice = 10.6, VolumeTotalOriginal = 100, Command_id = command.Command_id, Order_oper_way = "15" },
                new OrderInfo { Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1, LimitPrice = 10.6, VolumeTotalOriginal = 100, Command_id = command.Command_id, Order_oper_way = "15" },
            };
            // Two identical orders under one command: each must get its own order id, and both
            // must reload with command 900001 and batch 1.
            RiskModel.SendSecuOrders(orders);
            // An OrderId above zero on every order means the server took each one. A single
            // refused order keeps the wait running until it times out.
            Assert.True(SpinWait.SpinUntil(() => orders.TrueForAll(o => o.OrderId > 0), 10000));

            // Refresh re-reads the orders, so the checks run on what the server stored rather than
            // on the objects that were sent.
            OrderDC.Secu.Refresh();
            foreach (OrderInfo order in orders)
            {
                OrderData reloaded = OrderDC.Secu.FastFindFirst(order.OrderId);
                Assert.NotNull(reloaded);
                // CommandId is boxed and converted to ulong so that it can be compared with
                // 900001UL whatever numeric type the store uses.
                Assert.Equal(900001UL, System.Convert.ToUInt64((object)reloaded.CommandId));
                Assert.Equal(1, reloaded.CommandBatchNo);
            }
        }

        [Fact]
        public void ABasketCommandIssuedByFileImport_IsListedOnTheSummary_AndItsLinesShow()
        {
            SignInAndLoad();
            // The request of 003's file import (FileImportBasketCommandViewModel.DoOrders): the basket "外部导入", way 12.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            // Each *_str field is a semicolon-terminated list with one entry per line. Here there
            // are two lines: 600000 with quantity 100 and amount 1000, and 600036 with quantity
            // 200 and amount 7000, both in batch 58 for executor 8001.
            var basket = new ReqFunctdsecuL_3_6DTO(op.CommonDTO)
            {
                pd_no = 1, exch_group_no = 101, asset_acco_no = 11, exch_no_str = "1;1;", stock_code_str = "600000;600036;", comm_batch_no = 58,
                comm_executor = 8001, comm_dir_str = "1;1;", limit_price_str = "0;0;", comm_qty_str = "100;200;", comm_amt_str = "1000;7000;",
                basket_id = 0X8AC7230489E80001, comm_oper_way = "12",
            };
            string error = "";
            LDFastMessageAdapter reply = null;
            // SyncSend returns false on refusal and fills error, which becomes the assertion
            // message.
            Assert.True(op.TradeLogic.SyncSend(basket, ref error, ref reply), error);

            // As 003's basket command summary lists it (TradeOfBasketCommandSumViewModel.UpdateOldOrderInfo: a basket, way 12).
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            // Re-queries the summary so that batch 58, issued just above, is included. Single then
            // fails if the batch is missing or listed twice.
            stock.QueryStockCommandSumInfo();
            StockCommandSumInfoModel sum = stock.GetStockCommandSumInfo().Single(s => s.Batch_no == 58);
            Assert.Equal(0X8AC7230489E80001, sum.BasketId);
            Assert.Equal("12", sum.Command_oper_way);
            // Wraps the model as the summary grid's row. OperatorID must come out as the executor,
            // 8001.
            var row = new StockCommandSumInfo(sum);
            Assert.Equal(8001, row.OperatorID);

            // The basket command screen shows the lines of the batch chosen on the summary.
            var lines = new TradeOfBasketCommandViewModel();
            // Publishing the selection event on the screen's own aggregator is how the screen is
            // told which batch to show. The next line reads OrderPreviewInfos straight after
            // Publish returns.
            lines.EventAggregator.GetEvent<PubSubEvent<TradeOfBasketCommandOrderSumViewModelArgs>>().Publish(new TradeOfBasketCommandOrderSumViewModelArgs { SelectedStockCommandSum = row });
            // The stock numbers are sorted so that the check does not depend on the order of the
            // lines: the two lines must be numbers 1 and 2.
            Assert.Equal(new[] { 1, 2 }, lines.OrderPreviewInfos.Select(l => l.StockCodeNo).OrderBy(n => n).ToArray());
        }

        [Fact]
        public void AHedgingCommandsBasket_ReadsWithItsCopies_AndItsStocksFindTheBatchsSpotCommands()
        {
            SignInAndLoad();
            FutuTradingDataCenter futu = TraderDataCenterManager.Instance.InFutuTradingDataCenter;
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            // Waits until the futures summary holds a way "76" entry and stock commands have
            // loaded, because the last check matches against them.
            Assert.True(SpinWait.SpinUntil(() => futu.GetFutuCommandSumInfo().Any(s => s.comm_oper_way == "76") && stock.GetCommandInfo().Count > 0, 10000));
            int batch = futu.GetFutuCommandSumInfo().Single(s => s.comm_oper_way == "76").comm_batch_no;

            // As 007's futures and spot command summary asks for the batch's basket (FutuAndStockCommandOrderSumViewModel).
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            // Asks for that batch's basket under the futures-spot hedging trade type.
            var hedge = new ReqFuncpubL_17_126DTO(op.CommonDTO) { record_batch_no = batch, comm_trd_type = (int)CommandTradeType.FutuStockHedging, row_count = -1 };
            string error = "";
            LDFastMessageAdapter reply = null;
            Assert.True(op.TradeLogic.SyncSend(hedge, ref error, ref reply), error);
            // Exactly one basket must come back, and it must have 1 remaining copy.
            FuncpubL_17_126Model basket = BaseClient.GetFuncpubL_17_126Models(hedge, reply).Single();
            Assert.Equal(1d, basket.remain_copies);

            // The execution screen lists the basket (tdsecuL.1.14); its stocks (tdsecuL.1.24) find their commands of the batch by security number.
            var baskets = new ReqFunctdsecuL_1_14DTO(op.CommonDTO) { row_count = -1 };
            Assert.True(op.TradeLogic.SyncSend(baskets, ref error, ref reply), error);
            // The execution screen's basket list must include the basket found above.
            Assert.Contains(TrdSecuPublic.GetFunctdsecuL_1_14Models(baskets, reply), b => b.basket_id == basket.basket_id);
            var stocks = new ReqFunctdsecuL_1_24DTO(op.CommonDTO) { basket_id = basket.basket_id, row_count = -1 };
            Assert.True(op.TradeLogic.SyncSend(stocks, ref error, ref reply), error);
            List<FunctdsecuL_1_24Model> compos = TrdSecuPublic.GetFunctdsecuL_1_24Models(stocks, reply);
            Assert.NotEmpty(compos);
            // Every component stock must match a loaded stock command in the same batch by
            // StockCodeNo. The NotEmpty check keeps this from passing on an empty list.
            Assert.All(compos, c => Assert.Contains(stock.GetCommandInfo(), s => s.Batch_no == batch && s.StockCodeNo == c.stock_code_no));
        }

        [Fact]
        public void AnIssuedCommand_ReachesTheDesksCommandsByItsPush()
        {
            SignInAndLoad();
            // ConfigCenter.Instance is shared, so the original is saved and put back in finally
            // for the other tests in the collection.
            ConfigCenter saved = ConfigCenter.Instance;
            ConfigCenter.Instance = new ConfigCenter();
            try
            {
                // With befor_confirm off, CommandrConfirm issues the command without a
                // confirmation step.
                ConfigCenter.Instance.SetConfigBool(ConfigType.MultiCommandInputParams, "befor_confirm", false);
                var command = new StockCommandInfoRsp
                {
                    Product_No = 1, Exch_group_No = 101, AssetAccoNo = 11, Exchange_no = 1, StockCode = "600036",
                    Command_dir = 1, Command_qty = 800, Limit_price = 35.5, Batch_no = 9, Command_oper_way = "13",
                };

                new RiskModel().CommandrConfirm(new List<StockCommandInfoRsp> { command }, null, null, 800, false, ConfigType.MultiCommandInputParams, false);

                Assert.True(SpinWait.SpinUntil(() => command.Command_id > 0, 10000));
                StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
                // The desk has no reload after the issue, so the command can only reach the stock
                // data centre by a push. The test waits for a lookup by id to be non-null.
                Assert.True(SpinWait.SpinUntil(() => stock.GetCommandInfo(command.Command_id) != null, 10000));
                Assert.Equal("600036", stock.GetCommandInfo(command.Command_id).StockCode);
                // The command must also be in CommandDC.Secu without a Refresh call.
                Assert.NotNull(CommandDC.Secu.FastFindFirst(command.Command_id));
            }
            finally
            {
                ConfigCenter.Instance = saved;
            }
        }
    }
}
