using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Message
{
    /// <summary>
    /// The strategy grids' reversal confirmation (StrategyOppositeViewModel): OK goes on, Cancel doesn't.
    /// </summary>
    public partial class StrategyOppositeView : Window
    {
        public StrategyOppositeView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
