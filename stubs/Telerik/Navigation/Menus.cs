// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Navigation, not available here): only the members that TelreVik calls, written from its callers.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A context menu: WPF's ContextMenu. Set on an element as RadContextMenu.ContextMenu, it becomes
    /// the element's ContextMenu.
    /// </summary>
    public class RadContextMenu : ContextMenu
    {
        public static readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu),
                new PropertyMetadata(null, OnContextMenuChanged));

        static RadContextMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadContextMenu), new FrameworkPropertyMetadata(typeof(ContextMenu)));
        }

        public static RadContextMenu GetContextMenu(DependencyObject element)
        {
            return (RadContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, RadContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                element.ContextMenu = (ContextMenu)e.NewValue;
            }
        }
    }

    /// <summary>
    /// A menu item: WPF's MenuItem.
    /// </summary>
    public class RadMenuItem : MenuItem
    {
        /// <summary>Raised (as RadRoutedEventArgs) when the item is clicked.</summary>
        public static new readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        static RadMenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadMenuItem), new FrameworkPropertyMetadata(typeof(MenuItem)));
        }

        public new event RadRoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs { RoutedEvent = ClickEvent, Source = this });
        }
    }
}
