using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.DB
{
    /// <summary>
    /// The settings dialog of the single order screen (section SingleOrder): OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class StockBasicaramDlgViewModel : TraderParamDlgViewModel
    {
        public StockBasicaramDlgViewModel()
            : base(ConfigType.SingleOrder)
        {
        }
    }
}
