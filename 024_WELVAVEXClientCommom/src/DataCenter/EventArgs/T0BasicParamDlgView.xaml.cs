using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.EventArgs
{
    /// <summary>
    /// The T0 order window's settings dialog (T0BasicParamDlgViewModel).
    /// </summary>
    public partial class T0BasicParamDlgView : ParamDlgWindow
    {
        public T0BasicParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
