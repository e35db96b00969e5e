using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>
    /// The settings dialog of the direct repayment order screen.
    /// </summary>
    public partial class DirectRepaymentVoucherOrderParamDlgView : ParamDlgWindow
    {
        public DirectRepaymentVoucherOrderParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
