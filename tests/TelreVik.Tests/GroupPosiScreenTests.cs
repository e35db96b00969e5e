using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.GroupTrade;
using WELVAVEX.ClientPlugin;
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
            // The loads after sign-in run anew (another test's may have left the code table of another server).
            AccountDataCenterManager.Instance.IsLogined = false;
            new ProgramInitializer().Init();
            // A securities center that holds no group rows yet, as after sign-in.
            TraderDataCenterManager.Instance.InStockTradingDataCenter = new StockTradingDataCenter();
            TraderDataCenterManager.Instance.Init();
            // No UI thread here: the screen sets its rows at once.
            var vm = new StockGroupBuyTradePosiViewModel { Dispatcher = new UIDispatcher(null) };
            vm.Init();

            vm.DoRefreshCommand();
            vm.UnInit();

            var group = Assert.Single(vm.StockGroupInComeInfos.Where(g => g.ComboCode == "G001"));
            Assert.Equal(new[] { 1000.0 }, group.StockGroupPositionInfos.Select(p => p.PosiQty).ToArray());
        }
    }
}
