using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Contract.ViewConfig
{
    /// <summary>
    /// The settings dialog of the product switch screen.
    /// </summary>
    public partial class ProductSwitchCommandParamDlgView : ParamDlgWindow
    {
        public ProductSwitchCommandParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
