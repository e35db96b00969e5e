using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SwitchCommand.StandardBasketCommand;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The standard-basket command screens (016): the holdings the user picked on the benchmark
    /// account are handed to the command generator only when they are of the tradable (Easy)
    /// investment type.
    /// </summary>
    public class SwitchCommandTests
    {
        [Fact]
        public void OnlyTheTradableHoldingsOfTheSelectionAreHandedToTheCommandGenerator()
        {
            var center = StandardAccountCommandDataCenter.Instance;
            center.SelectPositionInfosChanged(new List<StockPositionInfo>
            {
                new StockPositionInfo { StockCode = "600000", Invest_type = 1 },
                new StockPositionInfo { StockCode = "600036", Invest_type = 2 },
            });

            Assert.Equal(new[] { "600000" }, center.GetSelectedPositionInfos().Select(p => p.StockCode).ToArray());
        }
    }
}
