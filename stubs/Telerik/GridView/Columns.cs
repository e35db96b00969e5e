// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.GridView, not available here): only the members that TelreVik calls, written from its callers.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A grid column: WPF's DataGridColumn, shown by its CellTemplate, with a name (UniqueName), a
    /// visibility switch (IsVisible) and the aggregate functions that the grid applies to its items.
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

        public static readonly DependencyProperty FooterProperty =
            DependencyProperty.Register("Footer", typeof(object), typeof(GridViewColumn));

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

        public object Footer
        {
            get { return this.GetValue(FooterProperty); }
            set { this.SetValue(FooterProperty, value); }
        }

        /// <summary>
        /// The functions that RadGridView.CalculateAggregates applies to the grid's items for this column.
        /// </summary>
        public Collection<AggregateFunction> AggregateFunctions { get; }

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
