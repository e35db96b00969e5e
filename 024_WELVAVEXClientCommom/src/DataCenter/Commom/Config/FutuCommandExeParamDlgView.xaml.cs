using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Commom.Config
{
    /// <summary>
    /// The settings dialog of the futures command execution screen.
    /// </summary>
    public partial class FutuCommandExeParamDlgView : ParamDlgWindow
    {
        public FutuCommandExeParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
