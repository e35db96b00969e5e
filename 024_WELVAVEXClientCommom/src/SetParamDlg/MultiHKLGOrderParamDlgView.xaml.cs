
namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The settings dialog of the Hong Kong connect multi-code order screen.
    /// </summary>
    public partial class MultiHKLGOrderParamDlgView : ParamDlgWindow
    {
        public MultiHKLGOrderParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
