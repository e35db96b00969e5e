using System.Windows;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The feedback of a modify (LDStockModifyHintViewModel, StockModifyHintViewModel, StockGroupOrderModHintViewModel): the orders with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class StockModifyHintView : Window
    {
        public StockModifyHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
