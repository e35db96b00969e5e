using System.Windows;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    /// <summary>
    /// The confirmation before a futures pre-order cancel (DlgCancelPreFutuOrderConfirmViewModel):
    /// OK cancels the pre-orders, Cancel doesn't.
    /// </summary>
    public partial class DlgCancelPreFutuOrderConfirmView : Window
    {
        public DlgCancelPreFutuOrderConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
