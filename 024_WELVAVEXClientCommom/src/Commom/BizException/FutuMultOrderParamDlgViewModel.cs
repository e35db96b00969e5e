using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.BizException
{
    /// <summary>
    /// The settings dialog of the multi-account futures order screen (section MultiFSetInfo): OK
    /// saves, and the screen reloads its settings.
    /// </summary>
    public partial class FutuMultOrderParamDlgViewModel : TraderParamDlgViewModel
    {
        public FutuMultOrderParamDlgViewModel()
            : base(ConfigType.MultiFSetInfo)
        {
        }
    }
}
