using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The command grids' modify dialog (LDStockCommandModifyConfirmViewModel): the new quantity and price are edited in the grid; OK modifies, Cancel doesn't.
    /// </summary>
    public partial class LDStockCommandModifyConfirmView : Window
    {
        public LDStockCommandModifyConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
