using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    /// <summary>
    /// The settings dialog of the Hong Kong connect multi-account order screen.
    /// </summary>
    public partial class StockMultOrderHKParamDlgView : ParamDlgWindow
    {
        public StockMultOrderHKParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
