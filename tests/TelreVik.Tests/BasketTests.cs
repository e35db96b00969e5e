using System.Collections.Generic;
using WELVAVEX.Client.Basket.Model;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The basket screens (003) decide whether a constituent row is among the selected ones by its
    /// security, not by the row object: BasketComposModelComparer.
    /// </summary>
    public class BasketTests
    {
        [Fact]
        public void SelectedConstituent_IsFoundBySecurity_NotByRow()
        {
            var selected = new List<BasketComposModel>
            {
                new BasketComposModel { StockCodeNo = 600000, StockCode = "600000" },
                new BasketComposModel { StockCodeNo = 1, StockCode = "000001" },
            };
            var refreshedRow = new BasketComposModel { StockCodeNo = 1, StockCode = "000001" };
            var otherRow = new BasketComposModel { StockCodeNo = 2, StockCode = "000002" };

            Assert.Contains(refreshedRow, selected, new BasketComposModelComparer());
            Assert.DoesNotContain(otherRow, selected, new BasketComposModelComparer());
        }
    }
}
