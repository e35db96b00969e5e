/*
 * Code-behind for the switch-strategy confirmation window: on load it focuses OK, then switches
 * focus to Cancel when focus_type for the view model's ConfigType is anything but 1.
 */
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace TradeBase
{
    public partial class DlgSwitchStrategyConfirmView : LDWindowView
    {
        public DlgSwitchStrategyConfirmView()
        {
            this.InitializeComponent();
            this.Loaded += DlgSwitchStrategyConfirmViewLoaded;
        }
        void DlgSwitchStrategyConfirmViewLoaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
            // The DataContext must be a DlgSwitchStrategyConfirmViewModel by load time.
            if (ConfigCenter.Instance.GetConfigInt((this.DataContext as DlgSwitchStrategyConfirmViewModel).ConfigType, "focus_type", 1) != 1)
                btnCancel.Focus();
        }
    }
}
