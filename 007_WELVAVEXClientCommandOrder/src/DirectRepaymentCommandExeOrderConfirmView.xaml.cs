/*
 * Code-behind for an order confirmation window that puts first focus on OK or Cancel according to
 * the focus_type setting, where the default 1 means OK, and keeps keyboard focus cycling between
 * those two buttons only.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// DirectRepaymentCommandExeOrderConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class DirectRepaymentCommandExeOrderConfirmView : LDWindowView
    {
        public DirectRepaymentCommandExeOrderConfirmView()
        {
            InitializeComponent();
            Loaded += ViewLoaded;

            // ViewLoaded reads focus_type again, so this early call and the load handler pick the
            // same button.
            if(ConfigCenter.Instance.GetConfigInt(ConfigType.RzrqDialog, "focus_type", 1) == 1)
            {
                btnOk.Focus();
            }
            else
            {
                btnCancel.Focus();
            }

            btnOk.PreviewKeyDown += BtnOk_PreviewKeyDown;
            btnCancel.PreviewKeyDown += BtnCancel_PreviewKeyDown;
        }

        /// <summary>
        /// Marking the key handled stops WPF's usual focus navigation, so Tab never leaves the
        /// two-button pair.
        /// </summary>
        private void BtnOk_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Right)
            {
                btnCancel.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Mirror of the OK handler: Tab or Left returns to OK.
        /// </summary>
        private void BtnCancel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Left)
            {
                btnOk.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focuses OK first, then moves to Cancel when focus_type is not 1, matching the
        /// constructor.
        /// </summary>
        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.RzrqDialog, "focus_type", 1) != 1)
            {
                btnCancel.Focus();
            }
        }
    }
}
