// Stand-in for Telerik UI for WPF (Telerik.Windows.Data, not available here): only the members that TelreVik calls, written from its callers.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;

namespace Telerik.Windows.Data
{
    /// <summary>
    /// The items that a grid shows, as they stand after its filtering and sorting: a live view over
    /// the grid's own item view.
    /// </summary>
    public class DataItemCollection : IEnumerable, INotifyCollectionChanged
    {
        private readonly IEnumerable view;
        private NotifyCollectionChangedEventHandler collectionChanged;

        public DataItemCollection(IEnumerable view)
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
            get { return this.view is ICollection collection ? collection.Count : this.view.Cast<object>().Count(); }
        }

        public bool Contains(object item)
        {
            return this.view is IList list ? list.Contains(item) : this.view.Cast<object>().Contains(item);
        }

        public IEnumerator GetEnumerator()
        {
            return this.view.GetEnumerator();
        }

        private void OnViewChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.collectionChanged?.Invoke(this, e);
        }
    }
}
