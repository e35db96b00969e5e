using System.Windows;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The margin command screens' command cancel dialog (015's
    /// DirectRepaymentVoucherCommandCancelViewModel and MultiRzrqCommandCancelViewModel): the
    /// commands; the first OK cancels them and shows each one's outcome with the counts, the
    /// second closes.
    /// </summary>
    public partial class DirectRepaymentVoucherCommandCancelView : Window
    {
        public DirectRepaymentVoucherCommandCancelView()
        {
            this.InitializeComponent();
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
