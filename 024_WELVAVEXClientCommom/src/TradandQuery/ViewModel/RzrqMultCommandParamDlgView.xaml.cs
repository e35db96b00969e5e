using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.TradandQuery.ViewModel
{
    /// <summary>
    /// The settings dialog of the multi-account margin command screen.
    /// </summary>
    public partial class RzrqMultCommandParamDlgView : ParamDlgWindow
    {
        public RzrqMultCommandParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
