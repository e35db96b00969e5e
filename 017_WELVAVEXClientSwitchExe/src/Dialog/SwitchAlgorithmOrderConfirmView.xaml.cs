/*
 * Confirmation dialog for algorithm orders whose initial focus comes from configuration. On load
 * it focuses OK, then reads focus_type under the view model's CallType and moves focus to Cancel
 * unless the value is 1.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.Windows;

namespace WELVAVEX.Client.SwitchExe.Dialog
{
    /// <summary>
    /// SwitchAlgorithmOrderConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchAlgorithmOrderConfirmView : LDWindowView
    {
        public SwitchAlgorithmOrderConfirmView()
        {
            InitializeComponent();
            this.Loaded += SwitchCommandConfirmView_Loaded;
        }

        private void SwitchCommandConfirmView_Loaded(object sender, RoutedEventArgs e)
        {
            // OK takes focus first, so it stays the default button when the setting is 1.
            btnOk.Focus();
            var viewModel = this.DataContext as SwitchAlgorithmOrderConfirmViewModel;
            var focus = ConfigCenter.Instance.GetConfigInt(viewModel.CallType, "focus_type", 1);
            if (focus != 1)
            {
                this.btnCancel.Focus();
            }
        }
    }
}
