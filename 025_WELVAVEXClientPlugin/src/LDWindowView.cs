using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// Base of the dialogs: a window shown over its owner, whose LDWindowViewModel (its
    /// DataContext) closes it.
    /// </summary>
    public partial class LDWindowView : Window
    {
        public LDWindowView()
        {
            this.ShowInTaskbar = false;
            this.DataContextChanged += this.OnDataContextChanged;
            this.Activated += (s, e) => this.IsActiveWindow = true;
            this.Deactivated += (s, e) => this.IsActiveWindow = false;
        }

        /// <summary>
        /// The caption: the window's title.
        /// </summary>
        public string Header
        {
            get { return this.Title; }
            set { this.Title = value; }
        }

        /// <summary>
        /// Whether this window has the keyboard (hot keys act only then).
        /// </summary>
        public bool IsActiveWindow { get; set; }

        // Elements that dialogs name in their code where the XAML that would declare them is missing.
        public dynamic btnAbsolute { get; set; }
        public dynamic btnPrivate { get; set; }
        public dynamic btnPublic { get; set; }
        public dynamic btnRatio { get; set; }
        public dynamic btnStatus { get; set; }
        public RadGridView stockBasketDataGrid { get; set; }
        public RadGridView stockFileDataGrid { get; set; }

        /// <summary>
        /// Raised once the window has closed, with the arguments that the dialogs' handlers take.
        /// </summary>
        public new event EventHandler<WindowClosedEventArgs> Closed;

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            this.Closed?.Invoke(this, new WindowClosedEventArgs());
        }

        /// <summary>
        /// Runs as the window closes; dialogs release their subscriptions here.
        /// </summary>
        protected virtual void OnWindowsClosing()
        {
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
            {
                this.OnWindowsClosing();
            }
        }

        public static void SelectStockCode(object sender, KeyEventArgs e, int codeLength)
        {
            PluginBase.SelectStockCode(sender, e, codeLength);
        }

        /// <summary>
        /// The stock-code box's key handling for six-digit codes.
        /// </summary>
        public void SelectStockCode(object sender, KeyEventArgs e)
        {
            PluginBase.SelectStockCode(sender, e, 6);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is LDWindowViewModel viewModel)
            {
                viewModel.View = this;
                if (string.IsNullOrEmpty(this.Title))
                {
                    this.SetBinding(TitleProperty, new Binding("Header"));
                }
            }
        }
    }
}
