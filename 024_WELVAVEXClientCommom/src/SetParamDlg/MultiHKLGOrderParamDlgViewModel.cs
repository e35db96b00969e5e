using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The settings dialog of the Hong Kong connect multi-code order screen (section
    /// view__MulitOrderHKLGViewModel): OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class MultiHKLGOrderParamDlgViewModel : TraderParamDlgViewModel
    {
        public MultiHKLGOrderParamDlgViewModel()
            : base(ConfigType.view__MulitOrderHKLGViewModel)
        {
        }
    }
}
