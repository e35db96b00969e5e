using WELVAVEX.Client.FuturesSpot;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The futures-spot order summary (010): its spreads are per contract unit, so a row whose
    /// futures contract is unknown shows no spread rather than dividing by nothing.
    /// </summary>
    public class FuturesSpotTests
    {
        [Fact]
        public void OrderSum_WithUnknownContract_ShowsNoSpreads()
        {
            var row = new FutuSpotOrderSumModel
            {
                ContractCode = "IF9999",
                DealPanKou = 12.5,
                ConsultPanKou = 7.5,
            };

            row.calcPanKou();

            Assert.Equal(0, row.DealPanKou);
            Assert.Equal(0, row.ConsultPanKou);
        }
    }
}
