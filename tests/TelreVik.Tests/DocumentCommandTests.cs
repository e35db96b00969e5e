using System;
using System.Linq;
using System.Threading;
using TradeBase;
using TradeBase.DocumentCommand.Model;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The document commands against the trading-server stand-in: the one it keeps
    /// (data/document_command.txt, 800001) is in DocumentCommandDC after the sign-in load, and an
    /// order the document screen sends for it (DoDocOrder) is linked to it on the server
    /// (DoUpdateDocCommand); an order the risk trial stopped marks it with the rule (action 4,
    /// which the screen's send loop reads as settled) and leaves its approval and status; a new
    /// document command (DoCommand) goes out and reports back even for an account not kept here.
    /// </summary>
    [Collection("Site configuration")]
    public class DocumentCommandTests : SiteServerTest
    {
        private void SignInAndLoad()
        {
            SignIn();
            DcService.Ins.Init();
            DocumentCommandDC.Ins.Clear();
            TraderDataCenterManager.Instance.Init();
        }

        [Fact]
        public void KeptDocumentCommand_IsLoadedAfterSignIn_AndTheScreensOrderIsLinkedToItOnTheServer()
        {
            SignInAndLoad();
            Assert.True(SpinWait.SpinUntil(() => DocumentCommandDC.Ins.FastFindFirst(800001UL) != null, 10000));
            DocumentCommandData kept = DocumentCommandDC.Ins.FastFindFirst(800001UL);
            Assert.Equal("600000", kept.StockCode);
            Assert.Equal(1000, kept.CommandQty);
            Assert.Equal("2", kept.ApprStatus);
            Assert.Equal(0UL, kept.OrderId);

            // As the operator's document screen sends the order stage of an approved row
            // (DocumentCommandInfoViewModel.OnSendStrategyOrOrder, whose grid base needs WPF): its
            // orders built by the screen's model, each sent by DoDocOrder.
            foreach (OrderInfo order in new TradeBaseModel().GenerationDocOrder(new DocumentCommandModel(kept), 9))
            {
                order.DoDocOrder();
            }

            Assert.True(SpinWait.SpinUntil(() => DocumentCommandDC.Ins.FastFindFirst(800001UL).OrderId != 0, 10000));
            DocumentCommandDC.Ins.Refresh();
            DocumentCommandData reloaded = DocumentCommandDC.Ins.FastFindFirst(800001UL);
            Assert.NotEqual(0UL, reloaded.OrderId);
            Assert.Equal("2", reloaded.ApprStatus);
            OrderDC.Secu.Refresh();
            OrderData sent = OrderDC.Secu.FastFindFirst(reloaded.OrderId);
            Assert.NotNull(sent);
            Assert.Equal(1000.0, Convert.ToDouble((object)sent.OrderQty));
            Assert.Equal(9, reloaded.OrderBatchNo);
        }

        [Fact]
        public void NewDocumentCommandForAnAccountNotKeptHere_IsStillSentAndItsOutcomeReported()
        {
            SignInAndLoad();
            Assert.True(SpinWait.SpinUntil(() => DocumentCommandDC.Ins.FastFindFirst(800001UL) != null, 10000));
            // As the document file screen sends a row (DoSendDocCommand), for an account that is
            // not among the accounts kept here.
            var row = new DocumentCommandModel { ProductNo = 1, AssetAccountNo = 11, ExchGroupNo = 909, ExchNo = 1, StockCode = "600000", Dir = 1, Qty = 1000, Price = 10.5, DocBatchNo = 81 };
            bool? reported = null;

            Assert.True(row.DoCommand((ok, account, code, error, model) => reported = ok));

            Assert.True(SpinWait.SpinUntil(() => reported != null, 10000));
            Assert.True(reported);
        }

        [Fact]
        public void OrderTheRiskTrialStopped_MarksItsDocumentCommandWithTheRuleAndKeepsTheRest()
        {
            SignInAndLoad();
            Assert.True(SpinWait.SpinUntil(() => DocumentCommandDC.Ins.FastFindFirst(800001UL) != null, 10000));
            // As the document screen updates an order the risk trial refused (not sent).
            var order = new OrderInfo { DocCommandId = 800001, RiskRuleAction = "4", CompliRulesRemark = "单笔数量超限", NeedSend = false };

            order.DoUpdateDocCommand();

            Assert.True(SpinWait.SpinUntil(() => DocumentCommandDC.Ins.FastFindFirst(800001UL).RiskRuleAction == "4", 10000));
            DocumentCommandDC.Ins.Refresh();
            DocumentCommandData reloaded = DocumentCommandDC.Ins.FastFindFirst(800001UL);
            Assert.Equal("4", reloaded.RiskRuleAction);
            Assert.Equal("单笔数量超限", reloaded.RemarkInfo);
            Assert.Equal("2", reloaded.ApprStatus);
            Assert.Equal("1", reloaded.CommandStatus);
            Assert.Equal(0UL, reloaded.OrderId);
        }
    }
}
