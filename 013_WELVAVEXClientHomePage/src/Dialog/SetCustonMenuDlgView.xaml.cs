using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.HomePage.Dialog
{
    /// <summary>
    /// The dialog that names a custom menu group and picks its menus (SetCustonMenuDlgViewModel).
    /// </summary>
    public partial class SetCustonMenuDlgView : LDWindowView
    {
        public SetCustonMenuDlgView()
        {
            InitializeComponent();
        }
    }
}
