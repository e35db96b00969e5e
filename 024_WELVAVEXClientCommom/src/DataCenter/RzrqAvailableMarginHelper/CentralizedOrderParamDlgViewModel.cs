using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The settings dialog of the centralized order screen (section CentralizedOrderConfig): OK
    /// saves, and the screen reloads its settings.
    /// </summary>
    public partial class CentralizedOrderParamDlgViewModel : TraderParamDlgViewModel
    {
        public CentralizedOrderParamDlgViewModel()
            : base(ConfigType.CentralizedOrderConfig)
        {
        }
    }
}
