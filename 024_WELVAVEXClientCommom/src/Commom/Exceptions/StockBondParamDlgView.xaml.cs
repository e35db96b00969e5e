using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Exceptions
{
    /// <summary>
    /// The settings dialog of the reverse repo screen.
    /// </summary>
    public partial class StockBondParamDlgView : ParamDlgWindow
    {
        public StockBondParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
