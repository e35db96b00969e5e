/*
 * Checks that backfilling one order through LDOrderConvertCommandHintViewModel creates a command
 * for it. The order is handed to the view model, which sends it without blocking. The test then
 * polls its success and fail counters and checks that a command id was written back onto the same
 * OrderInfo. The data centers are initialized only after that, so their load must bring the new
 * command into CommandDC.
 */
using System.Collections.Generic;
using System.Threading;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.batchoperatororder;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The command backfill ("指令补录") against the trading-server stand-in: each recorded
    /// order comes back as a command on
    /// the desk's command load.
    /// </summary>
    [Collection("Site configuration")]
    public class OrderConvertDialogTests : SiteServerTest
    {
        [Fact]
        public void Backfill_TheOrderIsRecordedAsACommand_ThatComesBackOnTheCommandLoad()
        {
            SignIn();

            var kept = new OrderInfo { OrderId = 9101, Product_No = 1, Asset_account_No = 11, Exch_group_No = 101, Exchange_no = 1, StockCode = "600000", Direction = 1, VolumeTotalOriginal = 300, LimitPrice = 10.5 };
            var hint = new LDOrderConvertCommandHintViewModel();
            hint.ShowOrderInfoRsps(new List<OrderInfo> { kept });

            // The send finishes on another thread. A sum of 1 means the single order has an
            // outcome either way, and the success count then tells which.
            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == 1, 10000));
            Assert.Equal(1, hint.SuccessCount);
            Assert.True(kept.Command_id > 0);
            DcService.Ins.Init();
            new ProgramInitializer().Init();
            TraderDataCenterManager.Instance.Init();
            // Looked up by the id the backfill set on kept, and polled because the load fills
            // CommandDC without blocking.
            Assert.True(SpinWait.SpinUntil(() => CommandDC.Secu.FastFindFirst(kept.Command_id) != null, 10000));
            Assert.Equal(300d, CommandDC.Secu.FastFindFirst(kept.Command_id).CommandQty);
        }
    }
}
