// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Navigation, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The arguments of RadWindow.Closed.
    /// </summary>
    public class WindowClosedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A window: WPF's Window, whose Closed event carries WindowClosedEventArgs.
    /// </summary>
    public class RadWindow : Window
    {
        public new event EventHandler<WindowClosedEventArgs> Closed;

        /// <summary>
        /// The owner, given as a ContentControl; it must be a Window.
        /// </summary>
        public new ContentControl Owner
        {
            get { return base.Owner; }
            set { base.Owner = (Window)value; }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            this.Closed?.Invoke(this, new WindowClosedEventArgs());
        }
    }
}
