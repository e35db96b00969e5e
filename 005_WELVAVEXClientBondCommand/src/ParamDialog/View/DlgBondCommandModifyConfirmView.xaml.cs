/*
 * LDWindowView code-behind; the constructor does nothing but build the controls its XAML markup
 * declares.
 */
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand.ParamDialog.View
{
    public partial class DlgBondCommandModifyConfirmView : LDWindowView
    {
        public DlgBondCommandModifyConfirmView()
        {
            InitializeComponent();
        }
    }
}
