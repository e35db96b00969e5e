using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Utilities
{
    /// <summary>
    /// The settings dialog of the futures and spot hedging order screen.
    /// </summary>
    public partial class FutuSpotOrderParamDlgView : ParamDlgWindow
    {
        public FutuSpotOrderParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
