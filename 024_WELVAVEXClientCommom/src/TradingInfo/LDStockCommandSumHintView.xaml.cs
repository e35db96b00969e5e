using System.Windows;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The feedback on command summaries (LDStockCommandHintViewModel of StockCommandSumInfo, LDStockCommandSumHintViewModel): the rows with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class LDStockCommandSumHintView : Window
    {
        public LDStockCommandSumHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
