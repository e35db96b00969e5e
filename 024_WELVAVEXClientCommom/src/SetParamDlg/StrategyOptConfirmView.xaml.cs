using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The confirmation before a strategy operation (StrategyOptConfirmViewModel, LDStrategyOptConfirmViewModel): OK goes on, Cancel doesn't.
    /// </summary>
    public partial class StrategyOptConfirmView : Window
    {
        public StrategyOptConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
