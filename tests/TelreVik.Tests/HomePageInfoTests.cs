using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TelreVik;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.HomePage;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The home page's information aggregation (013) after sign-in: its figures sum the report
    /// rows of the operator's loaded accounts only (the stand-in's product 2 is not among them).
    /// The reminders (013) open with those loaded after sign-in and list added ones after F5; a
    /// deleted one leaves them as the server publishes its drop.
    /// </summary>
    [Collection("Site configuration")]
    public class HomePageInfoTests : SiteServerTest
    {
        [Fact]
        public void Figures_SumOnlyTheRowsOfTheLoadedAccounts()
        {
            SignIn();
            DcService.Ins.Init();
            new ProgramInitializer().Init();

            var view = new InfoArggregationViewModel();
            view.RefreshData();

            Assert.True(SpinWait.SpinUntil(() => view.SumCaptilAmt != 0 && view.TotalHoldMarketValue != 0 && view.TotalBuyAmt != 0, 10000));
            Assert.Equal(1500000d, view.SumCaptilAmt);
            Assert.Equal(10500d, view.TotalHoldMarketValue);
            Assert.Equal(450d, view.SumFloatPandl);
            Assert.Equal(35500d, view.TotalBuyAmt);
        }

        /// <summary>Signs in, waits for the reminders loaded after sign-in, and opens the reminder screen (BusiRemindMagView) on those the center keeps.</summary>
        private BusiRemindMagViewModel OpenReminders()
        {
            SignIn();
            DcService.Ins.Init();
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            List<OptTaskInfoModel> loaded = null;
            System.Action<List<OptTaskInfoModel>> told = tasks => loaded = tasks;
            stock.OnOptTaskInfosRecevied += told;
            try
            {
                TraderDataCenterManager.Instance.Init();
                Assert.True(SpinWait.SpinUntil(() => loaded != null, 10000));
            }
            finally
            {
                stock.OnOptTaskInfosRecevied -= told;
            }

            var view = new BusiRemindMagViewModel();
            view.Init();
            Assert.True(SpinWait.SpinUntil(() => view.OptTaskInfos.Any(r => r.MarkInfo == "开盘检查"), 5000));
            return view;
        }

        [Fact]
        public void Reminders_OpenWithTheLoadedOnes_AndListAddedOnesWithTheirTextAfterF5()
        {
            BusiRemindMagViewModel view = OpenReminders();

            // Two reminders added as its add sends them, then its F5.
            foreach (string text in new[] { "午间复盘", "收盘对账" })
            {
                Assert.NotNull(DcService.Ins.QueryNow<object>(new ReqFuncpubL_11_31DTO(DcService.Ins.CommonDTO) { exec_date = 20261211, exec_time = 130000, log_level = 2, mark_info = text }));
            }
            view.RefreshBusiData();

            Assert.True(SpinWait.SpinUntil(() => view.OptTaskInfos.Count(r => r.MarkInfo == "午间复盘" || r.MarkInfo == "收盘对账") == 2, 5000));
            Assert.Contains(view.OptTaskInfos, r => r.MarkInfo == "开盘检查");
        }

        [Fact]
        public void Reminders_ADeletedOneLeavesTheCenterAndTheScreen_WithoutF5AndAfterIt()
        {
            BusiRemindMagViewModel view = OpenReminders();

            // The screen's 删除 of the seeded reminder (pubL.11.33 by its row_id); the server publishes the drop.
            Assert.NotNull(DcService.Ins.QueryNow<object>(new ReqFuncpubL_11_33DTO(DcService.Ins.CommonDTO) { row_id = 900001 }));

            Assert.True(SpinWait.SpinUntil(() => view.OptTaskInfos.ToList().All(r => r.RowId != 900001), 5000));
            Assert.DoesNotContain(TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOptTaskInfo(), t => t.RowId == 900001);
            view.RefreshBusiData();
            Assert.DoesNotContain(view.OptTaskInfos, r => r.RowId == 900001);
            Assert.DoesNotContain(TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOptTaskInfo(), t => t.RowId == 900001);
        }
    }
}
