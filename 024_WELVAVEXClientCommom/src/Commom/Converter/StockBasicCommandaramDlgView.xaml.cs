using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Converter
{
    /// <summary>
    /// The settings dialog of the single command screen.
    /// </summary>
    public partial class StockBasicCommandaramDlgView : ParamDlgWindow
    {
        public StockBasicCommandaramDlgView()
        {
            this.InitializeComponent();
        }
    }
}
