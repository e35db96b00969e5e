using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Converter
{
    /// <summary>
    /// The settings dialog of the single command screen (section SingleComm): OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class StockBasicCommandaramDlgViewModel : TraderParamDlgViewModel
    {
        public StockBasicCommandaramDlgViewModel()
            : base(ConfigType.SingleComm)
        {
        }
    }
}
