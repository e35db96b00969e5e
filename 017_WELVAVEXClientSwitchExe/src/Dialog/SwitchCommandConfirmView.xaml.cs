/*
 * Confirmation dialog for executing a batch of commands or orders, with its initial focus taken
 * from configuration. OK is focused on load, and Cancel takes focus if the focus_type setting
 * under the view model's CallType is anything other than 1.
 */
using WELVAVEX.ClientPlugin;
using System.Windows;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.SwitchExe.Dialog
{
    /// <summary>
    /// SwitchCommandConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchCommandConfirmView : LDWindowView
    {
        public SwitchCommandConfirmView()
        {
            InitializeComponent();
            this.Loaded += SwitchCommandConfirmView_Loaded;
        }

        private void SwitchCommandConfirmView_Loaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
            var viewModel = this.DataContext as SwitchCommandConfirmViewModel;
            // CallType differs between order mode and command mode, so each mode reads its own
            // focus_type setting.
            var focus = ConfigCenter.Instance.GetConfigInt(viewModel.CallType, "focus_type", 1);
            if (focus != 1)
            {
                this.btnCancel.Focus();
            }
        }
    }
}
