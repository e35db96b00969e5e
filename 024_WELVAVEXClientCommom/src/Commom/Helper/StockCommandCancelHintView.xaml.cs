using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The feedback of a command cancel (StockCommandCancelHintViewModel): the commands with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class StockCommandCancelHintView : Window
    {
        public StockCommandCancelHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
