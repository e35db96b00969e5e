using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>
    /// The settings dialog of the futures command screen.
    /// </summary>
    public partial class FutuInvestCommandParamDlgView : ParamDlgWindow
    {
        public FutuInvestCommandParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
