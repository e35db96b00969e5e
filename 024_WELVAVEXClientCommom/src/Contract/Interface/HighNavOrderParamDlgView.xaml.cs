using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Contract.Interface
{
    /// <summary>
    /// The settings dialog of the high-NAV order screen.
    /// </summary>
    public partial class HighNavOrderParamDlgView : ParamDlgWindow
    {
        public HighNavOrderParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
