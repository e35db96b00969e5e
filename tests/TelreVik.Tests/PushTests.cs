/*
 * Tests pushes arriving through the program's connections. An order sent by RiskModel.OrderConfirm
 * arrives through OnOrderInfoRecevied. A strategy paused by a tdsecuL.11.12 request arrives
 * through OnMotherOrderInfoUpdate. A T0PanKouViewModel gets its last quote over MarketConnection
 * once the site file's [hq] section points at the server's port. Each test attaches handlers or
 * swaps shared singletons inside try and undoes them in finally, since these objects outlive the
 * test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.T0Order;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The stand-in's pushes through the program's connections: an order sent on the order
    /// screens' send path comes back as a push to another screen of the securities center; a
    /// strategy paused comes back to the mother orders; a quote panel's code gets its quote over
    /// the market connection.
    /// </summary>
    [Collection("Site configuration")]
    public class PushTests : SiteServerTest
    {
        [Fact]
        public void OrderSent_ReachesAnotherScreenOfTheCenterAsAPush()
        {
            SignIn();
            DcService.Ins.Init();
            TraderDataCenterManager.Instance.Init();
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            var pushed = new List<OrderInfo>();
            // Pushes arrive on a connection thread, so adds are locked and reads take a ToList
            // copy.
            System.Action<OrderInfo> screen = o => { lock (pushed) pushed.Add(o); };
            stock.OnOrderInfoRecevied += screen;
            ConfigCenter saved = ConfigCenter.Instance;
            // A fresh ConfigCenter keeps the befor_confirm change out of other tests. The saved
            // instance is restored in finally.
            ConfigCenter.Instance = new ConfigCenter();
            try
            {
                // Set for the same ConfigType that OrderConfirm is given below.
                ConfigCenter.Instance.SetConfigBool(ConfigType.multiOrderInputViewAccF1, "befor_confirm", false);
                var order = new OrderInfo { Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1, LimitPrice = 10.5, VolumeTotalOriginal = 300 };

                new RiskModel().OrderConfirm(new List<OrderInfo> { order }, null, null, 300, false, ConfigType.multiOrderInputViewAccF1);

                // OrderId is set from the server's reply. Wait both for it and for a push carrying
                // that id.
                Assert.True(SpinWait.SpinUntil(() => order.OrderId > 0 && pushed.ToList().Any(p => p.OrderId == order.OrderId), 10000));
                OrderInfo seen = pushed.ToList().Single(p => p.OrderId == order.OrderId);
                Assert.Equal("600000", seen.StockCode);
                Assert.Equal(300L, seen.VolumeTotalOriginal);
                // The order is also in OrderDC, so both the push and the store see it.
                Assert.Equal("600000", OrderDC.Secu.FastFindFirst(order.OrderId).StockCode);
            }
            finally
            {
                stock.OnOrderInfoRecevied -= screen;
                ConfigCenter.Instance = saved;
            }
        }

        [Fact]
        public void StrategyPaused_ReachesTheMotherOrdersAsAPush()
        {
            SignIn();
            DcService.Ins.Init();
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            List<MotherOrderModel> loaded = null;
            var updated = new List<MotherOrderModel>();
            System.Action<List<MotherOrderModel>> load = orders => loaded = orders;
            System.Action<MotherOrderModel> screen = m => { lock (updated) updated.Add(m); };
            // Subscribed before Init so the mother-order query that Init starts is not missed.
            stock.OnMotherOrderInfoQuery += load;
            stock.OnMotherOrderInfoUpdate += screen;
            try
            {
                TraderDataCenterManager.Instance.Init();

                // The T0 algorithm mother order screen opens on the way-91 strategy the center
                // keeps (T0AlgorithmMotherOrderInfoViewModel.Init); the screen holds a grid control
                // and loads only with WPF.
                Assert.True(SpinWait.SpinUntil(() => loaded != null, 10000));
                // Strategy 900002 of way 91 starts with status "2".
                Assert.Equal("2", loaded.Single(m => m.strategy_id == 900002UL && m.strategy_oper_way == "91").strategy_status);

                // Its pause (OnStopStrategyInfo), and no F5.
                Assert.NotNull(DcService.Ins.QueryNow<object>(new ReqFunctdsecuL_11_12DTO(DcService.Ins.CommonDTO) { strategy_id = 900002UL, strategy_contr_comm = "Pause" }));

                // Status "4" after the pause, seen through the update handler.
                Assert.True(SpinWait.SpinUntil(() => updated.ToList().Any(m => m.strategy_id == 900002UL && m.strategy_status == "4"), 10000));
                // The center's own list holds the pushed status too.
                Assert.Equal("4", stock.GeMotherOrderInfos().Single(m => m.strategy_id == 900002UL).strategy_status);
            }
            finally
            {
                stock.OnMotherOrderInfoQuery -= load;
                stock.OnMotherOrderInfoUpdate -= screen;
            }
        }

        [Fact]
        public void QuotePanelsCode_GetsItsQuoteOverTheMarketConnection()
        {
            // Lines are separated by CRLF, and the port is that of the server behind
            // SiteServerTest.
            WriteSite("[hq]\r\nIP=127.0.0.1\r\nport=" + server.Port + "\r\n");
            MarketConnection market = MarketConnectionManager.Instance.MarketConnection;
            Assert.True(market.Init("42", 0));
            var panel = new T0PanKouViewModel { StockCodeNo = 1, Stock_code = "600000", Exchange_no = 1, Stock_name = "浦发银行" };
            try
            {
                panel.ReqLastQuotation();

                // RealTimeData is filled when the quote reply arrives, so poll for it.
                Assert.True(SpinWait.SpinUntil(() => panel.RealTimeData != null, 10000));
                Assert.Equal("600000", QuotationDataCenter.Instance.GetLastQuotation(1, 1, "600000").Code);
                StockRealTime row = panel.RealTimeData;
                // The precision of 9 decimal places absorbs rounding in the scaled prices.
                Assert.Equal(10.5, row.LastPrice, 9);
                Assert.Equal(10.4, row.PrevClose, 9);
                Assert.Equal(11.44, row.UpperLimitPrice, 9);
                Assert.Equal(10.45, row.BuyPrice5, 9);
                Assert.Equal(1000, row.SellVolume5);
            }
            finally
            {
                // Unsubscribing the panel and closing the shared connection keeps this quote from
                // carrying into other tests.
                QuotationDataCenter.Instance.RemoveSubQuotation(panel);
                market.Connection.Close();
            }
        }
    }
}
