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
    /// The reminders (013) open with those loaded after sign-in and list added ones after F5.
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
            Assert.Equal(320d, view.SumFloatPandl);
            Assert.Equal(35500d, view.TotalBuyAmt);
        }

        [Fact]
        public void Reminders_OpenWithTheLoadedOnes_AndListAddedOnesWithTheirTextAfterF5()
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

            // The reminder screen (BusiRemindMagView) opens on the reminders the center keeps.
            var view = new BusiRemindMagViewModel();
            view.Init();
            Assert.True(SpinWait.SpinUntil(() => view.OptTaskInfos.Any(r => r.MarkInfo == "开盘检查"), 5000));

            // Two reminders added as its add sends them, then its F5.
            foreach (string text in new[] { "午间复盘", "收盘对账" })
            {
                Assert.NotNull(DcService.Ins.QueryNow<object>(new ReqFuncpubL_11_31DTO(DcService.Ins.CommonDTO) { exec_date = 20261211, exec_time = 130000, log_level = 2, mark_info = text }));
            }
            view.RefreshBusiData();

            Assert.True(SpinWait.SpinUntil(() => view.OptTaskInfos.Count(r => r.MarkInfo == "午间复盘" || r.MarkInfo == "收盘对账") == 2, 5000));
            Assert.Contains(view.OptTaskInfos, r => r.MarkInfo == "开盘检查");
        }
    }
}
