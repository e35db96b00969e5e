using WELVAVEX.Client.Bond.Model;
using WELVAVEX.Client.DataCenter;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The pledge-return screens (004, and 005's command screen through the same Bond.Model row)
    /// start a position's return quantity at its whole pledged quantity; RestitutionModel caps it at
    /// what the cash shortfall needs at the pledge ratio and rounds it down to whole lots.
    /// </summary>
    public class BondTests
    {
        [Fact]
        public void ReturnQuantity_IsCappedByShortfallAtRatio_AndRoundedDownToLots()
        {
            var position = new StockPositionInfoModel
            {
                StockAccountNo = 1,
                Exep_Put_Impawn = 5000.0,
                Order_unfrozen_qty = 800.0,
            };
            var code = new StockCodeInfo { ImpawnCode = "888880", ImpawnCodeNo = 888880, ImpawnRatio = 0.9, MinUnit = 100 };
            var row = new RestitutionModel(position, code) { AvaiLQty = 3000 };

            row.PutImpawnQty = (long)row.Impawn_Qty;

            Assert.Equal(4200, row.Impawn_Qty);
            Assert.Equal(3333, row.MaxValue);
            Assert.Equal(3300, row.PutImpawnQty);
            Assert.Equal(3300 * 0.9, row.ConversionStandardStock, 6);
        }

        [Fact]
        public void ReturnQuantity_OfARowWithoutCodeInfo_CanBeEntered()
        {
            var position = new StockPositionInfoModel { StockAccountNo = 1, Exep_Put_Impawn = 5000.0 };
            var row = new RestitutionModel(position, null);

            Assert.Null(Record.Exception(() => row.PutImpawnQty = 300));
            Assert.Equal(0, row.MinStep);
            Assert.InRange(row.PutImpawnQty.Value, 0, 300);
        }
    }
}
