/*
 * Places a real order and then modifies it through LDStockModifyHintViewModel, together with an
 * order id the server does not have. The view model sends one modify per order and counts the
 * replies. The test expects exactly one accepted and one refused, each with its reason in
 * OrderMsg. It then refreshes OrderDC to see the new price and quantity.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The order grids' modify feedback (LDStockModifyHintViewModel) against the stand-in: it
    /// modifies the orders itself (tdsecuL.4.14) and counts the replies; the order's reload shows
    /// its new price and quantity.
    /// </summary>
    [Collection("Site configuration")]
    public class OrderModifyDialogTests : SiteServerTest
    {
        [Fact]
        public void GridModifyFeedback_ModifiesEachOrder_CountsTakenAndRefused_AndTheReloadShowsTheNewPrice()
        {
            SignIn();
            DcService.Ins.Init();
            TraderDataCenterManager.Instance.Init();
            var live = new OrderInfo
            {
                Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1,
                VolumeTotalOriginal = 400, LimitPrice = 10.2, PriceType = 1, Batch_no = 7, Order_oper_way = "81",
            };
            bool? sent = null;
            // The callback sets sent. It stays null until the reply arrives, which is why the next
            // line polls for non-null.
            live.DoOrder((ok, row) => sent = ok);
            Assert.True(SpinWait.SpinUntil(() => sent != null, 10000));
            // OrderMsg is passed as the assertion message, so a failed send shows the server's
            // text.
            Assert.True(sent.Value, live.OrderMsg);
            // As the confirmation hands them on: the new price and quantity set, under a new batch.
            live.NewOrderPrice = 10.5;
            live.NewOrderVolume = 300;
            live.Batch_no = 8;
            // This OrderId is never placed in this test, so the server refuses the modify and the
            // refusal text lands in this order's OrderMsg.
            var unknown = new OrderInfo { OrderId = 777777, StockCode = "600000", Exchange_no = 1, NewOrderPrice = 9, NewOrderVolume = 100 };
            var hint = new LDStockModifyHintViewModel { IsStock = true };

            hint.ShowOrderInfoRsps(new List<OrderInfo> { live, unknown }, 0, 0);

            // Both replies arrive without blocking, so wait until the two counters together reach
            // the number of orders sent.
            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == 2, 10000));
            Assert.Equal(1, hint.SuccessCount);
            Assert.Equal(1, hint.FailCount);
            Assert.True(live.ReturnFlag);
            Assert.Equal("改单请求发送成功", live.OrderMsg);
            Assert.False(unknown.ReturnFlag);
            Assert.Contains("记录不存在", unknown.OrderMsg);
            // Refresh reloads the orders, so the lookup by the OrderId that DoOrder assigned sees
            // the modified values rather than the ones it was placed with.
            OrderDC.Secu.Refresh();
            OrderData modified = OrderDC.Secu.FastFindFirst(live.OrderId);
            Assert.Equal(10.5, modified.LimitPrice);
            Assert.Equal(300.0, Convert.ToDouble((object)modified.OrderQty));
        }
    }
}
