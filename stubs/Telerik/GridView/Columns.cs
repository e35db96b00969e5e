// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.GridView, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A grid column: WPF's DataGridColumn, shown by its CellTemplate, with a name (UniqueName), a
    /// visibility switch (IsVisible), the aggregate functions that the grid applies to its items, and
    /// a filter on the values of its SortMemberPath (set from the grid's column header menu).
    /// </summary>
    public class GridViewColumn : DataGridColumn
    {
        public static readonly DependencyProperty CellTemplateProperty =
            DependencyProperty.Register("CellTemplate", typeof(DataTemplate), typeof(GridViewColumn),
                new FrameworkPropertyMetadata(null, (d, e) => ((GridViewColumn)d).NotifyPropertyChanged("CellTemplate")));

        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(GridViewColumn),
                new FrameworkPropertyMetadata(true, (d, e) => ((GridViewColumn)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public static readonly DependencyProperty UniqueNameProperty =
            DependencyProperty.Register("UniqueName", typeof(string), typeof(GridViewColumn));

        public static readonly DependencyProperty TagProperty =
            DependencyProperty.Register("Tag", typeof(object), typeof(GridViewColumn));

        public static readonly DependencyProperty FooterProperty =
            DependencyProperty.Register("Footer", typeof(object), typeof(GridViewColumn));

        // The values (as text) of SortMemberPath that the rows may have; null: the column does not filter.
        private HashSet<string> shownValues;

        public GridViewColumn()
        {
            this.AggregateFunctions = new Collection<AggregateFunction>();
        }

        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)this.GetValue(CellTemplateProperty); }
            set { this.SetValue(CellTemplateProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)this.GetValue(IsVisibleProperty); }
            set { this.SetValue(IsVisibleProperty, value); }
        }

        public virtual string UniqueName
        {
            get { return (string)this.GetValue(UniqueNameProperty); }
            set { this.SetValue(UniqueNameProperty, value); }
        }

        /// <summary>Free for the screen (e.g. which screens list the column in their column dialog).</summary>
        public object Tag
        {
            get { return this.GetValue(TagProperty); }
            set { this.SetValue(TagProperty, value); }
        }

        public object Footer
        {
            get { return this.GetValue(FooterProperty); }
            set { this.SetValue(FooterProperty, value); }
        }

        /// <summary>
        /// The functions that RadGridView.CalculateAggregates applies to the grid's items for this column.
        /// </summary>
        public Collection<AggregateFunction> AggregateFunctions { get; }

        internal RadGridView Owner { get; set; }

        internal bool IsFiltered
        {
            get { return this.shownValues != null; }
        }

        /// <summary>
        /// Drops the column's filter, so that the grid shows again the rows it hid.
        /// </summary>
        public void ClearFilters()
        {
            if (this.shownValues != null)
            {
                this.shownValues = null;
                this.Owner?.ApplyFilters();
            }
        }

        internal bool Shows(string value)
        {
            return this.shownValues == null || this.shownValues.Contains(value);
        }

        internal bool Passes(object item)
        {
            return this.shownValues == null || this.shownValues.Contains(this.ValueOf(item));
        }

        /// <summary>
        /// Shows or hides the rows whose value is the given one, out of all the values there are.
        /// </summary>
        internal void SetShown(string value, bool shown, ICollection<string> allValues)
        {
            var values = this.shownValues ?? new HashSet<string>(allValues);
            if (shown)
            {
                values.Add(value);
            }
            else
            {
                values.Remove(value);
            }
            this.shownValues = values.IsSupersetOf(allValues) ? null : values;
        }

        /// <summary>
        /// The text of the item's value at SortMemberPath (dot-separated properties).
        /// </summary>
        internal string ValueOf(object item)
        {
            object value = item;
            foreach (var name in (this.SortMemberPath ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null)
                {
                    break;
                }
                value = value.GetType().GetProperty(name)?.GetValue(value, null);
            }
            return Convert.ToString(value) ?? string.Empty;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return new ContentPresenter { Content = dataItem, ContentTemplate = this.CellTemplate };
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return this.GenerateElement(cell, dataItem);
        }
    }

    /// <summary>
    /// A column that shows (and edits) the member of each row item that DataMemberBinding names,
    /// unless it has a CellTemplate.
    /// </summary>
    public class GridViewDataColumn : GridViewColumn
    {
        private BindingBase dataMemberBinding;

        public BindingBase DataMemberBinding
        {
            get { return this.dataMemberBinding; }
            set
            {
                this.dataMemberBinding = value;
                var path = (value as Binding)?.Path?.Path;
                if (string.IsNullOrEmpty(this.SortMemberPath))
                {
                    this.SortMemberPath = path;
                }
                this.NotifyPropertyChanged("DataMemberBinding");
            }
        }

        /// <summary>
        /// The name given, or else the path of DataMemberBinding.
        /// </summary>
        public override string UniqueName
        {
            get { return base.UniqueName ?? (this.dataMemberBinding as Binding)?.Path?.Path; }
            set { base.UniqueName = value; }
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (this.CellTemplate != null || this.dataMemberBinding == null)
            {
                return base.GenerateElement(cell, dataItem);
            }
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center };
            BindingOperations.SetBinding(text, TextBlock.TextProperty, this.dataMemberBinding);
            return text;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (this.dataMemberBinding == null)
            {
                return base.GenerateEditingElement(cell, dataItem);
            }
            var box = new TextBox { BorderThickness = new Thickness(0), Padding = new Thickness(0) };
            BindingOperations.SetBinding(box, TextBox.TextProperty, this.dataMemberBinding);
            return box;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            if (editingElement is TextBox box)
            {
                box.Focus();
                box.SelectAll();
                return box.Text;
            }
            return null;
        }

        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            if (editingElement is TextBox box)
            {
                BindingOperations.GetBindingExpression(box, TextBox.TextProperty)?.UpdateSource();
            }
            return true;
        }

        protected override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
            if (editingElement is TextBox box)
            {
                box.Text = uneditedValue as string;
                BindingOperations.GetBindingExpression(box, TextBox.TextProperty)?.UpdateSource();
            }
        }
    }
}
