/*
 * These tests drive the send dialogs' view models the way the order screens do. A feedback dialog
 * passes its rows to whoever handles its send event, then adds each reply it is called back with
 * onto the counts it started from. A confirmation dialog closes with the user's answer. The cancel
 * and pre-order feedbacks send to the in-process trading server, and the tests poll until the
 * counts cover every row. The pre-order test must confirm first, because the requests the feedback
 * sends come from the confirmation's PreOrderList.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The core's send dialogs: the feedback of a send (NewStockOrderHintViewModel, as the order
    /// screens fill it with after_confirm on), the confirmation before it (OrderConfirmViewModel),
    /// the order grids' cancel feedback (LDStockCancelHintViewModel) and the pre-order confirmation
    /// and feedback (PreOrderConfirmDlgViewModel, PreOrderHintViewModel) against the stand-in.
    /// </summary>
    [Collection("Site configuration")]
    public class SendResultDialogTests : SiteServerTest
    {

        [Fact]
        public void OrderFeedback_HandsTheRowsToTheSend_ThenCountsEachReplyOnTheGivenCounts_AndKeepsTheRefusal()
        {
            // The replies below carry these Str_Temp values as StrTag, and the assertions expect
            // each reply to land on the row with the same value.
            var rows = new List<OrderInfoRsp>
            {
                new OrderInfoRsp { Str_Temp = "1", StockCode = "600000" },
                new OrderInfoRsp { Str_Temp = "2", StockCode = "600000" },
            };
            var hint = new NewStockOrderHintViewModel(false);
            List<OrderInfoRsp> sent = null;
            object carried = null;
            // The handler captures what the dialog passes on, so the test can check that the
            // dialog forwards rather than sends.
            hint.OnSendOrderInfo += (list, hintViewModel) => { sent = list; carried = hintViewModel; };

            // As SingleOrderViewModel: one order of the batch already counted as failed.
            hint.ShowOrderInfoRsps(rows, 0, 1, hint);

            // Assert.Same checks that the handler got the caller's own list instance and the hint
            // object given as the fourth argument, not copies.
            Assert.Same(rows, sent);
            Assert.Same(hint, carried);
            // The success reply carries 7001 in field 1462, which the assertions expect to end up
            // as the first row's OrderId.
            var taken = new LDFastMessageAdapter();
            taken.SetInt64(1462, 7001);
            hint.Instance_OnReceviedCallBack(new ReqBaseDTO { StrTag = "1", IsSuccess = true }, taken);
            // A refused reply with an empty message body; its ErrorMessage is expected to become
            // the row's OrderMsg unchanged.
            hint.Instance_OnReceviedCallBack(new ReqBaseDTO { StrTag = "2", IsSuccess = false, ErrorMessage = "可用资金不足" }, new LDFastMessageAdapter());

            // The dialog started at 0 successes and 1 failure, so one success gives 1 and one
            // refusal gives 1 + 1 = 2 failures.
            Assert.Equal(1, hint.SuccessCount);
            Assert.Equal(2, hint.FailCount);
            Assert.True(rows[0].ReturnFlag);
            Assert.Equal(7001UL, rows[0].OrderId);
            Assert.Equal("订单下达成功", rows[0].OrderMsg);
            Assert.False(rows[1].ReturnFlag);
            Assert.Equal("可用资金不足", rows[1].OrderMsg);
        }

        [Fact]
        public void OrderConfirm_OkAndCancel_CloseWithTheAnswerTheCallerReads()
        {
            var ok = new OrderConfirmViewModel(false);
            bool? closedWith = null;
            ok.RequestClose += result => closedWith = result;
            ok.ShowOrderInfoRsps(new List<OrderInfoRsp> { new OrderInfoRsp { StockCode = "600000" } }, 0, 0);

            // The confirm command is expected to raise RequestClose with true and also set
            // DialogResult, since callers may read either one.
            ok.ConfirmCommand.Execute();

            Assert.Equal(true, closedWith);
            Assert.Equal(true, ok.DialogResult);
            // The single row that was shown comes back as one confirmation entry.
            Assert.Single(ok.StockOrderHints);

            // Cancel gives false even on a dialog that was never shown any rows.
            var cancel = new OrderConfirmViewModel(false);
            cancel.CancelCommand.Execute();
            Assert.Equal(false, cancel.DialogResult);
        }
    
        [Fact]
        public void GridCancelFeedback_CancelsEachOrder_CountsTakenAndRefused_AndKeepsTheServersMessage()
        {
            // This test signs in because both the order and its cancel go to the trading server.
            SignIn();
            // A real order is placed first so that the cancel below has a live order on the server
            // to act on.
            var live = new OrderInfo
            {
                Exch_group_No = 101, Asset_account_No = 11, Exchange_no = 1, StockCode = "600000", Direction = 1,
                VolumeTotalOriginal = 400, LimitPrice = 10.2, PriceType = 1, Batch_no = 7,
                Command_id = 900001, Command_Batch_no = 1, comm_operator = 8001, Order_oper_way = "81",
            };
            bool? sent = null;
            live.DoOrder((ok, row) => sent = ok);
            // DoOrder answers through its callback, so the test waits up to ten seconds for it.
            Assert.True(SpinWait.SpinUntil(() => sent != null, 10000));
            Assert.True(sent.Value, live.OrderMsg);
            // OrderId 777777 was never placed, so the server refuses to cancel it.
            var unknown = new OrderInfo { OrderId = 777777, StockCode = "600000", Exchange_no = 1 };
            var hint = new LDStockCancelHintViewModel { IsStock = true };

            // As BaseOrderViewModel's cancel: the dialog starts at no counts and cancels the rows.
            hint.ShowOrderInfoRsps(new List<OrderInfo> { live, unknown }, 0, 0);

            // Cancels are sent asynchronously, and the counts only settle once both replies have
            // come back.
            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == 2, 10000));
            Assert.Equal(1, hint.SuccessCount);
            Assert.Equal(1, hint.FailCount);
            Assert.Equal("撤单请求发送成功", live.OrderMsg);
            // Contains rather than Equal, because the row keeps the server's whole refusal text.
            Assert.Contains("记录不存在", unknown.OrderMsg);
        }
    
        [Fact]
        public void PreOrder_OkBuildsARequestPerRow_TheFeedbackSendsThemAndCountsTheReplies()
        {
            SignIn();
            // As SingleOrderViewModel's pre-order: the rows, confirmed, then sent from the feedback.
            var rows = new List<PreOrderInfo>
            {
                new PreOrderInfo
                {
                    SendId = 3, pd_no = 1, asset_acco_no = 11, exch_group_no = 101, exch_no = 1, StockCode = "600000",
                    OrderDirection = 1, price_type = 1, OrderPrice = 10.12345, OrderVolume = 500, pre_batch_no = 9, order_oper_way = "2011",
                },
            };
            var confirm = new PreOrderConfirmDlgViewModel();
            // Loads the rows into the confirmation. The request list that the feedback later sends
            // is built only when the user confirms.
            confirm.LoaderPreOrderInfos(rows, null, 10.1, true, false, false, null);

            confirm.ConfirmCommand.Execute();

            Assert.Equal(true, confirm.DialogResult);
            // PreOrderList is read back as the request type that the feedback's send handler
            // expects.
            var requests = (List<ReqFunctdsecuL_4_42DTO>)(object)confirm.PreOrderList;
            ReqFunctdsecuL_4_42DTO request = Assert.Single(requests);
            // The request's StrTag is the row's SendId as text (3 gives "3"), which is how replies
            // find their row.
            Assert.Equal("3", request.StrTag);
            Assert.Equal("600000", request.stock_code);
            // The row's price 10.12345 reaches the request rounded to four places, as 10.1235.
            Assert.Equal(10.1235, request.order_price);
            Assert.Equal(500, request.order_qty);

            var hint = new PreOrderHintViewModel();
            // The feedback only raises OnSendOrderInfo. This handler does the sending, and passes
            // the hint's callback so each reply is counted.
            hint.OnSendOrderInfo += list =>
            {
                foreach (ReqFunctdsecuL_4_42DTO req in list)
                {
                    string err;
                    Assert.True(OperatorManager.Instance.GetOperatorInfo().TradeLogic.AsyncSend(req, out err, hint.Instance_OnReceviedCallBack), err);
                }
            };
            hint.ShowOrderInfoRsps(rows, requests);

            // One row, so the wait ends at the first counted reply.
            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == 1, 10000));
            Assert.Equal(1, hint.SuccessCount);
            Assert.Equal("条件单下达成功", rows[0].OrderMsg);
        }
    }
}
