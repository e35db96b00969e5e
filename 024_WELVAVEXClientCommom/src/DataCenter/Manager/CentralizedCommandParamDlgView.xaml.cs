using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Manager
{
    /// <summary>
    /// The settings dialog of the centralized command screen.
    /// </summary>
    public partial class CentralizedCommandParamDlgView : ParamDlgWindow
    {
        public CentralizedCommandParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
