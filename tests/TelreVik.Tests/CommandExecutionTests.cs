using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The command execution screens: the securities desk's commands load after sign-in (the
    /// basket screens look them up by executor and batch), and the orders that a screen sends
    /// under a command (RiskModel.SendSecuOrders, tdsecuL.4.138) come back on the order reload
    /// with the command's number.
    /// </summary>
    [Collection("Site configuration")]
    public class CommandExecutionTests : SiteServerTest
    {
        [Fact]
        public void OrdersSentUnderACommand_ReloadWithTheCommandsNumber()
        {
            SignIn();
            DcService.Ins.Init();
            new ProgramInitializer().Init();
            TraderDataCenterManager.Instance.Init();
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            Assert.True(SpinWait.SpinUntil(() => stock.GetCommandInfo(8001, 1).Count > 0 && stock.GetStockCommandSumInfo().Count > 0, 10000));
            StockCommandInfoModel command = stock.GetCommandInfo(8001, 1).Single();
            Assert.Equal(900001UL, command.Command_id);
            Assert.Contains(stock.GetStockCommandSumInfo(), s => s.Batch_no == 1 && s.Command_executor == 8001 && s.Command_qty == 5000);

            var orders = new List<OrderInfo>
            {
                new OrderInfo { Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1, LimitPrice = 10.6, VolumeTotalOriginal = 100, Command_id = command.Command_id, Order_oper_way = "15" },
                new OrderInfo { Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1, LimitPrice = 10.6, VolumeTotalOriginal = 100, Command_id = command.Command_id, Order_oper_way = "15" },
            };
            RiskModel.SendSecuOrders(orders);
            Assert.True(SpinWait.SpinUntil(() => orders.TrueForAll(o => o.OrderId > 0), 10000));

            OrderDC.Secu.Refresh();
            foreach (OrderInfo order in orders)
            {
                OrderData reloaded = OrderDC.Secu.FastFindFirst(order.OrderId);
                Assert.NotNull(reloaded);
                Assert.Equal(900001UL, System.Convert.ToUInt64((object)reloaded.CommandId));
                Assert.Equal(1, reloaded.CommandBatchNo);
            }
        }

        [Fact]
        public void AnIssuedCommand_ReachesTheDesksCommandsByItsPush()
        {
            SignIn();
            DcService.Ins.Init();
            new ProgramInitializer().Init();
            TraderDataCenterManager.Instance.Init();
            ConfigCenter saved = ConfigCenter.Instance;
            ConfigCenter.Instance = new ConfigCenter();
            try
            {
                ConfigCenter.Instance.SetConfigBool(ConfigType.MultiCommandInputParams, "befor_confirm", false);
                var command = new StockCommandInfoRsp
                {
                    Product_No = 1, Exch_group_No = 101, AssetAccoNo = 11, Exchange_no = 1, StockCode = "600036",
                    Command_dir = 1, Command_qty = 800, Limit_price = 35.5, Batch_no = 9, Command_oper_way = "13",
                };

                new RiskModel().CommandrConfirm(new List<StockCommandInfoRsp> { command }, null, null, 800, false, ConfigType.MultiCommandInputParams, false);

                Assert.True(SpinWait.SpinUntil(() => command.Command_id > 0, 10000));
                StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
                Assert.True(SpinWait.SpinUntil(() => stock.GetCommandInfo(command.Command_id) != null, 10000));
                Assert.Equal("600036", stock.GetCommandInfo(command.Command_id).StockCode);
                Assert.NotNull(CommandDC.Secu.FastFindFirst(command.Command_id));
            }
            finally
            {
                ConfigCenter.Instance = saved;
            }
        }
    }
}
