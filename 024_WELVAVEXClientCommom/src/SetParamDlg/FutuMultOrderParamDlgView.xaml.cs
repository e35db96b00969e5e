
namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The settings dialog of the multi-account futures order screen.
    /// </summary>
    public partial class FutuMultOrderParamDlgView : ParamDlgWindow
    {
        public FutuMultOrderParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
