using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    /// <summary>
    /// The settings dialog of the document command task.
    /// </summary>
    public partial class DocumentCommandParamDlgView : ParamDlgWindow
    {
        public DocumentCommandParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
