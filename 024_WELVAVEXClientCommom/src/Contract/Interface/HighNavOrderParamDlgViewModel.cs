using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Contract.Interface
{
    /// <summary>
    /// The settings dialog of the high-NAV order screen (section HighNavOrderInputViewConfig): OK
    /// saves, and the screen reloads its settings.
    /// </summary>
    public partial class HighNavOrderParamDlgViewModel : TraderParamDlgViewModel
    {
        public HighNavOrderParamDlgViewModel()
            : base(ConfigType.HighNavOrderInputViewConfig)
        {
        }
    }
}
