// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.GridView, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// How the rows follow the scroll bar: at once, or when it is let go.
    /// </summary>
    public enum ScrollUpdateMode
    {
        RealTime,
        Deferred,
    }

    /// <summary>
    /// A data grid: WPF's DataGrid, whose rows are GridViewRows with GridViewCells, whose columns are
    /// GridViewColumns, which filters its rows by the columns' filters and computes the columns'
    /// aggregate functions over the items it shows.
    /// Its XAML content is its columns (the XAML compiler can't take Items, which this class hides).
    /// </summary>
    [ContentProperty("Columns")]
    public class RadGridView : DataGrid
    {
        public static readonly DependencyProperty ShowGroupPanelProperty =
            DependencyProperty.Register("ShowGroupPanel", typeof(bool), typeof(RadGridView),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty RowIndicatorVisibilityProperty =
            DependencyProperty.Register("RowIndicatorVisibility", typeof(Visibility), typeof(RadGridView),
                new FrameworkPropertyMetadata(Visibility.Visible, OnRowIndicatorVisibilityChanged));

        public static readonly DependencyProperty ScrollModeProperty =
            DependencyProperty.Register("ScrollMode", typeof(ScrollUpdateMode), typeof(RadGridView),
                new FrameworkPropertyMetadata(ScrollUpdateMode.RealTime,
                    (d, e) => ScrollViewer.SetIsDeferredScrollingEnabled(d, (ScrollUpdateMode)e.NewValue == ScrollUpdateMode.Deferred)));

        private readonly ObservableCollection<AggregateResult> aggregateResults = new ObservableCollection<AggregateResult>();
        private DataItemCollection items;

        public RadGridView()
        {
            this.AggregateResults = new ReadOnlyObservableCollection<AggregateResult>(this.aggregateResults);
            this.Columns.CollectionChanged += this.OnColumnsChanged;
            this.AddHandler(PreviewMouseRightButtonUpEvent, new MouseButtonEventHandler(this.OnPreviewRightButtonUp));
        }

        /// <summary>
        /// Raised when the rows are filtered by a column's filter, or a filter is dropped.
        /// </summary>
        public event EventHandler<GridViewFilteredEventArgs> Filtered;

        /// <summary>
        /// Raised before a column is sorted, with the sorting it goes to.
        /// </summary>
        public new event EventHandler<GridViewSortingEventArgs> Sorting;

        /// <summary>
        /// Raised as the selection changes, before SelectionChanged.
        /// </summary>
        public event EventHandler<SelectionChangingEventArgs> SelectionChanging;

        /// <summary>
        /// Raised when a row is selected (WPF's Selector.Selected, bubbling up from the row).
        /// </summary>
        public event RoutedEventHandler Selected
        {
            add { this.AddHandler(Selector.SelectedEvent, value); }
            remove { this.RemoveHandler(Selector.SelectedEvent, value); }
        }

        /// <summary>
        /// Raised after a cell's edit is committed or cancelled.
        /// </summary>
        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded;

        public bool ShowGroupPanel
        {
            get { return (bool)this.GetValue(ShowGroupPanelProperty); }
            set { this.SetValue(ShowGroupPanelProperty, value); }
        }

        /// <summary>
        /// Whether the row headers at the left of the rows show.
        /// </summary>
        public Visibility RowIndicatorVisibility
        {
            get { return (Visibility)this.GetValue(RowIndicatorVisibilityProperty); }
            set { this.SetValue(RowIndicatorVisibilityProperty, value); }
        }

        public ScrollUpdateMode ScrollMode
        {
            get { return (ScrollUpdateMode)this.GetValue(ScrollModeProperty); }
            set { this.SetValue(ScrollModeProperty, value); }
        }

        /// <summary>
        /// The items as the grid shows them, after its filtering and sorting.
        /// </summary>
        public new DataItemCollection Items
        {
            get { return this.items ?? (this.items = new DataItemCollection(base.Items)); }
        }

        /// <summary>
        /// The selected items (the collection raises CollectionChanged as the selection changes).
        /// </summary>
        public new ObservableCollection<object> SelectedItems
        {
            get { return (ObservableCollection<object>)base.SelectedItems; }
        }

        /// <summary>
        /// The results of the columns' aggregate functions, as the last CalculateAggregates left them.
        /// </summary>
        public ReadOnlyObservableCollection<AggregateResult> AggregateResults { get; }

        /// <summary>
        /// The cell that has the focus, or null.
        /// </summary>
        public new GridViewCell CurrentCell
        {
            get
            {
                var info = base.CurrentCell;
                if (!info.IsValid)
                {
                    return null;
                }
                var row = this.ItemContainerGenerator.ContainerFromItem(info.Item) as DataGridRow;
                var content = row == null ? null : info.Column.GetCellContent(row);
                return content?.Parent as GridViewCell;
            }
        }

        /// <summary>
        /// Applies each column's aggregate functions to the items that the grid shows.
        /// </summary>
        public void CalculateAggregates()
        {
            var shown = base.Items.Cast<object>().Where(i => i != CollectionView.NewItemPlaceholder).ToList();
            this.aggregateResults.Clear();
            foreach (var column in this.Columns.OfType<GridViewColumn>())
            {
                foreach (var function in column.AggregateFunctions)
                {
                    this.aggregateResults.Add(new AggregateResult(function.Calculate(shown), function));
                }
            }
        }

        /// <summary>
        /// Shows the rows that pass the filters of all the columns, and raises Filtered.
        /// </summary>
        internal void ApplyFilters()
        {
            var filtering = this.Columns.OfType<GridViewColumn>().Where(c => c.IsFiltered).ToList();
            base.Items.Filter = filtering.Count == 0 ? null : (Predicate<object>)(item => filtering.All(c => c.Passes(item)));
            this.Filtered?.Invoke(this, new GridViewFilteredEventArgs());
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewRow();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is GridViewRow;
        }

        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            // DataGrid sorts a column ascending first, then turns it round at each click.
            var newState = eventArgs.Column.SortDirection == ListSortDirection.Ascending ? SortingState.Descending : SortingState.Ascending;
            this.Sorting?.Invoke(this, new GridViewSortingEventArgs(newState));
            base.OnSorting(eventArgs);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            this.SelectionChanging?.Invoke(this, new SelectionChangingEventArgs(e.RemovedItems, e.AddedItems));
            base.OnSelectionChanged(e);
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            if (e.Cancel)
            {
                return;
            }
            // Raised once the edit has reached the item.
            this.Dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                new Action(() => this.CellEditEnded?.Invoke(this, new GridViewCellEditEndedEventArgs())));
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var column in this.Columns.OfType<GridViewColumn>())
            {
                column.Owner = this;
            }
        }

        /// <summary>
        /// A right click on the header of a column with a SortMemberPath opens its filter: a menu
        /// of the values that the rows have there, each shown or hidden, and an entry that drops it.
        /// </summary>
        private void OnPreviewRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var header = (e.OriginalSource as DependencyObject)?.ParentOfType<DataGridColumnHeader>();
            var column = header?.Column as GridViewColumn;
            if (column == null || string.IsNullOrEmpty(column.SortMemberPath))
            {
                return;
            }
            var allValues = base.Items.SourceCollection.Cast<object>().Select(column.ValueOf).Distinct().OrderBy(v => v).ToList();
            var menu = new ContextMenu { PlacementTarget = header };
            var clear = new MenuItem { Header = "清除筛选", IsEnabled = column.IsFiltered };
            clear.Click += (s, a) => column.ClearFilters();
            menu.Items.Add(clear);
            menu.Items.Add(new Separator());
            foreach (var value in allValues)
            {
                var entry = new MenuItem { Header = value, IsCheckable = true, StaysOpenOnClick = true, IsChecked = column.Shows(value) };
                entry.Click += (s, a) =>
                {
                    column.SetShown(value, entry.IsChecked, allValues);
                    clear.IsEnabled = column.IsFiltered;
                    this.ApplyFilters();
                };
                menu.Items.Add(entry);
            }
            menu.IsOpen = true;
            e.Handled = true;
        }

        private static void OnRowIndicatorVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (RadGridView)d;
            var headers = grid.HeadersVisibility;
            grid.HeadersVisibility = (Visibility)e.NewValue == Visibility.Visible
                ? headers | DataGridHeadersVisibility.Row
                : headers & ~DataGridHeadersVisibility.Row;
        }
    }

    /// <summary>
    /// A grid of items with child items: a RadGridView.
    /// </summary>
    public class RadTreeListView : RadGridView
    {
    }

    /// <summary>
    /// Hands a grid to an action bound in XAML (AttachHelper.AttachGridFieldAction), which sets up its
    /// columns.
    /// </summary>
    public static class AttachHelper
    {
        public static readonly DependencyProperty AttachGridFieldActionProperty =
            DependencyProperty.RegisterAttached("AttachGridFieldAction", typeof(Delegate), typeof(AttachHelper),
                new PropertyMetadata(null, OnAttachGridFieldActionChanged));

        public static Delegate GetAttachGridFieldAction(DependencyObject element)
        {
            return (Delegate)element.GetValue(AttachGridFieldActionProperty);
        }

        public static void SetAttachGridFieldAction(DependencyObject element, Delegate value)
        {
            element.SetValue(AttachGridFieldActionProperty, value);
        }

        private static void OnAttachGridFieldActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is Delegate action && d is RadGridView grid)
            {
                action.DynamicInvoke(grid);
            }
        }
    }
}
