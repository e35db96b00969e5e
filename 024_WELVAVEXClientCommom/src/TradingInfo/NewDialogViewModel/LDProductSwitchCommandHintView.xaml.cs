using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The feedback of an operation on product switch commands (LDStockCommandHintViewModel of ProductSwitchCommandInfo): the rows with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class LDProductSwitchCommandHintView : Window
    {
        public LDProductSwitchCommandHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
