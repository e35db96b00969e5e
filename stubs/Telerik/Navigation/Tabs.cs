// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Navigation, not available here): only the members that TelreVik calls, written from its callers.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A tab control: WPF's TabControl.
    /// </summary>
    public class RadTabControl : TabControl
    {
        static RadTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadTabControl), new FrameworkPropertyMetadata(typeof(TabControl)));
        }
    }

    /// <summary>
    /// A tab: WPF's TabItem.
    /// </summary>
    public class RadTabItem : TabItem
    {
        static RadTabItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadTabItem), new FrameworkPropertyMetadata(typeof(TabItem)));
        }
    }

    /// <summary>
    /// A group of docked panes shown as tabs: a RadTabControl.
    /// </summary>
    public class RadPaneGroup : RadTabControl
    {
    }

    /// <summary>
    /// A docked pane, one tab of a RadPaneGroup. Making it active selects it in its group.
    /// </summary>
    public class RadPane : RadTabItem
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(RadPane),
                new FrameworkPropertyMetadata(false, OnIsActiveChanged));

        public bool IsActive
        {
            get { return (bool)this.GetValue(IsActiveProperty); }
            set { this.SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                d.SetCurrentValue(IsSelectedProperty, true);
            }
        }
    }
}

namespace Telerik.Windows.Controls.Docking
{
    /// <summary>
    /// Where a pane is docked.
    /// </summary>
    public enum DockState
    {
        DockedLeft,
        DockedTop,
        DockedRight,
        DockedBottom,
        Floating,
    }
}
