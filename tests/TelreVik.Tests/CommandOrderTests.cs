using WELVAVEX.Client.CommandOrder;
using WELVAVEX.Client.DataCenter;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The futures command account list (007): each account's row shows its progress as
    /// filled/ordered/commanded quantities, and a command update refreshes the row and that text.
    /// </summary>
    public class CommandOrderTests
    {
        [Fact]
        public void FutuCommandAccountRow_Update_RefreshesStatusAndProgress()
        {
            var row = new FutuCommandAccuntInfo(new FutuCommandInfoModel
            {
                comm_id = 7,
                comm_status = "3",
                strike_qty = 300,
                order_qty = 500,
                comm_qty = 1000,
            });
            Assert.Equal("300/500/1000", row.StrTemp);

            row.Update(new FutuCommandInfoModel
            {
                comm_id = 7,
                comm_status = "6",
                strike_qty = 400,
                order_qty = 600,
                comm_qty = 1000,
            });

            Assert.Equal("6", row.comm_status);
            Assert.Equal("400/600/1000", row.StrTemp);
        }
    }
}
