using System.Threading;
using WELVAVEX.Client.CommandOrder;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The futures command account list (007): each account's row shows its progress as
    /// filled/ordered/commanded quantities, and a command update refreshes the row and that text.
    /// </summary>
    public class CommandOrderTests
    {
        [Fact]
        public void FutuCommandAccountRow_Update_RefreshesStatusAndProgress()
        {
            var row = new FutuCommandAccuntInfo(new FutuCommandInfoModel
            {
                comm_id = 7,
                comm_status = "3",
                strike_qty = 300,
                order_qty = 500,
                comm_qty = 1000,
            });
            Assert.Equal("300/500/1000", row.StrTemp);

            row.Update(new FutuCommandInfoModel
            {
                comm_id = 7,
                comm_status = "6",
                strike_qty = 400,
                order_qty = 600,
                comm_qty = 1000,
            });

            Assert.Equal("6", row.comm_status);
            Assert.Equal("400/600/1000", row.StrTemp);
        }
    }

    /// <summary>
    /// The stock command execution screen's order lists (OrderOperKindConstType.CommandOrderView,
    /// which its order grids filter by): an order that its command summary sends under a command
    /// (LDStockExeCommandSumInfoViewModel.ExecuteOneCommand, whose grid base needs WPF: the way
    /// "15" that the screen gives it, OrderInfo.DoOrder) comes back from the server with a way that
    /// the lists hold.
    /// </summary>
    [Collection("Site configuration")]
    public class CommandExeOrderListTests : SiteServerTest
    {
        [Fact]
        public void AnOrderTheScreenSendsUnderItsCommand_ComesBackWithAWayItsOrderListsHold()
        {
            SignIn();
            DcService.Ins.Init();
            TraderDataCenterManager.Instance.Init();
            var order = new OrderInfo
            {
                Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1, VolumeTotalOriginal = 100,
                LimitPrice = 10.2, PriceType = 1, Batch_no = 3, Command_id = 900001, comm_operator = 8001, Order_oper_way = "15",
            };
            bool? sent = null;

            order.DoOrder((ok, row) => sent = ok);

            Assert.True(SpinWait.SpinUntil(() => sent != null, 10000));
            Assert.True(sent.Value, order.OrderMsg);
            OrderDC.Secu.Refresh();
            Assert.Contains(OrderDC.Secu.FastFindFirst(order.OrderId).OrderOperWay, OrderOperKindConstType.CommandOrderView);
        }
    }
}
