using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The feedback of a strategy operation (StrategyOptHintViewModel, LDStrategyOptHintViewModel): OK closes it.
    /// </summary>
    public partial class StrategyOptHintView : Window
    {
        public StrategyOptHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
