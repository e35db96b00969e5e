using System.Collections.Generic;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The core's send dialogs: the feedback of a send (NewStockOrderHintViewModel, as the order
    /// screens fill it with after_confirm on) and the confirmation before it (OrderConfirmViewModel).
    /// </summary>
    public class SendResultDialogTests
    {
        [Fact]
        public void OrderFeedback_HandsTheRowsToTheSend_ThenCountsEachReplyOnTheGivenCounts_AndKeepsTheRefusal()
        {
            var rows = new List<OrderInfoRsp>
            {
                new OrderInfoRsp { Str_Temp = "1", StockCode = "600000" },
                new OrderInfoRsp { Str_Temp = "2", StockCode = "600000" },
            };
            var hint = new NewStockOrderHintViewModel(false);
            List<OrderInfoRsp> sent = null;
            object carried = null;
            hint.OnSendOrderInfo += (list, hintViewModel) => { sent = list; carried = hintViewModel; };

            // As SingleOrderViewModel: one order of the batch already counted as failed.
            hint.ShowOrderInfoRsps(rows, 0, 1, hint);

            Assert.Same(rows, sent);
            Assert.Same(hint, carried);
            var taken = new LDFastMessageAdapter();
            taken.SetInt64(1462, 7001);
            hint.Instance_OnReceviedCallBack(new ReqBaseDTO { StrTag = "1", IsSuccess = true }, taken);
            hint.Instance_OnReceviedCallBack(new ReqBaseDTO { StrTag = "2", IsSuccess = false, ErrorMessage = "可用资金不足" }, new LDFastMessageAdapter());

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

            ok.ConfirmCommand.Execute();

            Assert.Equal(true, closedWith);
            Assert.Equal(true, ok.DialogResult);
            Assert.Single(ok.StockOrderHints);

            var cancel = new OrderConfirmViewModel(false);
            cancel.CancelCommand.Execute();
            Assert.Equal(false, cancel.DialogResult);
        }
    }
}
