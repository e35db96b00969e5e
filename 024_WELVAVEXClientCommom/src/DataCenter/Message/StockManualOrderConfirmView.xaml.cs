using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Message
{
    /// <summary>
    /// The strategies' manual intervention confirmation (LDStockAdditionalConfirmViewModel made with true): the rows, ticked, with the price and quantity to send; OK sends the ticked ones, Cancel none.
    /// </summary>
    public partial class StockManualOrderConfirmView : Window
    {
        public StockManualOrderConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
