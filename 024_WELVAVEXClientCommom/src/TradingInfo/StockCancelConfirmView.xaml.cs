using System.Windows;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The confirmation before a cancel (StockCancelConfirmViewModel, LDStockCancelConfirmViewModel):
    /// OK cancels the orders, Cancel doesn't.
    /// </summary>
    public partial class StockCancelConfirmView : Window
    {
        public StockCancelConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
