using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The settings dialog of the multi-account margin order screen (section RzrqOrderView): OK
    /// saves, and the screen reloads its settings.
    /// </summary>
    public partial class RzrqMultOrderParamDlgViewModel : TraderParamDlgViewModel
    {
        public RzrqMultOrderParamDlgViewModel()
            : base(ConfigType.RzrqOrderView)
        {
        }
    }
}
