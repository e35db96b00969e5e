using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// The settings dialog of the futures and spot sync order and futures roll order screens.
    /// </summary>
    public partial class FutuSpotSyncParamDlgView : ParamDlgWindow
    {
        public FutuSpotSyncParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
