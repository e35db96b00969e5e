using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The settings dialog of the futures and spot hedging command screen (section
    /// FuturesSpotCommand): OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class FutuSpotCommandParamDlgViewModel : TraderParamDlgViewModel
    {
        public FutuSpotCommandParamDlgViewModel()
            : base(ConfigType.FuturesSpotCommand)
        {
        }
    }
}
