using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The confirmation of an operation on command summaries (LDStockCommandConfirmViewModel of StockCommandSumInfo): OK runs it, Cancel doesn't.
    /// </summary>
    public partial class LDStockCommandSumConfirmView : Window
    {
        public LDStockCommandSumConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
