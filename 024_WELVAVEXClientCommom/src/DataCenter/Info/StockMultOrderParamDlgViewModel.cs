using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Info
{
    /// <summary>
    /// The settings dialog of the multi-account order screen (section multiOrderInputViewAccF1): OK
    /// saves, and the screen reloads its settings.
    /// </summary>
    public partial class StockMultOrderParamDlgViewModel : TraderParamDlgViewModel
    {
        public StockMultOrderParamDlgViewModel()
            : base(ConfigType.multiOrderInputViewAccF1)
        {
        }
    }
}
