using System.Windows;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The command backfill (OrderConvertCommandViewModel): the rows to record as commands, ticked where the caller lets the operator choose; OK/Cancel, or the outcome and counts once sent.
    /// </summary>
    public partial class OrderConvertCommandView : Window
    {
        public OrderConvertCommandView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) =>
            {
                HintDialog.CloseWith(this, e.NewValue);
                var viewModel = e.NewValue as OrderConvertCommandViewModel;
                this.colSelect.Visibility = viewModel != null && viewModel.ShowMultSelecte ? Visibility.Visible : Visibility.Collapsed;
            };
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
