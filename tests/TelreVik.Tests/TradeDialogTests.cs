/*
 * Drives two dialog view models against a signed-in server session: one cancels futures pre-orders
 * and one sends algorithmic strategies. Each test signs in through SignInWithService, which also
 * initializes DcService so later queries reach the server. It then hands the dialog its rows and
 * polls the success and fail counts until both rows are counted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.TradingInfo.Dialogs;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The futures pre-order grids' cancel (DlgCancelPreFutuOrderConfirmViewModel, then
    /// DlgPreFutuOrderHintViewModel cancelling on the stand-in) and the algorithmic send's feedback
    /// (LDArithmeticHintViewModel), which sends only what the risk trial let through.
    /// </summary>
    [Collection("Site configuration")]
    public class TradeDialogTests : SiteServerTest
    {
        /// <summary>A futures pre-order as tdfutuL.4.147 lists it.</summary>
        public class PreFutuOrderRow
        {
            /// <summary>
            /// This is the only field read back from the query, used to check that the cancelled id
            /// is no longer listed.
            /// </summary>
            public ulong pre_order_id { get; set; }
        }

        private Operator SignInWithService()
        {
            Operator operatorInfo = SignIn();
            DcService.Ins.Init();
            return operatorInfo;
        }

        [Fact]
        public void FutuPreOrderCancel_Confirmed_IsGoneFromTheServer_AnUnknownOneKeepsTheRefusal()
        {
            Operator op = SignInWithService();
            // Creates a real pre-order first, so that one of the two cancels has something on the
            // server to cancel.
            var create = new global::WELVAVEX.Client.DataCenter.DC.ReqFunctdfutuL_4_47DTO(op.CommonDTO) { pd_no = 1, asset_acco_no = 11, exch_group_no = 101, exch_no = 11, contrc_code = "IF2412", order_dir = 1, contrc_dir = 1, order_price = 3900, order_qty = 1, pre_batch_no = 3 };
            string err = "";
            LDFastMessageAdapter reply = null;
            Assert.True(op.TradeLogic.SyncSend(create, ref err, ref reply), err);
            // The new id is read from the reply by its tag name. FreeMsg then releases the reply
            // message.
            ulong id = (ulong)reply.GetInt64(MessageMapping.TagOf("pre_order_id"));
            reply.FreeMsg();
            var rows = new List<PreFutuOrderInfo>
            {
                new PreFutuOrderInfo { PreOrderId = id, PreOrderStatus = "1" },
                new PreFutuOrderInfo { PreOrderId = 987654321UL, PreOrderStatus = "1" },
            };

            // Executing ConfirmCommand must leave DialogResult true. The cancels themselves go out
            // through the hint dialog built next.
            var confirm = new DlgCancelPreFutuOrderConfirmViewModel { Header = "条件单取消二次确认", ConfirmMsg = "请确认取消该条件单？" };
            confirm.ShowOrderInfoRsps(rows, rows.Count);
            confirm.ConfirmCommand.Execute();
            Assert.Equal(true, confirm.DialogResult);
            var hint = new DlgPreFutuOrderHintViewModel { Header = "条件单取消反馈" };
            hint.ShowOrderMonitorInfoRsps(rows, rows.Count);

            // Waits up to ten seconds until both rows are counted. 987654321 is not the id the
            // server returned for the created order.
            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == 2, 10000));
            Assert.Equal(1, hint.SuccessCount);
            Assert.Equal("条件单取消成功", rows[0].OrderMsg);
            // The unknown row's message starts with the fixed failure text and carries further
            // text after it, which the length check requires.
            Assert.StartsWith("条件单取消失败", rows[1].OrderMsg);
            Assert.True(rows[1].OrderMsg.Length > "条件单取消失败".Length);
            // The pre-order list is queried afresh from the server, so the check sees the server's
            // state rather than the rows.
            List<PreFutuOrderRow> left = DcService.Ins.QueryNow<PreFutuOrderRow>(new global::WELVAVEX.Client.DataCenter.Data.Request.ReqFunctdfutuL_4_147DTO(DcService.Ins.CommonDTO));
            Assert.DoesNotContain(left, r => r.pre_order_id == id);
        }

        [Fact]
        public void ArithmeticFeedback_SendsWhatTheRiskTrialLetThrough_AndCountsTheStoppedOneFailed()
        {
            SignInWithService();
            var passed = new StrategyInfo { CommandOperNo = 8001, CoNo = 1, ProductNo = 1, ExchGroupNo = 101, AssetAccoNo = 11, ExchangeNo = 1, StockCode = "600036", Dir = 1, StrategyQty = 1000, StrategyBatchNo = 8, StrategyOperWay = "2", TargetStrategyType = "TWAP", OrderMsg = "策略下达中..." };
            // As StrategyParamModel's risk callback marks a strategy that a rule forbids.
            var stopped = new StrategyInfo { CommandOperNo = 8001, CoNo = 1, ProductNo = 1, ExchGroupNo = 101, AssetAccoNo = 11, ExchangeNo = 1, StockCode = "600000", Dir = 1, StrategyQty = 200000, StrategyBatchNo = 8, StrategyOperWay = "2", TargetStrategyType = "TWAP", NeedSend = false, OrderMsg = "单笔委托数量超限" };

            var hint = new LDArithmeticHintViewModel { TitilText = "策略下达反馈" };
            // The dialog handles both strategies itself. Stopped has NeedSend false, so it is
            // expected to be counted as failed without being sent.
            hint.ShowInfos(new List<StrategyInfo> { passed, stopped });

            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == 2, 10000));
            Assert.Equal(1, hint.SuccessCount);
            Assert.True(passed.ReturnFlag, passed.OrderMsg);
            Assert.NotEqual(0UL, passed.StrategyId);
            Assert.Equal("单笔委托数量超限", stopped.OrderMsg);
            // A StrategyId of 0 and the untouched message show that stopped got no id, while
            // passed received a nonzero one.
            Assert.Equal(0UL, stopped.StrategyId);
        }
    }
}
