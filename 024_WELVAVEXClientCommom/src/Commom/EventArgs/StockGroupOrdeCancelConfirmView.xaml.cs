using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// The confirmation before the group trade screens' cancel (StockGroupOrdeCancelConfirmViewModel):
    /// OK cancels the orders, Cancel doesn't.
    /// </summary>
    public partial class StockGroupOrdeCancelConfirmView : Window
    {
        public StockGroupOrdeCancelConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
