using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.ClientPlugin.Core
{
    /// <summary>
    /// The settings dialog of the income swap command screen (section IncomeSwapCommandInputView):
    /// OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class IncomeSwapCommandParamDlgViewModel : TraderParamDlgViewModel
    {
        public IncomeSwapCommandParamDlgViewModel()
            : base(ConfigType.IncomeSwapCommandInputView)
        {
        }
    }
}
