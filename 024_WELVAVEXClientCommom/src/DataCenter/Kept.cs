/*
 * Keeps records by a string key in a dictionary, with a key list holding the order in which keys
 * first arrived. All therefore gives each key once, in that order, with its latest record.
 * Kept.Key builds such keys by joining parts with '|', and both collections are only touched under
 * a lock on the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>The keys and loading of the trading data centers' record stores (Kept&lt;T&gt;).</summary>
    internal static class Kept
    {
        /// <summary>
        /// Does nothing when loader is null; otherwise receive gets whatever loader returns, null
        /// included.
        /// </summary>
        public static void Load<T>(Func<List<T>> loader, Action<List<T>> receive)
        {
            if (loader != null)
            {
                receive(loader());
            }
        }

        /// <summary>
        /// Null parts become empty text, so Key(1, null, "A") gives "1||A".
        /// </summary>
        public static string Key(params object[] parts)
        {
            return string.Join("|", parts.Select(p => p == null ? "" : p.ToString()));
        }
    }

    /// <summary>Records kept under their key in the order they first came.</summary>
    internal sealed class Kept<T> where T : class
    {
        private readonly Dictionary<string, T> records = new Dictionary<string, T>();
        private readonly List<string> order = new List<string>();
        private readonly Func<T, string> keyOf;

        public Kept(Func<T, string> keyOf)
        {
            this.keyOf = keyOf;
        }

        public int Count
        {
            get { lock (records) { return records.Count; } }
        }

        public List<T> All()
        {
            lock (records)
            {
                return order.Select(k => records[k]).ToList();
            }
        }

        /// <summary>Keeps the records in place of those with the same key; returns them (never null).</summary>
        public List<T> Keep(List<T> received)
        {
            // Null input becomes an empty list and null records are dropped, so the returned list
            // holds exactly the records that were kept.
            received = (received ?? new List<T>()).Where(r => r != null).ToList();
            lock (records)
            {
                foreach (T r in received)
                {
                    Put(r);
                }
            }
            return received;
        }

        public bool Keep(T record)
        {
            if (record == null)
            {
                return false;
            }
            lock (records)
            {
                Put(record);
            }
            return true;
        }

        private void Put(T record)
        {
            string key = keyOf(record);
            // Only a new key is appended to order; a repeated key keeps its first position while
            // its record is replaced.
            if (!records.ContainsKey(key))
            {
                order.Add(key);
            }
            records[key] = record;
        }
    }
}
