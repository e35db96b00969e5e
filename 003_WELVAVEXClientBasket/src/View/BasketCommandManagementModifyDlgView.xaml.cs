using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Basket.View
{
    /// <summary>
    /// The modify of a basket batch's commands (BasketCommandManagementModifyDlgViewModel): each
    /// command's new price and quantity and the batch's validity; Modify sends them and closes
    /// when none failed.
    /// </summary>
    public partial class BasketCommandManagementModifyDlgView : LDWindowView
    {
        public BasketCommandManagementModifyDlgView()
        {
            InitializeComponent();
        }
    }
}
