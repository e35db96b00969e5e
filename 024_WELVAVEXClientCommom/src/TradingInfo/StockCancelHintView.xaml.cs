using System.Windows;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The feedback of a cancel (StockCancelHintViewModel, LDStockCancelHintViewModel): the
    /// orders with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class StockCancelHintView : Window
    {
        public StockCancelHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
