using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Data
{
    /// <summary>
    /// The settings dialog of the algorithm order screen.
    /// </summary>
    public partial class StockAlgorithmMotherOrderParamDlgView : ParamDlgWindow
    {
        public StockAlgorithmMotherOrderParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
