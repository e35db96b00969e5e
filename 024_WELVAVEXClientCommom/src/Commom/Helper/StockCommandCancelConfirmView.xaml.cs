using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The confirmation before commands are cancelled (StockCommandCancelConfirmViewModel): OK cancels them, Cancel doesn't.
    /// </summary>
    public partial class StockCommandCancelConfirmView : Window
    {
        public StockCommandCancelConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
