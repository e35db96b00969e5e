using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Basket.View
{
    /// <summary>
    /// The cancel of a basket batch's commands (BasketCommandManagementCancelDlgViewModel): the
    /// batch's commands; Cancel-commands sends one cancel each and closes when none failed.
    /// </summary>
    public partial class BasketCommandManagementCancelDlgView : LDWindowView
    {
        public BasketCommandManagementCancelDlgView()
        {
            InitializeComponent();
        }
    }
}
