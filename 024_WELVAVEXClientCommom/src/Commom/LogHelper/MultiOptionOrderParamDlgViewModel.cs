using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.LogHelper
{
    /// <summary>
    /// The settings dialog of the multi-account option order and command screens, in the section
    /// the screen passes: OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class MultiOptionOrderParamDlgViewModel : TraderParamDlgViewModel
    {
        public MultiOptionOrderParamDlgViewModel(ConfigType configType)
            : base(configType)
        {
        }
    }
}
