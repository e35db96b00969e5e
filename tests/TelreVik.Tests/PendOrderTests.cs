using System;
using System.Linq;
using System.Threading;
using LDsdkDefineEx;
using TelreVik;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.NetAdapter;
using WELVAVEX.Client.Commom.Resources;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// Pending orders and pre-orders: what is sent to the trading-server stand-in is in its store
    /// after the load; the pend-order grid's start executes a waiting pending order and its cancel
    /// ends one, on the server and in ExecPendOrder; a cancel the server refuses keeps the order
    /// waiting and says why.
    /// </summary>
    [Collection("Site configuration")]
    public class PendOrderTests : SiteServerTest
    {
        public PendOrderTests()
        {
            OperatorManager.Instance = new OperatorManager();
        }

        private void SignInAndLoad(int port)
        {
            SignIn(port);
            DcService.Ins.Init();
            AccountDataCenterManager.Instance.IsLogined = false;
            new ProgramInitializer().Init();
            Assert.True(AccountDataCenterManager.Instance.IsLogined);
        }

        /// <summary>The server's pending order of this external number (tdsecuL.4.111).</summary>
        private static FunctdsecuL_4_111Model ServerRow(ulong externalNo)
        {
            return DcService.Ins.QueryNow<FunctdsecuL_4_111Model>(new ReqFunctdsecuL_4_111DTO(DcService.Ins.CommonDTO))
                .FirstOrDefault(r => r.external_no == externalNo);
        }

        [Fact]
        public void PendingOrderAndPreOrderSent_AreInTheirStoresAfterTheLoad()
        {
            SignInAndLoad(server.Port);
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            // A switch order sent as a pending order, as the switch orders' send dialog sends it.
            var pend = new NewPendOrderInfo { AssetAccoNo = 11, ExchGroupNo = 101, ExchNo = 1, StockCode = "600036", OrderDir = 2, PriceType = 1, OrderPrice = 35.6, OrderQty = 800, OrderOperWay = "81", CommId = 900001UL };
            bool? sent = null;
            pend.DoPendOrder((ok, _) => sent = ok);
            Assert.True(SpinWait.SpinUntil(() => sent != null, 10000));
            Assert.True(sent.Value, pend.OrderMsg);
            // A sell pre-order of a position, as the position pre-order screen sends it.
            var pre = new ReqFunctdsecuL_4_42DTO(op.CommonDTO) { pd_no = 1, asset_acco_no = 11, exch_group_no = 101, exch_no = 1, stock_code = "600000", order_dir = 2, price_type = 1, order_price = 10.8, order_qty = 400, pre_batch_no = 5, order_oper_way = "2013", pre_order_status = "11" };
            string err = "";
            LDFastMessageAdapter reply = null;
            Assert.True(op.TradeLogic.SyncSend(pre, ref err, ref reply), err);
            reply.FreeMsg();
            PendOrderDC.Ins.Clear();
            PreOrderDC.Ins.Clear();

            TraderDataCenterManager.Instance.Init();

            Assert.True(SpinWait.SpinUntil(() => PendOrderDC.Ins.FastFindFirst(pend.ExternalNo) != null && PreOrderDC.Ins.AllData().Count > 0, 10000));
            PendOrderData loaded = PendOrderDC.Ins.FastFindFirst(pend.ExternalNo);
            Assert.Equal("1", loaded.PendOrderStatus);
            Assert.Equal("600036", loaded.FunctdsecuL_4_111Model.stock_code);
            Assert.Equal(800d, ExecPendOrder.Ins.GetPendOrderInfo(pend.ExternalNo).OrderQty);
            Assert.NotNull(PendOrderDC.Ins.FastFindFirst(700001UL));
            PreOrderData preOrder = PreOrderDC.Ins.AllData().Single();
            Assert.Equal("600000", preOrder.Code.CodeInfo.Code);
            Assert.Equal(OrderDirection.Sell, preOrder.OrderDir);
            Assert.Equal(400L, preOrder.OrderQty);
        }

        [Fact]
        public void Start_ExecutesAWaitingPendingOrderOfItsWay_AndCancelEndsAnother()
        {
            SignInAndLoad(server.Port);
            PendOrderDC.Ins.Clear();
            TraderDataCenterManager.Instance.Init();
            Assert.True(SpinWait.SpinUntil(() => PendOrderDC.Ins.FastFindFirst(700002UL) != null, 10000));

            // The pend-order grid of way 81 opens, then its cancel button on the order of way 82.
            ExecPendOrder.Ins.Start(new[] { "81" });
            try
            {
                ExecPendOrder.Ins.CancelPendOrder(700002UL);
                Assert.True(SpinWait.SpinUntil(() => ExecPendOrder.Ins.GetPendOrderInfo(700001UL).PendOrderStatus == "3"
                    && ExecPendOrder.Ins.GetPendOrderInfo(700002UL).PendOrderStatus == "2", 10000));
            }
            finally
            {
                ExecPendOrder.Ins.Stop(new[] { "81" });
            }

            NewPendOrderInfo executed = ExecPendOrder.Ins.GetPendOrderInfo(700001UL);
            Assert.Equal("3", executed.ExeOrderStatus);
            Assert.Equal("订单下达成功", executed.OrderMsg);
            FunctdsecuL_4_111Model kept = ServerRow(700001UL);
            Assert.Equal("3", kept.pend_order_status);
            Assert.True(kept.order_id > 0);
            // The order sent for it carries its external number and command.
            OrderDC.Secu.Refresh();
            OrderData order = OrderDC.Secu.FastFindFirst(kept.order_id);
            Assert.Equal(700001UL, order.ExternalNo);
            Assert.Equal(500d, Convert.ToDouble((object)order.OrderQty));
            Assert.Equal("2", ServerRow(700002UL).pend_order_status);
            Assert.Equal("2", PendOrderDC.Ins.FastFindFirst(700002UL).PendOrderStatus);
            // The other way's order was not executed.
            Assert.Equal("1", ServerRow(700002UL).order_status);
        }

        [Fact]
        public void Cancel_TheServerRefuses_KeepsTheOrderWaitingAndSaysWhy()
        {
            SignInAndLoad(server.Port);
            PendOrderDC.Ins.Clear();
            TraderDataCenterManager.Instance.Init();
            Assert.True(SpinWait.SpinUntil(() => PendOrderDC.Ins.FastFindFirst(700001UL) != null, 10000));
            // A pending order the grid lists that the server no longer has.
            var gone = new FunctdsecuL_4_111Model { external_no = 799999, stock_code = "600000", order_qty = 100, order_oper_way = "81", pend_order_status = "1", order_status = "1" };
            PendOrderDC.Ins.Update(new PendOrderData(gone));

            ExecPendOrder.Ins.CancelPendOrder(799999UL);

            Assert.True(SpinWait.SpinUntil(() => ExecPendOrder.Ins.GetPendOrderInfo(799999UL) != null, 10000));
            NewPendOrderInfo info = ExecPendOrder.Ins.GetPendOrderInfo(799999UL);
            Assert.StartsWith("待执行订单撤销失败", info.OrderMsg);
            Assert.Equal("1", info.PendOrderStatus);
            Assert.Equal("1", PendOrderDC.Ins.FastFindFirst(799999UL).PendOrderStatus);
        }
    }
}
