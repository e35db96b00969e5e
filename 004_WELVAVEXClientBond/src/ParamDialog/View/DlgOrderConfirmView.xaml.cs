/*
 * Code-behind for an order confirmation dialog that, once loaded, puts keyboard focus on either OK
 * or Cancel, depending on a configuration value tied to the view model's call type.
 */
using WELVAVEX.Client.Bond.ParamDialog.ViewModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Windows;

namespace WELVAVEX.Client.Bond.ParamDialog.View
{
    public partial class DlgOrderConfirmView : LDWindowView
    {
        public DlgOrderConfirmView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.ViewLoaded);
        }


        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            // The DataContext must already be a DlgOrderConfirmViewModel. If its CallType's
            // focus_type setting is anything but 1 (the default when unset), Cancel takes focus
            // after OK.
            this.btnOk.Focus();
            // 修改成默认焦点在确定键上
            if (ConfigCenter.Instance.GetConfigInt((this.DataContext as DlgOrderConfirmViewModel).CallType, "focus_type", 1) != 1 )
            {
                // 焦点在取消上
                this.btnCancel.Focus();
            }
        }
    }
}
