/*
 * Dialog code-behind that only loads its XAML layout on construction, with no other code.
 */
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand.ParamDialog.View
{
    public partial class DlgBondCommandModifyHintView : LDWindowView
    {
        public DlgBondCommandModifyHintView()
        {
            InitializeComponent();
        }
    }
}
