using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    /// <summary>
    /// The settings dialog of the Hong Kong connect multi-code command screen.
    /// </summary>
    public partial class MultiHKLGCommandParamDlgView : ParamDlgWindow
    {
        public MultiHKLGCommandParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
