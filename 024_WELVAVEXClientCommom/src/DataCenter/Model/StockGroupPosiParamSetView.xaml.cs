using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// The settings dialog of the group position trade screen (StockGroupPosiParamSetViewModel).
    /// </summary>
    public partial class StockGroupPosiParamSetView : ParamDlgWindow
    {
        public StockGroupPosiParamSetView()
        {
            this.InitializeComponent();
        }
    }
}
