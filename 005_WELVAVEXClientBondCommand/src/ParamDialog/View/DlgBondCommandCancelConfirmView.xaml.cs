/*
 * Dialog window code-behind: its constructor only calls InitializeComponent to build the
 * XAML-defined controls.
 */
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand.ParamDialog.View
{
    public partial class DlgBondCommandCancelConfirmView : LDWindowView
    {
        public DlgBondCommandCancelConfirmView()
        {
            InitializeComponent();
        }
    }
}
