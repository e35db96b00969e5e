using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Utilities
{
    /// <summary>
    /// The settings dialog of the futures and spot hedging order screen (section FutuSpotHedging):
    /// OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class FutuSpotOrderParamDlgViewModel : TraderParamDlgViewModel
    {
        public FutuSpotOrderParamDlgViewModel()
            : base(ConfigType.FutuSpotHedging)
        {
        }
    }
}
