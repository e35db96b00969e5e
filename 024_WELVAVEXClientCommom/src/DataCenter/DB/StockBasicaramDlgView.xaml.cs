using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.DB
{
    /// <summary>
    /// The settings dialog of the single order screen.
    /// </summary>
    public partial class StockBasicaramDlgView : ParamDlgWindow
    {
        public StockBasicaramDlgView()
        {
            this.InitializeComponent();
        }
    }
}
