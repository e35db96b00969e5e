using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.ClientPlugin.Core
{
    /// <summary>
    /// The settings dialog of the income swap command screen.
    /// </summary>
    public partial class IncomeSwapCommandParamDlgView : ParamDlgWindow
    {
        public IncomeSwapCommandParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
