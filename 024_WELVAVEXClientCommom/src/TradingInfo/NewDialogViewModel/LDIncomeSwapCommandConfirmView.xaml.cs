using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The income swap commands' dialog (LDIncomeSwapCommandConfirmViewModel): the new quantity and price are edited in the grid; OK goes on, Cancel doesn't.
    /// </summary>
    public partial class LDIncomeSwapCommandConfirmView : Window
    {
        public LDIncomeSwapCommandConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
