/*
 * Code-behind for a dialog window whose constructor only builds the layout defined in XAML.
 */
using WELVAVEX.ClientPlugin;

namespace TradeBase.Dialogs
{
    /// <summary>
    /// DlgPrductSwitchCopyView.xaml 的交互逻辑
    /// </summary>
    public partial class DlgPrductSwitchCopyView : LDWindowView
    {
        public DlgPrductSwitchCopyView()
        {
            InitializeComponent();
        }
    }
}
