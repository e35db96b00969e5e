using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Message
{
    /// <summary>
    /// The strategy grids' refill confirmation (StrategyModifyViewModel): OK goes on, Cancel doesn't.
    /// </summary>
    public partial class StrategyModifyView : Window
    {
        public StrategyModifyView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
