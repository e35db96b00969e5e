using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    /// <summary>
    /// The settings dialog of the futures command execution screen (section 期货指令交易): OK saves, and
    /// the screen reloads its settings.
    /// </summary>
    public partial class FutuInvestCommandExeParamDlgViewModel : TraderParamDlgViewModel
    {
        public FutuInvestCommandExeParamDlgViewModel()
            : base(ConfigType.期货指令交易)
        {
        }
    }
}
