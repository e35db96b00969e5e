using System;
using System.IO;
using System.Linq;
using System.Threading;
using LDsdkDefineEx;
using TelreVik;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.MessageManager;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The trading records after sign-in: the desks' load (TraderDataCenterManager.Init) fills the
    /// stores the screens list from the trading-server stand-in, a screen's refresh reads them
    /// anew (an order sent since then shows), and a refresh that the server refuses keeps them.
    /// </summary>
    [Collection("Site configuration")]
    public class TradingLoadTests : SiteServerTest
    {
        public TradingLoadTests()
        {
            OperatorManager.Instance = new OperatorManager();
        }

        /// <summary>Signs in to the server on the port and loads the accounts (ProgramInitializer.Init), then the desks.</summary>
        private void SignInAndLoad(int port)
        {
            SignIn(port);
            DcService.Ins.Init();
            AccountDataCenterManager.Instance.IsLogined = false;
            new ProgramInitializer().Init();
            Assert.True(AccountDataCenterManager.Instance.IsLogined);
            TraderDataCenterManager.Instance.Init();
        }

        [Fact]
        public void DeskLoad_FillsTheStores_AndRefreshShowsAnOrderSentSince()
        {
            SignInAndLoad(server.Port);
            object posiStore = PosiDC.Ins.FutuPosi;
            var futuPosi = (DictionaryDataCollection<FutuPosiKey, FutuPosiData>)posiStore;
            Assert.True(SpinWait.SpinUntil(() => OrderDC.Secu.FastFindFirst(900001UL) != null && futuPosi.AllData().Count > 0 && StrikeDC.Futu.AllData().Count > 0
                && StrategyDC.Ins.FastFindFirst(900001UL) != null && CommandDC.Secu.FastFindFirst(900001UL) != null
                && CapitalDC.Secu.GetCapital(1, 11, 101) != null && TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().Count > 0, 10000));
            Assert.Equal("600036", OrderDC.Secu.FastFindFirst(900001UL).StockCode);
            Assert.Equal("稳健一号", CommandDC.Secu.FastFindFirst(900001UL).ProductName);
            Assert.Equal(1000000d, Convert.ToDouble((object)CapitalDC.Secu.GetCapital(1, 11, 101).Available));
            Assert.Null(CapitalDC.Futu.GetCapital(1, 11, 101));
            // The futures position as the futures order screen finds it.
            FutuPosiData posi = futuPosi.FastFindFirst(new FutuPosiKey(1, 12, 101, 9001, 12, 1, 1));
            Assert.Equal(2, posi.CurQty);

            // An order sent as the order screens send it, then the order grid's refresh.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_138DTO req = new ReqFunctdsecuL_4_138DTO(op.CommonDTO)
            {
                asset_acco_no = 11, exch_group_no = 101, exch_no = 1, stock_code = "600000", order_dir = 1, order_price = 10.5, order_qty = 300,
            };
            string err = "";
            LDFastMessageAdapter reply = null;
            Assert.True(op.TradeLogic.SyncSend(req, ref err, ref reply), err);
            reply.FreeMsg();
            OrderDC.Secu.Refresh();
            // A basket added as the basket dialog adds it, then the basket screen's refresh.
            ReqFunctdsecuL_1_11DTO add = new ReqFunctdsecuL_1_11DTO(op.CommonDTO) { basket_name = "银行篮子", basket_status = "1", is_public = 1, weight_type = 1 };
            Assert.True(op.TradeLogic.SyncSend(add, ref err, ref reply), err);
            reply.FreeMsg();
            BasketDC.Ins.Refresh();

            OrderData sent = OrderDC.Secu.Find(o => o.StockCode == "600000" && Convert.ToDouble((object)o.OrderQty) == 300);
            Assert.NotNull(sent);
            Assert.Equal(1, sent.ProductNo);
            Assert.Equal(8001, sent.OperatorNo);
            Assert.NotNull(OrderDC.Secu.FastFindFirst(900001UL));
            Assert.Contains(BasketDC.Ins.AllData(), b => b.Name == "银行篮子" && b.OporNo == 8001 && b.Id > 0);
        }

        [Fact]
        public void OrderRow_FromALoadedOrder_ShowsItsCodeDirectionQuantityAndPrice()
        {
            SignInAndLoad(server.Port);
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            OrderData record = null;
            Assert.True(SpinWait.SpinUntil(() => (record = OrderDC.Secu.FastFindFirst(900001UL)) != null && stock.GetOrderInfos().Any(o => o.OrderId == 900001UL), 10000));

            // As the order grids build their rows from the records.
            OrderInfo row = new OrderInfo((object)record);

            Assert.Equal("600036", row.StockCode);
            Assert.Equal(1, row.Direction);
            Assert.Equal(1000L, row.VolumeTotalOriginal);
            Assert.Equal(35.5, row.LimitPrice);
            Assert.Equal("600036", stock.GetOrderInfos().First(o => o.OrderId == 900001UL).StockCode);
        }

        [Fact]
        public void StrategyRow_FromALoadedStrategy_ShowsItsCodeDirectionQuantityAndProduct()
        {
            SignInAndLoad(server.Port);
            // The record is taken once, as the screens take the one they build a row from.
            StrategyData record = null;
            Assert.True(SpinWait.SpinUntil(() => (record = StrategyDC.Ins.FastFindFirst(900001UL)) != null, 10000));

            // As the strategy screens build the rows they pause, resume or cancel.
            StrategyInfo row = new StrategyInfo(record);

            Assert.Equal(900001UL, row.StrategyId);
            Assert.Equal("600000", row.StockCode);
            Assert.Equal(1, row.Dir);
            Assert.Equal(2000d, row.StrategyQty);
            object product = row.ProductName;
            Assert.Equal("稳健一号", product);
        }

        [Fact]
        public void Refresh_RefusedByTheServer_KeepsTheLoadedRecords()
        {
            SignInAndLoad(server.Port);
            Assert.True(SpinWait.SpinUntil(() => OrderDC.Secu.FastFindFirst(900001UL) != null, 10000));

            // The same operator signed in to a server without the order query.
            string dir = Path.Combine(Path.GetTempPath(), "hload2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "functions.txt"), "pubL.1.1 login 1194 1197\n");
            File.WriteAllText(Path.Combine(dir, "operators.txt"), "8001 123456\n");
            TradeServer.Server bare = new TradeServer.Server(dir);
            bare.Start(0);
            try
            {
                SignIn(bare.Port);
                DcService.Ins.Init();

                OrderDC.Secu.Refresh();

                Assert.NotNull(OrderDC.Secu.FastFindFirst(900001UL));
                Assert.True(OrderDC.Secu.IsRefreshInited);
            }
            finally
            {
                bare.Stop();
                Directory.Delete(dir, true);
            }
        }
    }
}
