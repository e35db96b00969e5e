using System.Windows;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The feedback of an order send (NewStockOrderHintViewModel, LDStockOrderHintViewModel):
    /// the orders with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class NewStockOrderHintView : Window
    {
        public NewStockOrderHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }

    /// <summary>
    /// Ends a core dialog (a Window) when its view model (a BaseOrderHintViewModel) closes.
    /// </summary>
    internal static class HintDialog
    {
        public static void CloseWith(Window window, object viewModel)
        {
            var hint = viewModel as BaseOrderHintViewModel;
            if (hint == null)
            {
                return;
            }
            hint.RequestClose += result => End(window, result);
        }

        /// <summary>Ends the window with the answer (ShowDialog hands it back), or closes it when not shown as a dialog.</summary>
        public static void End(Window window, bool result)
        {
            window.Dispatcher.Invoke(() =>
            {
                try
                {
                    window.DialogResult = result;
                }
                catch (System.InvalidOperationException)
                {
                    window.Close();
                }
            });
        }
    }
}
