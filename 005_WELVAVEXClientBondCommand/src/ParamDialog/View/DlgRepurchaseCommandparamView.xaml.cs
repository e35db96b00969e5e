/*
 * LDWindowView code-behind; constructing it only runs InitializeComponent to build its
 * XAML-declared controls.
 */
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand.ParamDialog.View
{
    public partial class DlgRepurchaseCommandparamView : LDWindowView
    {
        public DlgRepurchaseCommandparamView()
        {
            InitializeComponent();
        }
    }
}
