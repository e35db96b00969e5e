/*
 * Window code-behind whose sole step on construction is loading its XAML-declared layout.
 */
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand.ParamDialog.View
{
    public partial class DlgBondCommandCancelHintView : LDWindowView
    {
        public DlgBondCommandCancelHintView()
        {
            InitializeComponent();
        }
    }
}
