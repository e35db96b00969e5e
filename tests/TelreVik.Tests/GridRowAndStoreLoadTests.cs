using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.MessageManager;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// An order grid keeps one row a record through reloads and pushes (its rows' Compare,
    /// Create and Update, as the grids' BaseGridViewModelEx.OnDataChanged merges the store's
    /// changes; the grid view models themselves hold a grid control and load only with WPF); the
    /// centers' loaders answer the screens' queries from the server; a T0 order reaches the T0
    /// cancel list's filter (its operation kind) and the T0 order detail report's (its operator).
    /// </summary>
    [Collection("Site configuration")]
    public class GridRowAndStoreLoadTests : SiteServerTest
    {
        private StockTradingDataCenter SignInAndLoad()
        {
            SignIn();
            DcService.Ins.Init();
            TraderDataCenterManager.Instance.Init();
            return TraderDataCenterManager.Instance.InStockTradingDataCenter;
        }

        /// <summary>Has the server change an order's status, as the exchange's report does; the order is then pushed.</summary>
        private static void ServerSetsStatus(ulong orderId, string status)
        {
            Assert.NotNull(DcService.Ins.QueryNow<object>(new ReqFunctdsecuL_4_14DTO(DcService.Ins.CommonDTO) { order_id = orderId, order_status = status }));
        }

        [Fact]
        public void OrderReloadedTwiceAndPushed_IsOneRowOfItsGrid_WithThePushedStatus()
        {
            var rows = new List<OrderInfo>();
            // The order grids' merge of a change of the order store (BaseGridViewModelEx.OnDataChanged).
            SubscriptionToken token = DataChangedHelper.Subscribe<OrderData>(FilterData.RequestAll, changed =>
            {
                lock (rows)
                {
                    foreach (OrderData data in changed.Datas)
                    {
                        OrderInfo row = rows.FirstOrDefault(r => r.Compare(data));
                        if (row == null)
                        {
                            row = new OrderInfo();
                            row.Create(data);
                            rows.Insert(0, row);
                        }
                        else
                        {
                            row.Update(data);
                        }
                    }
                }
            });
            try
            {
                SignInAndLoad();
                Assert.True(SpinWait.SpinUntil(() => OrderDC.Secu.FastFindFirst(900001UL) != null, 10000));

                OrderDC.Secu.Refresh();
                OrderDC.Secu.Refresh();
                ServerSetsStatus(900001UL, "5");

                Assert.True(SpinWait.SpinUntil(() => OrderDC.Secu.FastFindFirst(900001UL).Status == "5", 10000));
                lock (rows)
                {
                    OrderInfo row = Assert.Single(rows, r => r.OrderId == 900001UL);
                    Assert.Equal("5", row.OrderStatus);
                    Assert.Equal("600036", row.StockCode);
                }
            }
            finally
            {
                DataChangedHelper.Unsubscribe<OrderData>(token);
            }
        }

        [Fact]
        public void ExternalCommandScreens_ListTheCommandAndTheTradeRecordedForIt()
        {
            StockTradingDataCenter stock = SignInAndLoad();
            var record = new WELVAVEX.Client.Commom.EventArgs.ReqFunctdsecuL_5_52DTO(DcService.Ins.CommonDTO)
            {
                comm_id = 900001UL, asset_acco_no = 11, exch_group_no = 101, exch_no = 1, stock_code = "600000", order_dir = 1, strike_qty = 200, strike_price = 10.6, strike_amt = 2120,
            };
            Assert.NotNull(DcService.Ins.QueryNow<object>(record));

            stock.QueryStockExternalCommandInfo(900001UL);
            stock.QueryExternalExecution(900001UL);

            Assert.Equal("600000", stock.GetCommandInfo(900001UL).StockCode);
            TraderInfoModel trade = Assert.Single(stock.GetTraderInfo(), t => t.Command_id == 900001UL);
            Assert.Equal(2120.0, Convert.ToDouble((object)trade.Execution_amt));
        }

        [Fact]
        public void SecuritiesCenterQueries_ListTheirStores()
        {
            StockTradingDataCenter stock = SignInAndLoad();

            stock.QueryStockOrderSumInfo();
            stock.QueryComboPosition();
            stock.QueryRzrqPosiLiabilityInfo();
            stock.QueryRzrqPosiLiabilityDetailInfo();

            // 007/010's order sums by operation kind and account: the seed order's batch.
            StockOrderSumInfoModel sum = Assert.Single(stock.GetOrderSumInfo(), s => s.Batch_no == 1 && s.Oper_kind == "1");
            Assert.Equal(1000.0, sum.Order_qty);
            // 008's combo positions and profits: the held group G001.
            Assert.Equal(1000, Assert.Single(stock.GetComboPositionInfo(), p => p.combo_code == "G001").curr_qty);
            Assert.Single(stock.GetComboProfitInfo(), p => p.combo_code == "G001");
            // 015's liabilities: financing of 600000, lending of 600036; the debt order of 600000.
            Assert.Equal(new[] { 1, 2 }, stock.GetRzrqPosiLiabilityInfo().Select(l => l.debt_type).OrderBy(t => t).ToArray());
            Assert.Equal("600000", Assert.Single(stock.GetRzrqPosiLiabilityDetailInfo()).stock_code);
        }

        [Fact]
        public void T0Screens_ListTheirSourcesPositionSumsAndMotherOrders()
        {
            StockTradingDataCenter stock = SignInAndLoad();
            List<MotherOrderModel> told = null;
            List<T0PositionInfo> sums = null;
            stock.OnMotherOrderInfoQuery += orders => told = orders;
            stock.OnT0PosiSumInfoRecevied += received => sums = received;

            stock.QueryT0SourceInfo();
            stock.QueryT0PosiSumInfo();
            stock.QueryMotherOrderList();

            Assert.Equal(1000.0, Assert.Single(stock.GetT0SourceInfos()).source_stock_qty);
            T0PositionInfo position = Assert.Single(sums);
            Assert.Equal("600000", position.StockCode);
            Assert.Equal(1000.0, position.Holding_qty);
            MotherOrderModel mother = Assert.Single(told, m => m.strategy_id == 900001UL);
            Assert.Equal(8001, mother.opor_no);
        }

        [Fact]
        public void Reminders_AnAddedOneIsListedOnTheReload()
        {
            StockTradingDataCenter stock = SignInAndLoad();
            stock.QueryOptTaskInfo();
            Assert.Equal("开盘检查", Assert.Single(stock.GetOptTaskInfo()).MarkInfo);

            // BusiRemindMagViewModel's add; its reply is not read, the list is reloaded.
            var add = new ReqFuncpubL_11_31DTO(DcService.Ins.CommonDTO) { busi_menu_no = 0, exec_date = 20261212, exec_time = 100000, log_level = 2, mark_info = "收盘检查" };
            Assert.NotNull(DcService.Ins.QueryNow<object>(add));
            stock.QueryOptTaskInfo();

            Assert.Equal(new[] { "开盘检查", "收盘检查" }, stock.GetOptTaskInfo().Select(t => t.MarkInfo).OrderBy(m => m).ToArray());
        }

        [Fact]
        public void FuturesCenterQueries_ListTheHedgingBasketsAndTheStartOfDayPositions()
        {
            SignInAndLoad();
            FutuTradingDataCenter futu = TraderDataCenterManager.Instance.InFutuTradingDataCenter;
            List<PositionInfoModel> staticPositions = null;
            futu.OnPositionUpdated += (request, positions) =>
            {
                if (request == "static")
                {
                    staticPositions = positions;
                }
            };

            futu.QueryHedgingBasketInfo();
            futu.QueryFutuStaticPosition();

            Assert.Equal(1, Assert.Single(futu.GetHedgingBasketInfo(), b => b.basket_id == 900001UL).record_batch_no);
            PositionInfoModel position = Assert.Single(staticPositions);
            Assert.Equal(9001, position.Contract_code_no);
            Assert.Equal(2L, position.Current_qty);
        }

        [Fact]
        public void T0OrderSent_IsHeldByTheT0CancelListsFilter()
        {
            StockTradingDataCenter stock = SignInAndLoad();
            ulong orderId = SendT0Order();
            ServerSetsStatus(orderId, "2");

            Assert.True(SpinWait.SpinUntil(() => stock.GetOrderInfos().Any(o => o.OrderId == orderId && o.OrderStatus == "2"), 10000));
            OrderInfo order = stock.GetOrderInfos().First(o => o.OrderId == orderId);
            // T0OrderInfoForCancelViewModel.FilterOrder: a T0 operation kind, the operator's own, cancellable.
            Assert.Contains(order.Oper_Kind, OrderOperKindConstType.T0OrderView);
            Assert.Equal(OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no, order.Operator_no);
        }

        [Fact]
        public void T0OrderSent_IsTheOperatorsOwnInTheT0OrderDetailReport()
        {
            SignInAndLoad();
            ulong orderId = SendT0Order();

            // T0RptOrderDetailViewModel's query of the day's orders and the rows it keeps: the
            // T0 operation kinds, the signed-in operator's own (the sent order; the seeded 900003 is of 20261211).
            List<FunctdsecuL_4_101Model> rows = DcService.Ins.QueryNow<FunctdsecuL_4_101Model>(new WELVAVEX.Client.DataCenter.Framework.Attribute.ReqFunctdsecuL_4_101DTO(DcService.Ins.CommonDTO));
            int operatorNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
            Assert.Equal(new[] { operatorNo }, rows.Where(o => o.order_oper_way == "14").Select(o => o.opor_no));
        }

        /// <summary>A T0 order (operation kind 14) sent as the T0 order screen's rows send one; its new number.</summary>
        private static ulong SendT0Order()
        {
            var order = new OrderInfo { Order_oper_way = "14", Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1, LimitPrice = 10.5, VolumeTotalOriginal = 300 };
            bool? sent = null;
            order.DoOrder((ok, row) => sent = ok);
            Assert.True(SpinWait.SpinUntil(() => sent != null, 10000));
            Assert.True(sent.Value, order.OrderMsg);
            return order.OrderId;
        }

        /// <summary>The order modify request under the function the stand-in keeps a changed order by (its status).</summary>
        private sealed class ReqFunctdsecuL_4_14DTO : ReqBaseDTO
        {
            public ReqFunctdsecuL_4_14DTO(CommonDTO commonDTO)
                : base(commonDTO)
            {
            }

            public ulong order_id { get; set; }

            public string order_status { get; set; }
        }
    }
}
