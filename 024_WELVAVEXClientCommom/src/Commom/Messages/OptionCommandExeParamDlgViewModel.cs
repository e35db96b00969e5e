using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Messages
{
    /// <summary>
    /// The settings dialog of the option command execution screen (section
    /// Deliver_Option_Exercise): OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class OptionCommandExeParamDlgViewModel : TraderParamDlgViewModel
    {
        public OptionCommandExeParamDlgViewModel()
            : base(ConfigType.Deliver_Option_Exercise)
        {
        }
    }
}
