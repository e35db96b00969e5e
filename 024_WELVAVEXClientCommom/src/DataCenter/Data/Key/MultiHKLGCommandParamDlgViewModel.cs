using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    /// <summary>
    /// The settings dialog of the Hong Kong connect multi-code command screen (section
    /// StockMultHKLGCommandParamSet): OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class MultiHKLGCommandParamDlgViewModel : TraderParamDlgViewModel
    {
        public MultiHKLGCommandParamDlgViewModel()
            : base(ConfigType.StockMultHKLGCommandParamSet)
        {
        }
    }
}
