using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The settings dialog of the centralized order screen.
    /// </summary>
    public partial class CentralizedOrderParamDlgView : ParamDlgWindow
    {
        public CentralizedOrderParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
