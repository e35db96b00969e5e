using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.BaseDataTypes
{
    /// <summary>
    /// The confirmation before a reversal (LDStockOppositeConfirmViewModel): the reverse orders, ticked, their price and quantity editable; OK sends the ticked ones, Cancel none.
    /// </summary>
    public partial class StockOppositeConfirmView : Window
    {
        public StockOppositeConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
