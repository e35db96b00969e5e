using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Info
{
    /// <summary>
    /// The settings dialog of the multi-account order screen.
    /// </summary>
    public partial class StockMultOrderParamDlgView : ParamDlgWindow
    {
        public StockMultOrderParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
