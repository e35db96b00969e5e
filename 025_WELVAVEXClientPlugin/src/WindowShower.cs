using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// Shows the program's dialogs and windows over the window the user works in, on the UI
    /// thread whichever thread asks. The bootstrapper calls Init on the UI thread at start.
    /// </summary>
    public partial class WindowShower
    {
        private Dispatcher dispatcher;

        public static WindowShower Instance { get; set; } = new WindowShower();

        /// <summary>
        /// Takes the current thread (the UI thread) as the one that shows windows.
        /// </summary>
        public void Init()
        {
            this.dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public void OnUIThread(Action action)
        {
            var ui = this.dispatcher ?? Application.Current?.Dispatcher;
            if (ui == null || ui.CheckAccess())
            {
                action();
            }
            else
            {
                ui.Invoke(action);
            }
        }

        /// <summary>
        /// The window the user works in: the active one, else the main window (if shown).
        /// </summary>
        public Window ActiveWindow
        {
            get
            {
                var app = Application.Current;
                if (app == null)
                {
                    return null;
                }
                var active = app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
                return active ?? (app.MainWindow != null && app.MainWindow.IsVisible ? app.MainWindow : null);
            }
        }

        /// <summary>
        /// Shows the window modally over the active window; returns its DialogResult.
        /// </summary>
        public bool? ShowDialog(Window window)
        {
            bool? result = null;
            this.OnUIThread(() =>
            {
                this.SetOwner(window);
                result = window.ShowDialog();
            });
            return result;
        }

        /// <summary>
        /// Shows the window without blocking, owned by the active window (so it stays above it).
        /// </summary>
        public void Show(Window window)
        {
            this.OnUIThread(() =>
            {
                this.SetOwner(window);
                window.Show();
                window.Activate();
            });
        }

        private void SetOwner(Window window)
        {
            var owner = this.ActiveWindow;
            if (window.Owner == null && owner != null && owner != window)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else if (window.Owner == null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }
}
