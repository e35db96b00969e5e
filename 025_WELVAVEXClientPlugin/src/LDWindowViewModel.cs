using System;
using System.Windows;
using Telerik.Windows.Controls;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// Base of the dialogs' view models: knows the window that shows it (set when the window takes
    /// it as DataContext), so that Close ends the dialog with a result.
    /// </summary>
    public partial class LDWindowViewModel : LDViewModelBase
    {
        private string header;
        private object headerFill;
        private object headerStroke;
        private double fontSize = 13;

        /// <summary>
        /// The window showing this view model (a Window; object so that the class loads without WPF).
        /// </summary>
        internal object View { get; set; }

        /// <summary>
        /// The dialog's caption (the window's title where it has none of its own).
        /// </summary>
        public string Header
        {
            get { return this.header; }
            set { this.SetProperty(ref this.header, value); }
        }

        // The brushes of the dialog's header, as the view switches them.
        public dynamic ColorFill { get; set; }
        public dynamic ColorFill1 { get; set; }
        public dynamic ColorStroke { get; set; }

        public object HeaderFill
        {
            get { return this.headerFill; }
            set { this.SetProperty(ref this.headerFill, value); }
        }

        public object HeaderStroke
        {
            get { return this.headerStroke; }
            set { this.SetProperty(ref this.headerStroke, value); }
        }

        public double FontSize
        {
            get { return this.fontSize; }
            set { this.SetProperty(ref this.fontSize, value); }
        }

        /// <summary>
        /// Ends the dialog with the result (ShowDialog returns it); a window not shown modally just
        /// closes.
        /// </summary>
        public void Close(bool result)
        {
            var window = this.View as Window;
            if (window == null)
            {
                return;
            }
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    window.DialogResult = result;
                }
                catch (InvalidOperationException)
                {
                    window.Close();
                }
            });
        }

        /// <summary>
        /// Closes the window without a result.
        /// </summary>
        public void Close()
        {
            var window = this.View as Window;
            if (window != null)
            {
                this.Dispatcher.Invoke(window.Close);
            }
        }

        /// <summary>
        /// Recomputes the grid's aggregates after rows changed in place.
        /// </summary>
        public void UpdateCalculateAggregates(RadGridView gridView)
        {
            UpdateAggregates(gridView, this.PluginID, this);
        }
    }
}
