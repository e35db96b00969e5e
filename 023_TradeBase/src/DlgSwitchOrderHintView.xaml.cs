/*
 * Code-behind for the switch-order result window; it only loads its XAML.
 */
using WELVAVEX.ClientPlugin;

namespace TradeBase
{
    public partial class DlgSwitchOrderHintView : LDWindowView
    {
        public DlgSwitchOrderHintView()
        {
            this.InitializeComponent();
        }

    }
}
