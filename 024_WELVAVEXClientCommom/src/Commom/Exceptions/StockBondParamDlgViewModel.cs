using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Exceptions
{
    /// <summary>
    /// The settings dialog of the reverse repo screen (section ReverseRepo): OK saves, and the
    /// screen reloads its settings.
    /// </summary>
    public partial class StockBondParamDlgViewModel : TraderParamDlgViewModel
    {
        public StockBondParamDlgViewModel()
            : base(ConfigType.ReverseRepo)
        {
        }
    }
}
