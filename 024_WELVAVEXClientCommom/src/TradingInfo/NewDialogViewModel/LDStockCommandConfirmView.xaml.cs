using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The confirmation of a command grid's operation (LDStockCommandConfirmViewModel): OK runs it, Cancel doesn't.
    /// </summary>
    public partial class LDStockCommandConfirmView : Window
    {
        public LDStockCommandConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
