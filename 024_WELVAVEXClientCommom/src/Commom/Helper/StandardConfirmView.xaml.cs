using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The confirmation of the standard-account trade screen's orders (StandardConfirmViewModel): OK sends them, Cancel doesn't.
    /// </summary>
    public partial class StandardConfirmView : Window
    {
        public StandardConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
