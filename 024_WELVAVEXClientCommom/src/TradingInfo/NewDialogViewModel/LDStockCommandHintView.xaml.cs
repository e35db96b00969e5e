using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The feedback of a command grid's operation (LDStockCommandHintViewModel): the commands with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class LDStockCommandHintView : Window
    {
        public LDStockCommandHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
