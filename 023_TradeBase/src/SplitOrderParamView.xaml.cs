/*
 * Code-behind that sets keyboard navigation among the split-order parameter boxes. Return, Down or
 * Tab in a box moves focus to the next box and marks the key handled, so WPF's own Tab traversal
 * does not also move focus. The chain runs max price, min price, max quantity, then either the
 * interval minimum (rbtGDQty) or min quantity (rbtSJQty). Min quantity then leads to the interval
 * minimum, and that to the interval maximum.
 */
using Telerik.Windows.Controls;

namespace TradeBase
{
    /// <summary>
    /// SplitOrderParamView.xaml 的交互逻辑
    /// </summary>
    public partial class SplitOrderParamView
    {
        public SplitOrderParamView()
        {
            InitializeComponent();
            // The handlers are attached after InitializeComponent, because the named boxes exist
            // only once the XAML has loaded.
            txtMaxPrice.PreviewKeyDown += TxtMaxPrice_PreviewKeyDown;
            txtMinPrice.PreviewKeyDown += TxtMinPrice_PreviewKeyDown;
            txtMaxQty.PreviewKeyDown += TxtMaxQty_PreviewKeyDown;
            txtMinQty.PreviewKeyDown += TxtMinQty_PreviewKeyDown;
            txtIntervalTimeMin.PreviewKeyDown += TxtIntervalTimeMin_PreviewKeyDown;
        }

        void TxtMinQty_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Down || e.Key == System.Windows.Input.Key.Tab)
            {
                txtIntervalTimeMin.Focus();
                e.Handled = true;
            }
        }

        void TxtMinPrice_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Down || e.Key == System.Windows.Input.Key.Tab)
            {
                txtMaxQty.Focus();
                e.Handled = true;
            }
        }

        void TxtIntervalTimeMin_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Down || e.Key == System.Windows.Input.Key.Tab)
            {
                txtIntervalTimeMax.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The next box depends on the quantity radio buttons. If neither is checked, focus stays
        /// put, but the key is still marked handled.
        /// </summary>
        void TxtMaxQty_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Down || e.Key == System.Windows.Input.Key.Tab)
            {
                if (rbtGDQty.IsChecked.Value)
                {
                    txtIntervalTimeMin.Focus();
                }
                else if (rbtSJQty.IsChecked.Value)
                {
                    txtMinQty.Focus();
                }
                
                e.Handled = true;
            }
        }

        void TxtMaxPrice_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Down || e.Key == System.Windows.Input.Key.Tab)
            {
                txtMinPrice.Focus();
                e.Handled = true;
            }
        }
    }
}
