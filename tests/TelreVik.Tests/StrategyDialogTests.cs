using System;
using System.Collections.Generic;
using System.Threading;
using WELVAVEX.Client.Commom.Command;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Message;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The strategy grids' reversal confirmation (StrategyOppositeViewModel): a loaded strategy's
    /// row goes through the dialog as the grids' OppositeSumStrike does, becomes a strategy in the
    /// other direction of its traded quantity, and the stand-in keeps it where the strategy load
    /// reads it. The grids' pause and restart, through the same feedback, leave the strategy paused,
    /// then running.
    /// </summary>
    [Collection("Site configuration")]
    public class StrategyDialogTests : SiteServerTest
    {
        private void SignInAndLoad()
        {
            SignIn();
            DcService.Ins.Init();
            TraderDataCenterManager.Instance.Init();
            // This server's strategies, in place of those that an earlier test's server left.
            StrategyDC.Ins.Refresh();
        }

        [Fact]
        public void StrikeReversal_ThroughTheDialog_SendsTheTradedQuantityTheOtherWay()
        {
            SignInAndLoad();
            var view = new StrategyOppositeViewModel(0, true);
            view.ShowOrderInfoRsps(new List<ModifyStrategyModel> { new ModifyStrategyModel(StrategyDC.Ins.FastFindFirst(900001UL), false) });
            var sent = new List<StrategyInfo>();
            foreach (var operate in view.GetNewOrderInfo())
            {
                var item = new StrategyInfo(operate);
                item.StrategyQty = operate.NewOrderVolume;
                sent.Add(item);
            }

            var strategy = Assert.Single(sent);
            // As the grid then shows its feedback, which sends the reversal.
            var hint = new LDStrategyOptHintViewModel();
            hint.ShowOrderInfoRsps(sent, StrategyOperType.STRIKEOPPOSITE);
            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == 1, 10000));
            Assert.True(hint.SuccessCount == 1, strategy.OrderMsg);
            StrategyDC.Ins.Refresh();
            StrategyData kept = StrategyDC.Ins.FastFindFirst(strategy.StrategyId);
            Assert.NotNull(kept);
            Assert.Equal(500, kept.StrategyQty);
            Assert.Equal(2, kept.StrategyDir != 0 ? kept.StrategyDir : kept.Dir);
        }

        /// <summary>
        /// The strategy summaries' batch modify (LDManageStrategySumInfoViewModel.DoModifyDateCommand):
        /// the date dialog takes the running strategies of the chosen batch and gives them the new
        /// validity; the feedback modifies each (tdsecuL.11.18) and marks its row.
        /// </summary>
        [Fact]
        public void BatchModify_OfASummary_ModifiesItsRunningStrategies()
        {
            SignInAndLoad();

            var dates = new StrategySumModifyDateViewModel();
            dates.ShowOrderInfoRsps(new List<StrategySumInfo> { new StrategySumInfo { StrategyBatchNo = 1 } });
            dates.ValidType = 3;
            dates.ConfirmCommand.Execute();
            Assert.True(dates.DialogResult);
            List<MotherOrderModel> rows = dates.GetNewOrderInfo();
            MotherOrderModel row = Assert.Single(rows, r => r.strategy_id == 900001UL);
            Assert.Equal(3, row.strategy_valid_type);

            var hint = new StrategySumModifyHintViewModel();
            hint.ShowOrderInfoRsps(rows);
            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == rows.Count, 10000));
            Assert.True(hint.SuccessCount == rows.Count, row.OrderMsg);
            Assert.Equal("策略修改成功", row.OrderMsg);
        }

        [Fact]
        public void PauseAndRestart_ThroughTheFeedback_TheReloadShowsTheStrategyPausedThenRunning()
        {
            SignInAndLoad();
            // As the grids' Stop hands a running strategy to the feedback.
            var row = new StrategyInfo(StrategyDC.Ins.FastFindFirst(900001UL));
            var hint = new LDStrategyOptHintViewModel();

            hint.ShowOrderInfoRsps(new List<StrategyInfo> { row }, StrategyOperType.STOP);

            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == 1, 10000));
            Assert.True(hint.SuccessCount == 1, row.OrderMsg);
            StrategyDC.Ins.Refresh();
            Assert.Equal(TradeStrategyStatus.STATUS_PAUSE, StrategyDC.Ins.FastFindFirst(900001UL).StrategyStatus);

            // The grids' Start hands the paused strategy back.
            hint.ShowOrderInfoRsps(new List<StrategyInfo> { row }, StrategyOperType.RESTART);
            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == 1, 10000));
            StrategyDC.Ins.Refresh();
            Assert.Equal(TradeStrategyStatus.STATUS_RUN, StrategyDC.Ins.FastFindFirst(900001UL).StrategyStatus);
        }
    }
}
