using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Agent.Message.Base
{
    /// <summary>
    /// The settings dialog of the product switch command screen.
    /// </summary>
    public partial class ProductSwitchCommandNewParamDlgView : ParamDlgWindow
    {
        public ProductSwitchCommandNewParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
