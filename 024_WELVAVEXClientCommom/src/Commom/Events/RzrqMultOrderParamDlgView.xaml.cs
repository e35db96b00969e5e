using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Events
{
    /// <summary>
    /// The settings dialog of the multi-account margin order screen.
    /// </summary>
    public partial class RzrqMultOrderParamDlgView : ParamDlgWindow
    {
        public RzrqMultOrderParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
