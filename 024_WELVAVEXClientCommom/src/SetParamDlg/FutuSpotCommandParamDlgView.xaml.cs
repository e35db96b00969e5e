
namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The settings dialog of the futures and spot hedging command screen.
    /// </summary>
    public partial class FutuSpotCommandParamDlgView : ParamDlgWindow
    {
        public FutuSpotCommandParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
