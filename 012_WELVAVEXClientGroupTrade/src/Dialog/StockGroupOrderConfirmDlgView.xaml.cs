using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GroupTrade.Dialog
{
    /// <summary>
    /// The orders of a group trade, shown for confirmation before they are sent
    /// (StockGroupOrderConfirmDlgViewModel).
    /// </summary>
    public partial class StockGroupOrderConfirmDlgView : LDWindowView
    {
        public StockGroupOrderConfirmDlgView()
        {
            InitializeComponent();
        }
    }
}
