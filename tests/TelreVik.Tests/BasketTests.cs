using System.Collections.Generic;
using LDsdkDefineEx;
using WELVAVEX.Client.Basket.Model;
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.ClientPlugin;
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

    /// <summary>
    /// The file import screen (003) with its filter on (the default): a row that the first quote
    /// shows limit-locked leaves the selection, so it is not sent.
    /// </summary>
    [Collection("Site configuration")]
    public class FileImportBasketTests : SiteServerTest
    {
        [Fact]
        public void ARowThatTheFirstQuoteShowsLimitUp_LeavesTheSelection()
        {
            SignIn();
            var screen = new FileImportBasketCommandViewModel { Dispatcher = new UIDispatcher(null) };
            var row = new BasketComposModel { StockCodeNo = 1, StockCode = "600000", Exchange_no = 1, StopStatus = "1", IsSelected = true, order_qty = 100 };
            screen.BasketComposModelInfos.Add(row);
            screen.SelectedItems.Add(row);

            // At the upper limit (11.00) with no sellers.
            var quote = new StockLevelRealTimeData { PriceUnit = 1000, PrevClose = 10000, NewPrice = 11000, UpPrice = 11000, DownPrice = 9000, BuyCount1 = 500, SellCount1 = 0 };
            screen.OnQuotationRecevied(new QuotationData { ExchangeNo = 1, Code = "600000", stockData = quote });

            Assert.Equal("3", row.LimitUpDownStatus);
            Assert.DoesNotContain(row, screen.SelectedItems);
            Assert.Equal(0m, row.order_qty);
        }
    }
}
