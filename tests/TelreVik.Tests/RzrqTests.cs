using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Rzrq;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The margin trading screens (015) show a debt record with its average deal price: the deal
    /// amount over the deal quantity, 0 while nothing is dealt (RzrqLiabilityDetailInfoModel).
    /// </summary>
    public class RzrqTests
    {
        [Fact]
        public void LiabilityDetail_DealPrice_IsDealAmountOverQuantity_AndZeroWithoutDeal()
        {
            var record = new RzrqPosiLiabilityDetailInfoModel { strike_qty = 500, strike_amt = 5000 };
            var row = new RzrqLiabilityDetailInfoModel(record);
            Assert.Equal(10, row.DealPrice);

            row.Update(new RzrqPosiLiabilityDetailInfoModel { strike_qty = 0, strike_amt = 0 });
            Assert.Equal(0, row.DealPrice);
        }
    }
}
