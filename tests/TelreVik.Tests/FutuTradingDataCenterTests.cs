/*
 * Checks the futures trading center's position handling. A bulk-loaded position is replaced by a
 * pushed one with the same account, contract, long/short type and hedge flag. The push raises
 * OnPositionRecevied with the pushed object itself, and the six-value look-up then returns it.
 */
using System.Collections.Generic;
using System.Linq;
using MelviZo;
using WELVAVEX.Client.DataCenter;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The futures trading center as the screens reach it through
    /// TraderDataCenterManager.InFutuTradingDataCenter: a pushed position and the position look-up.
    /// </summary>
    public class FutuTradingDataCenterTests
    {
        /// <summary>
        /// Every position shares one account and contract, so loaded positions differ only by
        /// long/short type and hedge flag.
        /// </summary>
        private static PositionInfoModel Position(int longShortType, int hedgeFlag)
        {
            return new PositionInfoModel { Product_No = 1, Exch_group_No = 111, AssetAccoNo = 11, Exchange_no = 3, Contract_code = "IF2612", Longshort_type = longShortType, HedgeFlag = hedgeFlag };
        }

        [Fact]
        public void PushedPositionReplacesTheKeptOneAndAnswersTheAccountsLookUp()
        {
            var center = new FutuTradingDataCenter();
            center.ReceivePositionInfos("", new List<PositionInfoModel> { Position(1, 1), Position(2, 1) });
            var announced = new List<PositionInfoModel>();
            center.OnPositionRecevied += announced.Add;

            PositionInfoModel pushed = Position(1, 1);
            Assert.True(center.OnPush(TopicType.FUTU_ASACPOSI, pushed));

            Assert.Same(pushed, announced.Single());
            Assert.Equal(2, center.GetPositionInfo().Count);
            // The last two arguments are long/short type then hedge flag: (1, 2) was never loaded
            // and gives null, while (2, 1) was loaded, so swapping them would find a record.
            Assert.Same(pushed, center.GetPositionInfo(11, 111, "IF2612", 3, 1, 1));
            Assert.Null(center.GetPositionInfo(11, 111, "IF2612", 3, 1, 2));
        }
    }
}
