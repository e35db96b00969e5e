using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The settings dialog of the direct repayment command screen (section
    /// DirectRepaymentVoucherCommand): OK saves, and the screen reloads its settings.
    /// </summary>
    public partial class DirectRepaymentVoucherCommandParamDlgViewModel : TraderParamDlgViewModel
    {
        public DirectRepaymentVoucherCommandParamDlgViewModel()
            : base(ConfigType.DirectRepaymentVoucherCommand)
        {
        }
    }
}
