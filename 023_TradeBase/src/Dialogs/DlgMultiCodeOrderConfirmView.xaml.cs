/*
 * Code-behind for an order confirmation dialog that picks the initial focus once the window has
 * loaded. The OK button is focused first. When the DataContext is a
 * DlgMultiCodeOrderConfirmViewModel and the focus_type setting for its CallType is not 1, focus
 * moves to Cancel instead.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace TradeBase.Dialogs
{
    /// <summary>
    /// DlgMultiCodeOrderConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class DlgMultiCodeOrderConfirmView : LDWindowView
    {
        public DlgMultiCodeOrderConfirmView()
        {
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(ViewLoaded);
        }

        private void ViewLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            btnOK.Focus();
            var vm = this.DataContext as DlgMultiCodeOrderConfirmViewModel;
            if (vm != null && ConfigCenter.Instance.GetConfigInt(vm.CallType, "focus_type", 1) != 1)
            {
                btnCancel.Focus();
            }
        }
    }
}
