/*
 * Window code-behind whose constructor just builds the content defined in its XAML.
 */
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand.ParamDialog.View
{
    public partial class DlgBondCommandPrarmView : LDWindowView
    {
        public DlgBondCommandPrarmView()
        {
            InitializeComponent();
        }
    }
}
