using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Extend
{
    /// <summary>
    /// The settings dialog of the multi-account command screen.
    /// </summary>
    public partial class StockMultCommandParamDlgView : ParamDlgWindow
    {
        public StockMultCommandParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
