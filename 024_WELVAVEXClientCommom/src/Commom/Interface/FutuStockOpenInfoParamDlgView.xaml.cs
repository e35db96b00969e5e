using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// The settings dialog of the futures/spot open-position query (the products it hides).
    /// </summary>
    public partial class FutuStockOpenInfoParamDlgView : ParamDlgWindow
    {
        public FutuStockOpenInfoParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
