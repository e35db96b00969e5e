using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.SetParamDlg.LDConfigurator.Config
{
    /// <summary>
    /// The settings dialog of the Hong Kong connect multi-account command screen (section
    /// PB_MultCommandHK_LD): OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class StockMultCommandHKParamDlgViewModel : TraderParamDlgViewModel
    {
        public StockMultCommandHKParamDlgViewModel()
            : base(ConfigType.PB_MultCommandHK_LD)
        {
        }
    }
}
