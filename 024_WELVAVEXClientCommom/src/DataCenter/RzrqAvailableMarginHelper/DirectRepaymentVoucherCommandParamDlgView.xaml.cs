using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The settings dialog of the direct repayment command screen.
    /// </summary>
    public partial class DirectRepaymentVoucherCommandParamDlgView : ParamDlgWindow
    {
        public DirectRepaymentVoucherCommandParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
