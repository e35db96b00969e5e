using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GroupTrade.Dialog
{
    /// <summary>
    /// The replies to the orders of a group trade as they come in, with the counts of successes and
    /// failures (StockGroupOrderHintDlgViewModel).
    /// </summary>
    public partial class StockGroupOrderHintDlgView : LDWindowView
    {
        public StockGroupOrderHintDlgView()
        {
            InitializeComponent();
        }
    }
}
