using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    /// <summary>
    /// The settings dialog of the futures command execution screen.
    /// </summary>
    public partial class FutuInvestCommandExeParamDlgView : ParamDlgWindow
    {
        public FutuInvestCommandExeParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
