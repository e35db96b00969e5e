using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// The feedback of the group trade screens' cancel (StockGroupOrdeCancelHintViewModel): the
    /// orders with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class StockGroupOrdeCancelHintView : Window
    {
        public StockGroupOrdeCancelHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
