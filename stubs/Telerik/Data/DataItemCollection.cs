// Stand-in for Telerik UI for WPF (Telerik.Windows.Data, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Telerik.Windows.Data
{
    /// <summary>
    /// The items that a grid shows, as they stand after its filtering and sorting: a live, read-only
    /// view over the grid's own item view.
    /// </summary>
    public class DataItemCollection : IList, INotifyCollectionChanged
    {
        private readonly IList view;
        private NotifyCollectionChangedEventHandler collectionChanged;

        public DataItemCollection(IList view)
        {
            this.view = view;
        }

        /// <summary>
        /// Raised, with this collection as sender, whenever the shown items change.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                if (this.collectionChanged == null && this.view is INotifyCollectionChanged source)
                {
                    source.CollectionChanged += this.OnViewChanged;
                }
                this.collectionChanged += value;
            }
            remove
            {
                this.collectionChanged -= value;
                if (this.collectionChanged == null && this.view is INotifyCollectionChanged source)
                {
                    source.CollectionChanged -= this.OnViewChanged;
                }
            }
        }

        public int Count
        {
            get { return this.view.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool IsFixedSize
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return this.view.SyncRoot; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object this[int index]
        {
            get { return this.view[index]; }
            set { throw new NotSupportedException("The items of a grid are changed through its ItemsSource."); }
        }

        public bool Contains(object item)
        {
            return this.view.Contains(item);
        }

        public int IndexOf(object item)
        {
            return this.view.IndexOf(item);
        }

        public void CopyTo(Array array, int index)
        {
            this.view.CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return this.view.GetEnumerator();
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException("The items of a grid are changed through its ItemsSource.");
        }

        void IList.Clear()
        {
            throw new NotSupportedException("The items of a grid are changed through its ItemsSource.");
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException("The items of a grid are changed through its ItemsSource.");
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException("The items of a grid are changed through its ItemsSource.");
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException("The items of a grid are changed through its ItemsSource.");
        }

        private void OnViewChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.collectionChanged?.Invoke(this, e);
        }
    }
}
