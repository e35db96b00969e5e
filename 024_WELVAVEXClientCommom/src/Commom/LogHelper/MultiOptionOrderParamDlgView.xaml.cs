using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.LogHelper
{
    /// <summary>
    /// The settings dialog of the multi-account option order screen.
    /// </summary>
    public partial class MultiOptionOrderParamDlgView : ParamDlgWindow
    {
        public MultiOptionOrderParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
