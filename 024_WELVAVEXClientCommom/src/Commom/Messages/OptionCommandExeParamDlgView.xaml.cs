using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Messages
{
    /// <summary>
    /// The settings dialog of the option command execution screen.
    /// </summary>
    public partial class OptionCommandExeParamDlgView : ParamDlgWindow
    {
        public OptionCommandExeParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
