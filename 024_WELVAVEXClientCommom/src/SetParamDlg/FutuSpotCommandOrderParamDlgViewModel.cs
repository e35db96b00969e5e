using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The settings dialog of the futures and spot command execution screen (section
    /// SecuritiesFuturesCommit): OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class FutuSpotCommandOrderParamDlgViewModel : TraderParamDlgViewModel
    {
        public FutuSpotCommandOrderParamDlgViewModel()
            : base(ConfigType.SecuritiesFuturesCommit)
        {
        }
    }
}
