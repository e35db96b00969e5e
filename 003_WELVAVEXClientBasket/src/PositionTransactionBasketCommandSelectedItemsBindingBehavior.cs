/*
 * Keeps a RadGridView's selected rows and a bound collection in step in both directions through an
 * attached property. Setting the property on a grid creates an instance that first copies the
 * bound collection into the grid's selection. It then listens to CollectionChanged on both
 * collections. Each handler unsubscribes, copies the changed side onto the other with Transfer,
 * then subscribes again. That way the copy's own change events don't bounce back into an endless
 * loop. Transfer only keeps items the grid currently shows and marks each kept item as selected.
 */
using WELVAVEX.Client.Basket.Model;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Basket
{
    public class PositionTransactionBasketCommandSelectedItemsBindingBehavior : ViewModelBase
    {
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.RegisterAttached("SelectedItems", typeof(INotifyCollectionChanged), typeof(PositionTransactionBasketCommandSelectedItemsBindingBehavior), new PropertyMetadata(OnSelectedItemsPropertyChanged));

        public static void SetSelectedItems(DependencyObject dependencyObject, INotifyCollectionChanged selectedItems)
        {
            dependencyObject.SetValue(SelectedItemsProperty, selectedItems);
        }

        public static INotifyCollectionChanged GetSelectedItems(DependencyObject dependencyObject)
        {
            return (INotifyCollectionChanged)dependencyObject.GetValue(SelectedItemsProperty);
        }

        /// <summary>
        /// The value is acted on only when the target is a RadGridView and the new value is
        /// non-null; any other combination is ignored. Each accepted value creates its own behavior
        /// instance.
        /// </summary>
        private static void OnSelectedItemsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            RadGridView radGridView = dependencyObject as RadGridView;
            INotifyCollectionChanged selectedItems = e.NewValue as INotifyCollectionChanged;
            if (radGridView != null && selectedItems != null)
            {
                PositionTransactionBasketCommandSelectedItemsBindingBehavior behaviour = new PositionTransactionBasketCommandSelectedItemsBindingBehavior(radGridView, selectedItems);
                behaviour.Attach();
            }
        }

        private readonly RadGridView grid;
        private readonly INotifyCollectionChanged selectedItems;
        private bool isSubscribedToEvents;

        public PositionTransactionBasketCommandSelectedItemsBindingBehavior(RadGridView grid, INotifyCollectionChanged selectedItems)
        {
            this.grid = grid;
            this.selectedItems = selectedItems;
        }

        private void Attach()
        {
            if (grid != null && selectedItems != null)
            {
                // The collection is read back from the attached property, not the stored field. If
                // it does not implement IList, the cast gives null and Transfer does nothing.
                Transfer(GetSelectedItems(this.grid) as IList, this.grid.SelectedItems, this.grid.Items);
                this.SubscribeToEvents();
            }
        }

        private void ContextSelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Unsubscribing first stops the Clear/Add calls on the grid's selection from raising
            // GridSelectedItems_CollectionChanged and copying straight back.
            this.UnsubscribeFromEvents();
            Transfer(GetSelectedItems(this.grid) as IList, this.grid.SelectedItems, this.grid.Items);
            this.SubscribeToEvents();
        }

        private void GridSelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UnsubscribeFromEvents();
            Transfer(this.grid.SelectedItems, GetSelectedItems(this.grid) as IList, this.grid.Items);
            this.SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            // The flag keeps the handlers from being added twice, so a change is never transferred
            // more than once.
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
        /// The target is rebuilt from scratch. Every source element is cast to BasketComposModel,
        /// so any other element type throws. Example: source {A, B} and showItems {A, C} give
        /// target {A} with A.IsSelected set true, while B's flag is left unchanged. If showItems is
        /// empty, every source item is copied.
        /// </summary>
        public static void Transfer(IList source, IList target, IList showItems)
        {
            if (source == null || target == null || showItems == null)
            {
                return;
            }

            // Clearing happens even when source is empty, so an empty source always leaves the
            // target empty.
            target.Clear();
            foreach (BasketComposModel item in source)
            {
                //如果为空或者包含就进行赋值
                if (showItems.Count == 0 || showItems.Contains(item))
                {
                    item.IsSelected = true;
                    target.Add(item);
                }
            }
        }
    }
}
