using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The margin repayment orders' cancel dialog (015's DirectRepaymentVoucherOrderCancelViewModel,
    /// the command execution screen's DirectRepaymentVoucherCommandExeOrderCancelViewModel): the
    /// orders; the first OK cancels them and shows each one's outcome with the counts, the second
    /// closes.
    /// </summary>
    public partial class DirectRepaymentVoucherOrderCancelView : Window
    {
        public DirectRepaymentVoucherOrderCancelView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
