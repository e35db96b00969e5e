/*
 * Code-behind for a XAML-defined window based on LDWindowView, holding no logic beyond loading its
 * markup.
 */
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand.ParamDialog.View
{
    /// <summary>
    /// DlgReverseCommandTradeHintView.xaml 的交互逻辑
    /// </summary>
    public partial class DlgReverseCommandTradeHintView : LDWindowView
    {
        public DlgReverseCommandTradeHintView()
        {
            // Builds the UI from the XAML, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
