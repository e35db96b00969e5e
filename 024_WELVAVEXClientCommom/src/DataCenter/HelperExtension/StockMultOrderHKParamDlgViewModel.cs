using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    /// <summary>
    /// The settings dialog of the Hong Kong connect multi-account order screen (section
    /// Mult_HKOrder_ViewCenter): OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class StockMultOrderHKParamDlgViewModel : TraderParamDlgViewModel
    {
        public StockMultOrderHKParamDlgViewModel()
            : base(ConfigType.Mult_HKOrder_ViewCenter)
        {
        }
    }
}
