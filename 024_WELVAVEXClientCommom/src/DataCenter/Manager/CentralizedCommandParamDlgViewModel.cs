using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Manager
{
    /// <summary>
    /// The settings dialog of the centralized command screen (section Centralized): OK saves, and
    /// the screen reloads its settings.
    /// </summary>
    public partial class CentralizedCommandParamDlgViewModel : TraderParamDlgViewModel
    {
        public CentralizedCommandParamDlgViewModel()
            : base(ConfigType.Centralized)
        {
        }
    }
}
