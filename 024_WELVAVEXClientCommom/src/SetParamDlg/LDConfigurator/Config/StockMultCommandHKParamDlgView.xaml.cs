using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.SetParamDlg.LDConfigurator.Config
{
    /// <summary>
    /// The settings dialog of the Hong Kong connect multi-account command screen.
    /// </summary>
    public partial class StockMultCommandHKParamDlgView : ParamDlgWindow
    {
        public StockMultCommandHKParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
