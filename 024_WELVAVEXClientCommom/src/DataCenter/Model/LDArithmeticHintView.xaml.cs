using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// The feedback of an algorithmic send (LDArithmeticHintViewModel): the strategies with their
    /// outcome and the counts; OK closes it.
    /// </summary>
    public partial class LDArithmeticHintView : Window
    {
        public LDArithmeticHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
