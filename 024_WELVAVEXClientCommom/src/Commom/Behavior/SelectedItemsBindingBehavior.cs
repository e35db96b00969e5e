using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Commom.Behavior
{
    /// <summary>
    /// Keeps a RadGridView's selected rows and a view model's collection in step (the grid screens'
    /// SelectedInfoList, which their cancel and modify read), as the basket screens' own behaviour
    /// does for their grid: SelectedItems="{Binding SelectedInfoList}" on the grid.
    /// </summary>
    public class SelectedItemsBindingBehavior
    {
        /// <summary>
        /// Setting this on a RadGridView to a non-null collection creates a behavior that keeps
        /// grid.SelectedItems and that collection in step. Its event handlers keep the instance
        /// alive.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.RegisterAttached("SelectedItems", typeof(INotifyCollectionChanged), typeof(SelectedItemsBindingBehavior), new PropertyMetadata(OnSelectedItemsPropertyChanged));

        public static void SetSelectedItems(DependencyObject dependencyObject, INotifyCollectionChanged selectedItems)
        {
            dependencyObject.SetValue(SelectedItemsProperty, selectedItems);
        }

        public static INotifyCollectionChanged GetSelectedItems(DependencyObject dependencyObject)
        {
            return (INotifyCollectionChanged)dependencyObject.GetValue(SelectedItemsProperty);
        }

        private static void OnSelectedItemsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            RadGridView radGridView = dependencyObject as RadGridView;
            INotifyCollectionChanged selectedItems = e.NewValue as INotifyCollectionChanged;
            if (radGridView != null && selectedItems != null)
            {
                SelectedItemsBindingBehavior behaviour = new SelectedItemsBindingBehavior(radGridView, selectedItems);
                behaviour.Attach();
            }
        }

        private readonly RadGridView grid;
        private readonly INotifyCollectionChanged selectedItems;
        private bool isSubscribedToEvents;

        public SelectedItemsBindingBehavior(RadGridView grid, INotifyCollectionChanged selectedItems)
        {
            this.grid = grid;
            this.selectedItems = selectedItems;
        }

        private void Attach()
        {
            if (grid != null && selectedItems != null)
            {
                // The first copy runs from the bound collection to the grid.
                Transfer(GetSelectedItems(this.grid) as IList, this.grid.SelectedItems, this.grid.Items);
                this.SubscribeToEvents();
            }
        }

        private void ContextSelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Events are dropped while copying, or each copy would call back into the other handler.
            this.UnsubscribeFromEvents();
            Transfer(GetSelectedItems(this.grid) as IList, this.grid.SelectedItems, this.grid.Items);
            this.SubscribeToEvents();
        }

        private void GridSelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UnsubscribeFromEvents();
            // A change to the grid selection is copied back into the bound collection.
            Transfer(this.grid.SelectedItems, GetSelectedItems(this.grid) as IList, this.grid.Items);
            this.SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            if (!this.isSubscribedToEvents)
            {
                this.grid.SelectedItems.CollectionChanged += this.GridSelectedItems_CollectionChanged;
                if (GetSelectedItems(this.grid) != null)
                {
                    GetSelectedItems(this.grid).CollectionChanged += this.ContextSelectedItems_CollectionChanged;
                }
                this.isSubscribedToEvents = true;
            }
        }

        private void UnsubscribeFromEvents()
        {
            if (this.isSubscribedToEvents)
            {
                this.grid.SelectedItems.CollectionChanged -= this.GridSelectedItems_CollectionChanged;
                if (GetSelectedItems(this.grid) != null)
                {
                    GetSelectedItems(this.grid).CollectionChanged -= this.ContextSelectedItems_CollectionChanged;
                }
                this.isSubscribedToEvents = false;
            }
        }

        /// <summary>
        /// The target gets the source's items that the grid shows (all of them while it shows none);
        /// each copied row that has an IsSelected check box is ticked, dropped rows keep theirs.
        /// </summary>
        public static void Transfer(IList source, IList target, IList showItems)
        {
            if (source == null || target == null || showItems == null)
            {
                return;
            }

            target.Clear();
            foreach (object item in source)
            {
                //如果为空或者包含就进行赋值
                if (showItems.Count == 0 || showItems.Contains(item))
                {
                    PropertyInfo isSelected = item.GetType().GetProperty("IsSelected");
                    if (isSelected != null && isSelected.PropertyType == typeof(bool) && isSelected.CanWrite)
                    {
                        isSelected.SetValue(item, true);
                    }
                    target.Add(item);
                }
            }
        }
    }
}
