using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>
    /// The settings dialog of the direct repayment order screen (section MultiRzrqOrderConfig): OK
    /// saves, and the screen reloads its settings.
    /// </summary>
    public partial class DirectRepaymentVoucherOrderParamDlgViewModel : TraderParamDlgViewModel
    {
        public DirectRepaymentVoucherOrderParamDlgViewModel()
            : base(ConfigType.MultiRzrqOrderConfig)
        {
        }
    }
}
