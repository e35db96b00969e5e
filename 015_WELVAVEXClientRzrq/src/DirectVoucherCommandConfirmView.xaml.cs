/*
 * Code-behind for a confirm dialog that chooses which of the OK and Cancel buttons starts with
 * keyboard focus, using the focus_type setting, and keeps Tab and the arrow keys moving between
 * just those two buttons.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.Rzrq
{
    public partial class DirectVoucherCommandConfirmView : WELVAVEX.ClientPlugin.LDWindowView
    {
        public DirectVoucherCommandConfirmView()
        {
            this.InitializeComponent();

            this.Loaded += ViewLoaded;

            // focus_type defaults to 1; at construction a value of 1 focuses OK, and any other
            // value focuses Cancel.
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.DirectVoucherCommandConfirmViewModel, "focus_type", 1) == 1)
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

        private void BtnOk_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking the key handled stops WPF's normal Tab traversal, so Tab moves between the
            // two buttons instead of leaving them.
            if (e.Key == Key.Tab || e.Key == Key.Right)
            {
                btnCancel.Focus();
                e.Handled = true;
            }
        }

        private void BtnCancel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Left)
            {
                btnOk.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focus is set again once loaded: OK by default, and Cancel only when focus_type is 0.
        /// Example: with focus_type 2, the constructor focuses Cancel but this handler then focuses
        /// OK.
        /// </summary>
        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();

            if (ConfigCenter.Instance.GetConfigInt(ConfigType.DirectVoucherCommandConfirmViewModel, "focus_type", 1) == 0)
            {
                btnCancel.Focus();
            }
        }
    }
}
