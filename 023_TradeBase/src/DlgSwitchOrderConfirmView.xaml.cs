/*
 * Code-behind for the switch-order confirmation window: on load it focuses OK, then moves focus to
 * Cancel if focus_type for the view model's config type isn't 1.
 */
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace TradeBase
{
    public partial class DlgSwitchOrderConfirmView : LDWindowView
    {
        public DlgSwitchOrderConfirmView()
        {
            this.InitializeComponent();
            this.Loaded += DlgSwitchOrderConfirmViewLoaded;
        }
        void DlgSwitchOrderConfirmViewLoaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
            // The DataContext must already be a DlgSwitchOrderConfirmViewModel at load time;
            // focus_type defaults to 1, so with no entry OK keeps focus.
            if (ConfigCenter.Instance.GetConfigInt((this.DataContext as DlgSwitchOrderConfirmViewModel).ConfigType, "focus_type", 1) != 1)
                btnCancel.Focus();
        }
    }
}
