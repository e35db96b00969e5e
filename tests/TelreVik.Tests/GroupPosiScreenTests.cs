using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.ClientPlugin;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The group position trade screen's position list (StockGroupPosiTradePosiView's view model):
    /// its rows are the held group with the kept positions of that group.
    /// </summary>
    public class GroupPosiScreenTests
    {
        [Fact]
        public void TheScreensRowsAreTheLoadedGroupWithItsPositions()
        {
            var center = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            center.ReceiveStockGroupInComes(new List<StockGroupInComeModel>
            {
                new StockGroupInComeModel { RowId = 9201UL, ComboCode = "H22G", ProductNo = 1, ExchGroupNo = 101, OpenPosiDate = 20261213 },
            });
            center.ReceiveStockGroupPositions(new List<StockGroupPositionModel>
            {
                new StockGroupPositionModel { RowId = 9211UL, ComboCode = "H22G", ProductNo = 1, ExchGroupNo = 101, OpenPosiDate = 20261213, AssetAccoNo = 11, StockCodeNo = 600000, PosiQty = 100 },
                new StockGroupPositionModel { RowId = 9212UL, ComboCode = "H22G", ProductNo = 1, ExchGroupNo = 101, OpenPosiDate = 20261213, AssetAccoNo = 11, StockCodeNo = 600036, PosiQty = 200 },
                new StockGroupPositionModel { RowId = 9213UL, ComboCode = "H22X", ProductNo = 1, ExchGroupNo = 101, OpenPosiDate = 20261213, AssetAccoNo = 11, StockCodeNo = 600000, PosiQty = 300 },
            });
            var vm = new StockGroupPosiTradePosiViewModel();

            vm.Init();
            vm.UnInit();

            // The rows are set on the UI context, which an earlier test may have left in place.
            Assert.True(SpinWait.SpinUntil(() => vm.StockGroupInComeInfos != null && vm.StockGroupInComeInfos.Any(g => g.ComboCode == "H22G"), 10000));

            var group = Assert.Single(vm.StockGroupInComeInfos.Where(g => g.ComboCode == "H22G"));
            Assert.Equal(new[] { 200.0, 100.0 }, group.StockGroupPositionInfos.Select(p => p.PosiQty).ToArray());
        }
    }
}
