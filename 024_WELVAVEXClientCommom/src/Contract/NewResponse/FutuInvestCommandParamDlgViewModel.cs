using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>
    /// The settings dialog of the futures command screen (section FutuCommand): OK saves, and the
    /// screen reloads its settings.
    /// </summary>
    public partial class FutuInvestCommandParamDlgViewModel : TraderParamDlgViewModel
    {
        public FutuInvestCommandParamDlgViewModel()
            : base(ConfigType.FutuCommand)
        {
        }
    }
}
