/*
 * Opens the combination edit dialog in update mode on a private row (IsPublic 2) and checks its
 * header, flags and selected copy.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.ComposeTrade;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The combination dialog of 008 (EditComposeDlgViewModel), as the combination list opens it.
    /// </summary>
    public class ComposeTradeTests
    {
        [Fact]
        public void EditDialog_OfAPrivateCombination_EditsACopy_WithItsCodeLockedAndPrivateChosen()
        {
            var row = new StockGroupUnitModel { ComboCode = "ZH01", CombName = "Hedge", IsPublic = 2, RowId = 17 };

            var dialog = new EditComposeDlgViewModel(row, OperType.Update);

            Assert.Equal("组合修改", dialog.WindowHeader);
            // IsMod false here is what keeps the combination code locked during an update.
            Assert.False(dialog.IsMod);
            Assert.False(dialog.IsPublic);
            Assert.True(dialog.IsPrivate);
            // SelectedInfo is a separate object with the same values, so dialog edits do not touch
            // the list's row until saved.
            Assert.NotSame(row, dialog.SelectedInfo);
            Assert.Equal("ZH01", dialog.SelectedInfo.ComboCode);
            Assert.Equal(17, (object)dialog.SelectedInfo.RowId);

            dialog.SelectedInfo.CombName = "Renamed";
            Assert.Equal("Hedge", row.CombName);
        }
    }
}
