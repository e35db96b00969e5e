/*
 * Sets the initial keyboard focus of the order confirm window from the Trading setting focus_type,
 * which defaults to 1.
 */
namespace WELVAVEX.Client.CommandOrder
{
    using System.Windows.Controls;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.Contract;
    using LDsdkDefineEx;
    using WELVAVEX.ClientPlugin;
    /// <summary>
    /// Interaction logic for FutuAndStockOrderConfirmDlgView.xaml
    /// </summary>
    public partial class FutuAndStockOrderConfirmDlgView : LDWindowView
    {
        public FutuAndStockOrderConfirmDlgView()
        {
            this.InitializeComponent();
            // Value 1 focuses the OK button and returns; any other value focuses Cancel instead.
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.Trading, "focus_type", 1) == 1)
            {
                this.btnOk.Focus();
                return;
            }
            this.btnCancel.Focus();
        }
    }
}
