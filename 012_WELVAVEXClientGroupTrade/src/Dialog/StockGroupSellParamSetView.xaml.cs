using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GroupTrade.Dialog
{
    /// <summary>
    /// The settings dialog of the group sell screen (StockGroupSellParamSetViewModel).
    /// </summary>
    public partial class StockGroupSellParamSetView : LDWindowView
    {
        public StockGroupSellParamSetView()
        {
            InitializeComponent();
        }
    }
}
