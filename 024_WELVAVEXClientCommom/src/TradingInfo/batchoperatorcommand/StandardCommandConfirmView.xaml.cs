using System.Windows;

namespace WELVAVEX.Client.TradingInfo.batchoperatorcommand
{
    /// <summary>
    /// The confirmation of the standard-account command screen's commands (StandardCommandConfirmViewModel): OK sends them, Cancel doesn't.
    /// </summary>
    public partial class StandardCommandConfirmView : Window
    {
        public StandardCommandConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
