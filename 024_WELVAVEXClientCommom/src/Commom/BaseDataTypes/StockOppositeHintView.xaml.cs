using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.BaseDataTypes
{
    /// <summary>
    /// The feedback of a reversal (LDStockOppositeHintViewModel): the reverse orders with their number or message and the counts; OK closes it.
    /// </summary>
    public partial class StockOppositeHintView : Window
    {
        public StockOppositeHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
