using System.Linq;
using System.Threading;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.GroupTrade;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The group buy screen's position list (StockGroupBuyTradePosiView's view model), opened and
    /// refreshed once (F5) against the trading-server stand-in: it lists the held group G001 with
    /// its position, as the stand-in holds them.
    /// </summary>
    [Collection("Site configuration")]
    public class GroupPosiScreenTests : SiteServerTest
    {
        [Fact]
        public void TheBuyScreensFirstRefresh_ListsTheHeldGroupWithItsPosition()
        {
            SignIn();
            DcService.Ins.Init();
            new ProgramInitializer().Init();
            // A securities center that holds no group rows yet, as after sign-in.
            TraderDataCenterManager.Instance.InStockTradingDataCenter = new StockTradingDataCenter();
            TraderDataCenterManager.Instance.Init();
            var vm = new StockGroupBuyTradePosiViewModel();
            vm.Init();

            vm.DoRefreshCommand();
            vm.UnInit();

            // The rows are set on the view model's UI context, which an earlier test may have left in place.
            Assert.True(SpinWait.SpinUntil(() => vm.StockGroupInComeInfos.Any(g => g.ComboCode == "G001" && g.StockGroupPositionInfos != null && g.StockGroupPositionInfos.Count > 0), 10000));
            var group = Assert.Single(vm.StockGroupInComeInfos.Where(g => g.ComboCode == "G001"));
            Assert.Equal(new[] { 1000.0 }, group.StockGroupPositionInfos.Select(p => p.PosiQty).ToArray());
        }
    }
}
