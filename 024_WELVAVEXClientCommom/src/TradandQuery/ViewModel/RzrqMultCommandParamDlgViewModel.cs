using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.TradandQuery.ViewModel
{
    /// <summary>
    /// The settings dialog of the multi-account margin command screen (section Rzrq): OK saves, and
    /// the screen reloads its settings.
    /// </summary>
    public partial class RzrqMultCommandParamDlgViewModel : TraderParamDlgViewModel
    {
        public RzrqMultCommandParamDlgViewModel()
            : base(ConfigType.Rzrq)
        {
        }
    }
}
