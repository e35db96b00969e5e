/*
 * Every test first calls SignInAndLoad, then runs a row's own action and waits for its callback
 * through Await. It then refreshes the order or strategy store to read what the server kept.
 * Splits go through the SplitOrderDataCenter singleton, which reports each order to a callback;
 * the reports are collected in a ConcurrentQueue and polled. The repayment cancel dialog counts
 * successes and failures, and only its second confirm sets DialogResult.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.PubEvents;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.DB;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The order and strategy rows' own actions against the trading-server stand-in: a command
    /// execution sum's order row sent (OrderInfo.DoOrder) and cancelled by an order grid's cancel
    /// button (OrderInfo.DoCancel); a cancel the server refuses; a switch screen's strategy sent and
    /// cancelled (StrategyInfo.DoOrder, DoCancel); the single order screen's split orders
    /// (SplitOrderDataCenter.AddSplitOrderInfo), a split stopped from the split management; the
    /// command execution screen's margin repayment order cancel.
    /// </summary>
    [Collection("Site configuration")]
    public class OrderActionTests : SiteServerTest
    {
        /// <summary>Signs in and gives the desks' stores their loads.</summary>
        private void SignInAndLoad()
        {
            SignIn();
            DcService.Ins.Init();
            TraderDataCenterManager.Instance.Init();
        }

        /// <summary>Calls the action with a callback and waits for it; returns what it got.</summary>
        private static Tuple<bool, object> Await(Action<Action<bool, object>> action)
        {
            // The action gets a callback that stores its two arguments. The poll fails the test if
            // no callback arrives within 10 seconds.
            Tuple<bool, object> got = null;
            action((ok, obj) => got = Tuple.Create(ok, obj));
            Assert.True(SpinWait.SpinUntil(() => got != null, 10000));
            return got;
        }

        [Fact]
        public void CommandOrder_SentThenCancelled_IsCancelledOnTheNextLoad()
        {
            SignInAndLoad();
            // As a command execution sum builds a command's order row.
            var order = new OrderInfo
            {
                Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1,
                VolumeTotalOriginal = 400, LimitPrice = 10.2, PriceType = 1, Batch_no = 7,
                Command_id = 900001, Command_Batch_no = 1, comm_operator = 8001, Order_oper_way = "81",
            };

            // The method group DoOrder fits Action<Action<bool, object>>, so the row's send is
            // passed straight to Await.
            Tuple<bool, object> sent = Await(order.DoOrder);
            Assert.True(sent.Item1, order.OrderMsg);
            // The callback hands back the same row object, which now carries the OrderId read
            // below.
            Assert.Same(order, sent.Item2);
            // The store is reloaded from the server; without this, FastFindFirst would not see the
            // new order.
            OrderDC.Secu.Refresh();
            OrderData loaded = OrderDC.Secu.FastFindFirst(order.OrderId);
            Assert.NotNull(loaded);
            Assert.Equal(900001UL, Convert.ToUInt64((object)loaded.CommandId));
            // The server gives it its command's batch and a live status.
            Assert.Equal(1, loaded.CommandBatchNo);
            Assert.Equal(enumOrderRemainStatus.New, loaded.Status);

            // As an order grid's cancel button cancels the row it shows.
            var row = new OrderInfo((object)loaded);
            Tuple<bool, object> cancelled = Await(row.DoCancel);
            Assert.True(cancelled.Item1, row.OrderMsg);
            OrderDC.Secu.Refresh();
            // After the reload the server reports status "4" for the cancelled order.
            Assert.Equal("4", OrderDC.Secu.FastFindFirst(order.OrderId).Status);
        }

        [Fact]
        public void Cancel_RefusedByTheServer_HandsFalseAndTheServersMessage()
        {
            SignInAndLoad();
            // 777777 is in none of the server's records, so the server refuses the cancel.
            var row = new OrderInfo { OrderId = 777777, StockCode = "600000", Exchange_no = 1 };

            Tuple<bool, object> got = Await(row.DoCancel);

            Assert.False(got.Item1);
            // On refusal the callback still hands back the row, with OrderMsg holding the server's
            // text.
            var order = Assert.IsType<OrderInfo>(got.Item2);
            Assert.Contains("记录不存在", order.OrderMsg);
        }

        [Fact]
        public void Strategy_SentThenCancelled_ShowsInTheLoadThenIsCancelled()
        {
            SignInAndLoad();
            // As the switch screens build a strategy row from an order.
            var strategy = new StrategyInfo
            {
                ProductNo = 1, ExchGroupNo = 101, AssetAccoNo = 11, ExchangeNo = 1, StockCode = "600000", Dir = 1,
                StrategyQty = 3000, StrategyAmt = 30600, StrategyBatchNo = 5, BatchNo = 6, StrategyOperWay = "81",
                StrategyExecBroker = " ", TargetStrategyType = "TWAP", CommandOperNo = 8001, CoNo = 1,
            };

            Assert.True(Await(strategy.DoOrder).Item1, strategy.OrderMsg);
            // The send gives the strategy the number the server assigned. The lookups below use
            // it.
            Assert.True(strategy.StrategyId > 0);
            StrategyDC.Ins.Refresh();
            Assert.Equal("600000", (object)StrategyDC.Ins.FastFindFirst(strategy.StrategyId).StockCode);

            Assert.True(Await(strategy.DoCancel).Item1, strategy.OrderMsg);
            StrategyDC.Ins.Refresh();
            // After the cancel and a reload, the stored strategy's status is "b".
            Assert.Equal("b", StrategyDC.Ins.FastFindFirst(strategy.StrategyId).StrategyStatus);
        }

        [Fact]
        public void SplitOrder_SendsEachOrderWithItsTag_AndTheLoadShowsThem()
        {
            SignInAndLoad();
            // As the single order screen hands over a split of 500 into 300 and 200.
            var split = new SplitOrderModel
            {
                IntervalTimeMin = 0, IntervalTimeMax = 20, order_oper_way = "11",
                SendOrderList = new List<OrderInfoRsp>
                {
                    new OrderInfoRsp { Product_No = 1, Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 2, VolumeTotalOriginal = 300, LimitPrice = 10.1, PriceType = 1, Batch_no = 9, Str_Temp = "1" },
                    new OrderInfoRsp { Product_No = 1, Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 2, VolumeTotalOriginal = 200, LimitPrice = 10.1, PriceType = 1, Batch_no = 9, Str_Temp = "2" },
                },
            };
            var replies = new ConcurrentQueue<string>();

            // Each order's callback gets a request with IsSuccess and a StrTag that echoes the
            // row's Str_Temp, "1" or "2".
            SplitOrderDataCenter.GetInstance().AddSplitOrderInfo(split, (req, reply) => replies.Enqueue(req.IsSuccess + " " + req.StrTag), null);

            Assert.True(SpinWait.SpinUntil(() => replies.Count == 2, 10000));
            // The replies come in list order, "1" before "2", and both succeed.
            Assert.Equal(new[] { "True 1", "True 2" }, replies.ToArray());
            OrderDC.Secu.Refresh();
            // Both orders carry Batch_no 9, so the batch finds exactly these two. The quantities
            // are sorted (200, 300) so the check does not depend on store order.
            Assert.Equal(new[] { 200d, 300d }, OrderDC.Secu.FindAll(o => o.BatchNo == 9).Select(o => Convert.ToDouble((object)o.OrderQty)).OrderBy(q => q).ToArray());
        }
        [Fact]
        public void SplitManager_StoppingASplit_LeavesItsUnsentOrdersUnsent()
        {
            SignInAndLoad();
            var split = new SplitOrderModel
            {
                IntervalTimeMin = 500, IntervalTimeMax = 500, order_oper_way = "11",
                SendOrderList = new List<OrderInfoRsp>
                {
                    new OrderInfoRsp { Product_No = 1, Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 2, VolumeTotalOriginal = 300, LimitPrice = 10.1, PriceType = 1, Batch_no = 10, Str_Temp = "1" },
                    new OrderInfoRsp { Product_No = 1, Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 2, VolumeTotalOriginal = 200, LimitPrice = 10.1, PriceType = 1, Batch_no = 10, Str_Temp = "2" },
                },
            };
            var replies = new ConcurrentQueue<string>();
            SplitOrderDataCenter.GetInstance().AddSplitOrderInfo(split, (req, reply) => replies.Enqueue(req.StrTag), null);

            // As the single order screen's split management stops it before its second order.
            var manager = new SplitOrderInfoManangeViewModel(false);
            // The management view lists the same SplitOrderModel instance passed to
            // AddSplitOrderInfo, so it can be selected by reference.
            manager.SelectedSplitOrder = Assert.Single(manager.SplitOrders, s => s == split);
            manager.StopCommand.Execute();

            Assert.DoesNotContain(split, manager.SplitOrders);
            // A one-second wait, so that a second send, had it gone out, would have had time to
            // report its tag.
            Thread.Sleep(1000);
            Assert.DoesNotContain("2", replies);
        }
        [Fact]
        public void RepaymentOrderCancel_OfTheCommandExecutionScreen_CancelsOnTheFirstOkAndClosesOnTheSecond()
        {
            SignInAndLoad();
            // 900001 is an order the server holds and 123 is not, so exactly one of the two
            // cancels can succeed.
            var known = new MultiRzrqOrderModel { Order_Id = 900001UL, Order_Date = 20261213, Order_dir = 15 };
            var unknown = new MultiRzrqOrderModel { Order_Id = 123UL, Order_Date = 20261213, Order_dir = 15 };
            var dialog = new DirectRepaymentVoucherCommandExeOrderCancelViewModel();
            dialog.ShowOrderInfoRsps(new List<MultiRzrqOrderModel> { known, unknown });

            dialog.ConfirmCommand.Execute();

            // The first confirm sends both cancels. The wait ends when each has answered, as one
            // success plus one failure.
            Assert.True(SpinWait.SpinUntil(() => dialog.SuccessCount + dialog.FailCount == 2, 10000));
            Assert.Equal(1, dialog.SuccessCount);
            Assert.Equal("撤单成功", known.OrderMsg);
            // A null result means the dialog stays open after the first confirm. The second
            // confirm sets it to true.
            Assert.Null(dialog.DialogResult);
            dialog.ConfirmCommand.Execute();
            Assert.True(dialog.DialogResult);
        }
    }
}
