// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Whether the box takes one item or many.
    /// </summary>
    public enum AutoCompleteSelectionMode
    {
        Single,
        Multiple,
    }

    /// <summary>
    /// A search box: typing (SearchText) filters ItemsSource to FilteredItems (the items whose text
    /// contains it), shown in a drop-down list from which the SelectedItem is taken. A Control whose template has a RadWatermarkTextBox
    /// "PART_TextBox", a Popup "PART_Popup" and a ListBox "PART_ListBox".
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(RadWatermarkTextBox))]
    [TemplatePart(Name = "PART_ListBox", Type = typeof(ListBox))]
    public class RadAutoCompleteBox : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RadAutoCompleteBox),
                new FrameworkPropertyMetadata(null, (d, e) => ((RadAutoCompleteBox)d).Filter()));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(RadAutoCompleteBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        /// <summary>
        /// SelectionMode is registered but never read in this stub, so a choice always replaces the
        /// single SelectedItem whatever the mode, unlike Telerik's control, where the Multiple mode
        /// keeps several chosen items.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(AutoCompleteSelectionMode), typeof(RadAutoCompleteBox),
                new FrameworkPropertyMetadata(AutoCompleteSelectionMode.Single));

        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText", typeof(string), typeof(RadAutoCompleteBox),
                new FrameworkPropertyMetadata(string.Empty, OnSearchTextChanged));

        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(RadAutoCompleteBox),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty TextSearchPathProperty =
            DependencyProperty.Register("TextSearchPath", typeof(string), typeof(RadAutoCompleteBox),
                new FrameworkPropertyMetadata(null, (d, e) => ((RadAutoCompleteBox)d).Filter()));

        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(RadAutoCompleteBox),
                new FrameworkPropertyMetadata(null));

        private static readonly DependencyPropertyKey FilteredItemsPropertyKey =
            DependencyProperty.RegisterReadOnly("FilteredItems", typeof(IEnumerable), typeof(RadAutoCompleteBox),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty FilteredItemsProperty = FilteredItemsPropertyKey.DependencyProperty;

        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadAutoCompleteBox));

        private ListBox listBox;
        private bool choosing;

        static RadAutoCompleteBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadAutoCompleteBox), new FrameworkPropertyMetadata(typeof(RadAutoCompleteBox)));
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { this.AddHandler(SelectionChangedEvent, value); }
            remove { this.RemoveHandler(SelectionChangedEvent, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }
        }

        public AutoCompleteSelectionMode SelectionMode
        {
            get { return (AutoCompleteSelectionMode)this.GetValue(SelectionModeProperty); }
            set { this.SetValue(SelectionModeProperty, value); }
        }

        public string SearchText
        {
            get { return (string)this.GetValue(SearchTextProperty); }
            set { this.SetValue(SearchTextProperty, value); }
        }

        /// <summary>
        /// The member of an item whose text the search matches and the box shows once chosen (the
        /// item's own text when unset).
        /// </summary>
        public string TextSearchPath
        {
            get { return (string)this.GetValue(TextSearchPathProperty); }
            set { this.SetValue(TextSearchPathProperty, value); }
        }

        /// <summary>
        /// The member of an item that the drop-down list shows.
        /// </summary>
        public string DisplayMemberPath
        {
            get { return (string)this.GetValue(DisplayMemberPathProperty); }
            set { this.SetValue(DisplayMemberPathProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)this.GetValue(IsDropDownOpenProperty); }
            set { this.SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// The items of ItemsSource whose text contains SearchText (all of them for an empty text).
        /// </summary>
        public IEnumerable FilteredItems
        {
            get { return (IEnumerable)this.GetValue(FilteredItemsProperty); }
        }

        /// <summary>
        /// Searches for the text and opens the drop-down on what it finds.
        /// </summary>
        public void Populate(string searchText)
        {
            this.SetCurrentValue(SearchTextProperty, searchText ?? string.Empty);
            this.Filter();
            this.SetCurrentValue(IsDropDownOpenProperty, this.FilteredItems.Cast<object>().Any());
        }

        public override void OnApplyTemplate()
        {
            if (this.listBox != null)
            {
                this.listBox.PreviewMouseLeftButtonUp -= this.OnListClicked;
                this.listBox.KeyDown -= this.OnListKeyDown;
            }
            base.OnApplyTemplate();
            this.listBox = this.GetTemplateChild("PART_ListBox") as ListBox;
            if (this.listBox != null)
            {
                this.listBox.PreviewMouseLeftButtonUp += this.OnListClicked;
                this.listBox.KeyDown += this.OnListKeyDown;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled || !this.IsDropDownOpen || this.listBox == null || this.listBox.IsKeyboardFocusWithin)
            {
                return;
            }
            if (e.Key == Key.Down && this.listBox.Items.Count > 0)
            {
                this.listBox.SelectedIndex = 0;
                (this.listBox.ItemContainerGenerator.ContainerFromIndex(0) as UIElement)?.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Enter && this.listBox.Items.Count > 0)
            {
                this.Choose(this.listBox.SelectedItem ?? this.listBox.Items[0]);
            }
            else if (e.Key == Key.Escape)
            {
                this.SetCurrentValue(IsDropDownOpenProperty, false);
            }
        }

        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadAutoCompleteBox)d;
            box.Filter();
            if (!box.choosing && box.IsKeyboardFocusWithin)
            {
                box.SetCurrentValue(IsDropDownOpenProperty, !string.IsNullOrEmpty((string)e.NewValue) && box.FilteredItems.Cast<object>().Any());
            }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadAutoCompleteBox)d;
            var removed = e.OldValue == null ? new object[0] : new[] { e.OldValue };
            var added = e.NewValue == null ? new object[0] : new[] { e.NewValue };
            box.RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
        }

        private void OnListClicked(object sender, MouseButtonEventArgs e)
        {
            var container = ItemsControl.ContainerFromElement(this.listBox, e.OriginalSource as DependencyObject);
            if (container != null)
            {
                this.Choose(this.listBox.ItemContainerGenerator.ItemFromContainer(container));
            }
        }

        private void OnListKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && this.listBox.SelectedItem != null)
            {
                this.Choose(this.listBox.SelectedItem);
                e.Handled = true;
            }
        }

        private void Choose(object item)
        {
            this.choosing = true;
            this.SetCurrentValue(SelectedItemProperty, item);
            this.SetCurrentValue(SearchTextProperty, this.TextOf(item));
            this.SetCurrentValue(IsDropDownOpenProperty, false);
            this.choosing = false;
        }

        private string TextOf(object item)
        {
            var path = this.TextSearchPath;
            var property = item == null || string.IsNullOrEmpty(path) ? null : item.GetType().GetProperty(path);
            return Convert.ToString(property != null ? property.GetValue(item, null) : item) ?? string.Empty;
        }

        private void Filter()
        {
            var items = (this.ItemsSource ?? new object[0]).Cast<object>();
            var text = this.SearchText;
            if (!string.IsNullOrWhiteSpace(text))
            {
                var wanted = text.Trim();
                items = items.Where(i => this.TextOf(i).IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            this.SetValue(FilteredItemsPropertyKey, items.ToList());
        }
    }
}
