using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The confirmation of an operation on product switch commands (LDProductSwitchCommandConfirmViewModel): OK runs it, Cancel doesn't.
    /// </summary>
    public partial class LDProductSwitchCommandConfirmView : Window
    {
        public LDProductSwitchCommandConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
