using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.TradingInfo.TradingViewResource
{
    /// <summary>
    /// The settings dialog of the multi-account option command screen.
    /// </summary>
    public partial class MultiOptionCommParamDlgView : ParamDlgWindow
    {
        public MultiOptionCommParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
