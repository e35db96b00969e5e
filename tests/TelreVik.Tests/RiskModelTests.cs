/*
 * Drives RiskModel against the signed-in test server. CalcRiskBeforeOrder fills each entry of the
 * passed list with its risk status and broken rules, then hands the same list to a callback.
 * OrderConfirm and FutuOrderConfirm send at once when the ConfigCenter flag for the given screen
 * turns confirmation off. The tests swap ConfigCenter.Instance for a fresh one and restore it
 * afterwards. Order numbers arrive asynchronously, so the tests poll for them.
 */
using System.Collections.Generic;
using System.Threading;
using TelreVik;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The order screens' send path: RiskModel.OrderConfirm sends the orders to the trading-server
    /// stand-in when the screen's settings ask for no confirmation; CalcRiskBeforeOrder brings back
    /// the stand-in's risk rules that an order breaks.
    /// </summary>
    [Collection("Site configuration")]
    public class RiskModelTests : SiteServerTest
    {

        [Fact]
        public void CalcRiskBeforeOrder_OrderOverARule_ComesBackWithTheRuleAndOneUnderItClean()
        {
            SignIn();
            // The first order's 200000 shares are expected to break one of the server's rules; the
            // same order at 500 shares is not.
            var riskList = new List<RiskCalcModel>
            {
                new RiskCalcModel { Exch_group_No = 101, AssetAccoNo = 11, Exchange_no = 1, StockCode = "600000", Direction = 1, LimitPrice = 10.5, OrderQty = 200000 },
                new RiskCalcModel { Exch_group_No = 101, AssetAccoNo = 11, Exchange_no = 1, StockCode = "600000", Direction = 1, LimitPrice = 10.5, OrderQty = 500 },
            };
            List<RiskCalcModel> called = null;

            // The list goes by ref, and the callback must receive that same instance, with
            // bRiskStatus and RiskList filled in on each entry.
            new RiskModel().CalcRiskBeforeOrder(ref riskList, 1, list => called = list);

            Assert.Same(riskList, called);
            Assert.False(riskList[0].bRiskStatus);
            Assert.Equal("4", Assert.Single(riskList[0].RiskList).risk_rule_action);
            Assert.True(riskList[1].bRiskStatus);
            Assert.Empty(riskList[1].RiskList);
        }

        [Fact]
        public void OrderConfirm_WithConfirmationOff_SendsTheOrders()
        {
            SignIn();
            ConfigCenter saved = ConfigCenter.Instance;
            // A fresh ConfigCenter keeps the flag set below from leaking into other tests; the
            // finally block restores the saved instance.
            ConfigCenter.Instance = new ConfigCenter();
            try
            {
                // Confirmation is turned off under the same ConfigType the call passes, so
                // OrderConfirm sends at once.
                ConfigCenter.Instance.SetConfigBool(ConfigType.multiOrderInputViewAccF1, "befor_confirm", false);
                var orders = new List<OrderInfo>
                {
                    new OrderInfo { Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1, LimitPrice = 10.5, VolumeTotalOriginal = 300 },
                    new OrderInfo { Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1, LimitPrice = 10.5, VolumeTotalOriginal = 200 },
                };

                // The 500 matches the two orders' summed quantity, 300 + 200, as the 2 below
                // matches the single futures order.
                new RiskModel().OrderConfirm(orders, null, null, 500, false, ConfigType.multiOrderInputViewAccF1);

                // Order numbers are set asynchronously, so the test polls up to ten seconds until
                // both are positive.
                Assert.True(SpinWait.SpinUntil(() => orders.TrueForAll(o => o.OrderId > 0), 10000));
                Assert.NotEqual(orders[0].OrderId, orders[1].OrderId);
                Assert.False(orders[0].HasError);
            }
            finally
            {
                ConfigCenter.Instance = saved;
            }
        }

        [Fact]
        public void FutuOrderConfirm_WithConfirmationOff_SendsTheOrderAndTheFuturesLoadShowsIt()
        {
            SignIn();
            ConfigCenter saved = ConfigCenter.Instance;
            ConfigCenter.Instance = new ConfigCenter();
            try
            {
                ConfigCenter.Instance.SetConfigBool(ConfigType.multiOrderInputViewAccF1, "befor_confirm", false);
                var order = new OrderInfo { Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 11, StockCode = "IF2412", Direction = 1, LimitPrice = 3900, VolumeTotalOriginal = 2, Order_oper_way = "13" };

                new RiskModel().FutuOrderConfirm(new List<OrderInfo> { order }, null, null, 2, false, ConfigType.multiOrderInputViewAccF1);

                Assert.True(SpinWait.SpinUntil(() => order.OrderId > 0, 10000));
                Assert.False(order.HasError);
                // The data centers load only after the send, so the futures order store, filled
                // from the server, must include the new order.
                DcService.Ins.Init();
                new ProgramInitializer().Init();
                TraderDataCenterManager.Instance.Init();
                Assert.True(SpinWait.SpinUntil(() => OrderDC.Futu.FastFindFirst(order.OrderId) != null, 10000));
                Assert.Equal("IF2412", OrderDC.Futu.FastFindFirst(order.OrderId).StockCode);
                // The screen's way goes with the order, so the grids that filter by it find it.
                Assert.Equal("13", OrderDC.Futu.FastFindFirst(order.OrderId).OrderOperWay);
            }
            finally
            {
                ConfigCenter.Instance = saved;
            }
        }
    }
}
