using System.Threading;
using TelreVik;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.HomePage;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The home page's information aggregation (013) after sign-in: its figures sum the report
    /// rows of the operator's loaded accounts only (the stand-in's product 2 is not among them).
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
    }
}
