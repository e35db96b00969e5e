using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Contract.Interface
{
    /// <summary>
    /// The settings dialog of the high-NAV order screen (quick quantities).
    /// </summary>
    public partial class HighNavOrderKJSParamDlgView : ParamDlgWindow
    {
        public HighNavOrderKJSParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
