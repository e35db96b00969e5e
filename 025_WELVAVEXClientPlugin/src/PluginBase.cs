using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using WELVAVEX.Client.Commom.EventArgs;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// The base of every screen. The menu finds a screen by its MenuNo, sets ClientType (and the
    /// pane it is docked in), then calls Init; F5Refresh reloads the screen's data, UnInit runs
    /// when it is closed.
    /// </summary>
    public partial class PluginBase : UserControl
    {
        private RadPane parentRadPaneContainer;

        /// <summary>
        /// The caption of the screen's pane.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Which of the menu entries that share this screen opened it; set before Init.
        /// </summary>
        public global::WELVAVEX.Client.Commom.Enums.ClientType ClientType { get; set; }

        /// <summary>
        /// The pane that shows this screen: the one the host gave, else the nearest RadPane above it.
        /// </summary>
        public RadPane ParentRadPaneContainer
        {
            get { return this.parentRadPaneContainer ?? FindAncestor<RadPane>(this); }
            set { this.parentRadPaneContainer = value; }
        }

        /// <summary>
        /// Whether the host may float the pane out of the docking layout.
        /// </summary>
        public bool CanFloat { get; set; } = true;

        /// <summary>
        /// Where the host docks the pane.
        /// </summary>
        public DockState DockState { get; set; } = DockState.DockedLeft;

        /// <summary>
        /// The style of the pane group the host puts the pane in (null: the default one).
        /// </summary>
        public Style RadPaneGroupStyle { get; set; }

        /// <summary>
        /// Screens that load their data once on their first Loaded event keep their state here.
        /// </summary>
        public bool IsFirstLoad { get; set; }

        /// <summary>
        /// Whether the host may load the screen again (refresh it) while it is open.
        /// </summary>
        public bool IsLoadMore { get; set; }

        // Grids that screens name in their code where the XAML that would declare them is missing.
        public RadGridView basketDataGrid { get; set; }
        public RadGridView stockAccountDataGrid { get; set; }
        public RadGridView SwitchOrderBuyGrid { get; set; }
        public RadGridView SwitchOrderSellGrid { get; set; }
        public RadGridView T0AlgorithmStrike { get; set; }

        /// <summary>
        /// Sets the screen up once it is created and its ClientType is set; false keeps it closed.
        /// </summary>
        public virtual bool Init()
        {
            return true;
        }

        /// <summary>
        /// Reloads the screen's data (F5).
        /// </summary>
        public virtual void F5Refresh()
        {
        }

        /// <summary>
        /// Releases what Init took (subscriptions, timers) when the screen is closed.
        /// </summary>
        public virtual bool UnInit()
        {
            return true;
        }

        /// <summary>
        /// Whether the host brings the screen's pane to the front when it is opened again.
        /// </summary>
        public virtual bool IsForceActive()
        {
            return false;
        }

        /// <summary>
        /// A global hot key was pressed; screens that take hot keys override this.
        /// </summary>
        public virtual void SubAllHotKey(TriggerHotKeyArg e)
        {
        }

        /// <summary>
        /// The key-up handling of a stock-code box: once the typed code has codeLength characters
        /// and names exactly one stock, or on Enter, the box selects the first stock it offers.
        /// </summary>
        public static void SelectStockCode(object sender, KeyEventArgs e, int codeLength)
        {
            var box = sender as RadAutoCompleteBox;
            if (box == null || e == null)
            {
                return;
            }
            var text = (box.SearchText ?? string.Empty).Trim();
            var found = (box.FilteredItems ?? new object[0]).Cast<object>().Take(2).ToList();
            if (text.Length == 0 || found.Count == 0 || Equals(box.SelectedItem, found[0]))
            {
                return;
            }
            if (e.Key == Key.Enter || (text.Length >= codeLength && found.Count == 1))
            {
                box.SelectedItem = found[0];
                box.IsDropDownOpen = false;
            }
        }

        internal static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            var current = element;
            while (current != null)
            {
                var parent = LogicalTreeHelper.GetParent(current)
                    ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null);
                if (parent is T found)
                {
                    return found;
                }
                current = parent;
            }
            return null;
        }
    }
}
