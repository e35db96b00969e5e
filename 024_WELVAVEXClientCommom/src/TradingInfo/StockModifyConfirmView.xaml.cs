using System.Windows;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The confirmation before a modify (LDStockModifyConfirmViewModel, StockModifyConfirmViewModel): the orders, ticked, with their new price and quantity; OK modifies the ticked ones, Cancel none.
    /// </summary>
    public partial class StockModifyConfirmView : Window
    {
        public StockModifyConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
