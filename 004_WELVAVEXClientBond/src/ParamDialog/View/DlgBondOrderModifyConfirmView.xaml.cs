using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Bond.ParamDialog.View
{
    /// <summary>
    /// The confirmation before the bond orders' modify (DlgBondOrderModifyConfirmViewModel): the
    /// orders with their new price and quantity and the price links; OK modifies them all, Cancel none.
    /// </summary>
    public partial class DlgBondOrderModifyConfirmView : LDWindowView
    {
        public DlgBondOrderModifyConfirmView()
        {
            InitializeComponent();
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
