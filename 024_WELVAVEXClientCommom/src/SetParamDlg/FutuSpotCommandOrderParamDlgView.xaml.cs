
namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The settings dialog of the futures and spot command execution screen.
    /// </summary>
    public partial class FutuSpotCommandOrderParamDlgView : ParamDlgWindow
    {
        public FutuSpotCommandOrderParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
