using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.Realize
{
    /// <summary>
    /// The confirmation of a futures roll order (FutuExtensionOrderConfirmDlgViewModel): OK sends
    /// it, Cancel doesn't.
    /// </summary>
    public partial class FutuExtensionOrderConfirmDlgView : Window
    {
        public FutuExtensionOrderConfirmDlgView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
