using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.PubSubAggregator;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The records of one data center, kept in memory under their key: look-ups and filters for
    /// the screens, and Update for a load or a pushed change, which stores the records and
    /// publishes them (DataChangedHelper) to the screens that subscribed to T.
    /// </summary>
    public class KeyedDC<TKey, T> where T : class
    {
        private readonly Dictionary<TKey, T> records = new Dictionary<TKey, T>();
        private readonly List<TKey> order = new List<TKey>();
        private readonly Func<T, TKey> keyOf;

        public KeyedDC(Func<T, TKey> keyOf)
        {
            this.keyOf = keyOf;
        }

        /// <summary>Reads the records anew from the server, for Refresh; null keeps the records.</summary>
        public Func<List<T>> Loader { get; set; }

        /// <summary>True once the center holds its first load.</summary>
        public bool Inited { get; private set; }

        /// <summary>False while a Refresh is reloading the records.</summary>
        public bool IsRefreshInited { get; private set; } = true;

        /// <summary>The records in the order they first came.</summary>
        public IList<T> AllData()
        {
            lock (records)
            {
                return order.Select(k => records[k]).ToList();
            }
        }

        public List<T> FindAll(Func<T, bool> match)
        {
            lock (records)
            {
                return order.Select(k => records[k]).Where(match).ToList();
            }
        }

        /// <summary>The first record (in order) that matches, or null.</summary>
        public T Find(Func<T, bool> match)
        {
            lock (records)
            {
                return order.Select(k => records[k]).FirstOrDefault(match);
            }
        }

        /// <summary>The record with this key, or null.</summary>
        public T FastFindFirst(TKey key)
        {
            if (key == null)
            {
                return null;
            }
            lock (records)
            {
                T record;
                return records.TryGetValue(key, out record) ? record : null;
            }
        }

        /// <summary>
        /// Stores the records (a record with a known key replaces the kept one) and publishes
        /// them as one change.
        /// </summary>
        public void Update(IEnumerable<T> changed)
        {
            Put(changed, false);
        }

        /// <summary>
        /// Keeps these records in place of all the kept ones, in one step (no reader finds the
        /// store empty in between), and publishes them as one change.
        /// </summary>
        public void Replace(IEnumerable<T> loaded)
        {
            Put(loaded, true);
        }

        private void Put(IEnumerable<T> changed, bool replace)
        {
            var batch = new List<T>();
            lock (records)
            {
                if (replace)
                {
                    records.Clear();
                    order.Clear();
                }
                foreach (T record in changed ?? Enumerable.Empty<T>())
                {
                    if (record == null)
                    {
                        continue;
                    }
                    TKey key = keyOf(record);
                    if (!records.ContainsKey(key))
                    {
                        order.Add(key);
                    }
                    records[key] = record;
                    batch.Add(record);
                }
                Inited = true;
            }
            DataChangedHelper.Publish(batch);
        }

        public void Update(T changed)
        {
            Update(new[] { changed });
        }

        /// <summary>Drops the records with these keys.</summary>
        public void Remove(IEnumerable<TKey> keys)
        {
            lock (records)
            {
                foreach (TKey key in keys)
                {
                    if (records.Remove(key))
                    {
                        order.Remove(key);
                    }
                }
            }
        }

        public void Clear()
        {
            lock (records)
            {
                records.Clear();
                order.Clear();
            }
        }

        /// <summary>
        /// Reloads the records through Loader (when set) in place of the kept ones, and
        /// publishes them all again so that the screens redraw.
        /// </summary>
        public void Refresh()
        {
            Func<List<T>> loader = Loader;
            if (loader != null)
            {
                IsRefreshInited = false;
                try
                {
                    List<T> loaded = loader();
                    if (loaded != null)
                    {
                        Replace(loaded);
                        return;
                    }
                }
                finally
                {
                    IsRefreshInited = true;
                }
            }
            DataChangedHelper.Publish(AllData().ToList());
        }
    }
}
