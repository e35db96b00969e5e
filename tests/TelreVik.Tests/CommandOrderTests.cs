using System.Collections.Generic;
using System.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.CommandOrder;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.ClientPlugin;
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

        [Fact]
        public void HedgeBatchReferenceSpread_ScalesTheOpenStockOrdersByTheContractUnit()
        {
            WithHedgeContractAndEmptyCenters(centers =>
            {
                // 3000 shares still open at 10 in the batch: 30000, or 100 a contract unit.
                centers.InStockTradingDataCenter.UpdateOrderInfo(new OrderInfo { OrderId = 1, Batch_no = 5, LimitPrice = 10, VolumeTotalOriginal = 3000 });
                var row = new FutuAndStockOrderSumModel { OrderBatchNo = 5, ContractCode = "IF2612" };

                row.FutuDealMarketValue = 1200000;

                Assert.Equal(4000, row.DealPanKou, 6);
                Assert.Equal(3900, row.ConsultPanKou, 6);
            });
        }

        [Fact]
        public void HedgeCommandBatchReferenceSpread_ValuesAMarketPricedStockCommandAtItsActualPrice_PerContractUnit()
        {
            WithHedgeContractAndEmptyCenters(centers =>
            {
                // 3000 shares commanded at market, valued at 10: 30000, or 100 a contract unit.
                centers.InStockTradingDataCenter.UpdateStockCommandInfo(new StockCommandInfoModel { Command_id = 1, Batch_no = 5, LimitActualPrice = 10, Command_qty = 3000 });
                var row = new FutuSpotCommandSumModel { CommandBatchNo = 5, ContractCode = "IF2612" };
                row.FutuDealMarketValue = 1200000;
                Assert.Equal(3900, row.ConsultPanKou, 6);

                row.calcPanKou();

                Assert.Equal(3900, row.ConsultPanKou, 6);
            });
        }

        /// <summary>
        /// Runs body with IF2612 (contract unit 300) as the only contract and empty trading data
        /// centers, then puts back what was there.
        /// </summary>
        internal static void WithHedgeContractAndEmptyCenters(System.Action<TraderDataCenterManager> body)
        {
            List<ContractCodeInfo> contracts = ContractCodeCenter.ContractCodeInfos;
            TraderDataCenterManager centers = TraderDataCenterManager.Instance;
            FutuTradingDataCenter futu = centers.InFutuTradingDataCenter;
            StockTradingDataCenter stock = centers.InStockTradingDataCenter;
            try
            {
                ContractCodeCenter.SetCodeInfos(null, new List<ContractCodeInfo> { new ContractCodeInfo { Contrc_code_no = 9, Exchange_no = 11, Contract_code = "IF2612", Contract_unit = 300 } });
                centers.InFutuTradingDataCenter = new FutuTradingDataCenter();
                centers.InStockTradingDataCenter = new StockTradingDataCenter();
                body(centers);
            }
            finally
            {
                ContractCodeCenter.SetCodeInfos(null, contracts);
                centers.InFutuTradingDataCenter = futu;
                centers.InStockTradingDataCenter = stock;
            }
        }
    }

    /// <summary>
    /// The futures command account list keeps its own copy of the batch's commands, from which a
    /// toggle of the cancel box rebuilds the rows: a pushed status reaches that copy too.
    /// </summary>
    [Collection("Site configuration")]
    public class FutuCommandAccountListTests : SiteServerTest
    {
        [Fact]
        public void ACommandCancelledByAPush_StaysHiddenWhenTheCancelBoxIsToggled()
        {
            SignIn();
            TraderDataCenterManager centers = TraderDataCenterManager.Instance;
            FutuTradingDataCenter futu = centers.InFutuTradingDataCenter;
            centers.InFutuTradingDataCenter = new FutuTradingDataCenter();
            var list = new FutuCommandExeAccountListViewModel { Dispatcher = new UIDispatcher(null) };
            try
            {
                var command = new FutuCommandInfoModel { comm_id = 7, comm_batch_no = 5, comm_appr_status = "2", comm_status = "2", comm_qty = 10 };
                list.EventAggregator.GetEvent<PubSubEvent<List<FutuCommandAccuntInfo>>>().Publish(new List<FutuCommandAccuntInfo> { new FutuCommandAccuntInfo(command) });
                list.EventAggregator.GetEvent<PubSubEvent<FutuCommBatchNoListEventArg>>().Publish(new FutuCommBatchNoListEventArg { BatchNoList = { 5 } });
                Assert.Single(list.FutuCommandInfos);

                centers.InFutuTradingDataCenter.UpdateFutuCommandInfo(new FutuCommandInfoModel { comm_id = 7, comm_batch_no = 5, comm_appr_status = "2", comm_status = "6", comm_qty = 10 });
                Assert.Empty(list.FutuCommandInfos);
                list.IsTradCancelCheck = true;
                list.CheckStatusCmd.Execute(null);
                Assert.Equal("6", Assert.Single(list.FutuCommandInfos).comm_status);
                list.IsTradCancelCheck = false;
                list.CheckStatusCmd.Execute(null);

                Assert.Empty(list.FutuCommandInfos);
            }
            finally
            {
                list.UnInit();
                centers.InFutuTradingDataCenter = futu;
            }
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
