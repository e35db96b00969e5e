using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Data
{
    /// <summary>
    /// The algorithm screens' advanced settings (StrategyParamAdvancedSettingsViewModel).
    /// </summary>
    public partial class StrategyParamAdvancedSettingsView : ParamDlgWindow
    {
        public StrategyParamAdvancedSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
