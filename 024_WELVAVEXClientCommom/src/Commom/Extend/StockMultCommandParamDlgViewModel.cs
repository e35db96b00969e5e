using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Extend
{
    /// <summary>
    /// The settings dialog of the multi-account command screen (section MultiCommandInputParams):
    /// OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class StockMultCommandParamDlgViewModel : TraderParamDlgViewModel
    {
        public StockMultCommandParamDlgViewModel()
            : base(ConfigType.MultiCommandInputParams, false)
        {
        }
    }
}
