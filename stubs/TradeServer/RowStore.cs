// Stand-in for the trading server (not available here): answers TelreVik's requests, written from its callers.
// What the requests create, kept in memory by store name, and the queries over it.
using System;
using System.Collections.Generic;
using System.Linq;
using LDsdk;
using MelviZo;

namespace TradeServer
{
    internal sealed class RowStore
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, List<Record>> stores = new Dictionary<string, List<Record>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, long> lastIds = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<Fill>> fills;

        /// <summary>
        /// fills: what a created row of a store takes (FunctionTable.Fills).
        /// </summary>
        public RowStore(Dictionary<string, List<Fill>> fills)
        {
            this.fills = fills;
        }

        /// <summary>
        /// Keeps the request fields (less the common ones) as a new row; a new id, after the
        /// largest one that the store holds, goes into idTag. The row takes the store's fills where
        /// the request left the field out, empty or 0. Returns a copy of the row.
        /// </summary>
        public Record Create(string store, Record request, ISet<int> common, int idTag)
        {
            Record row = Copy(request, common);
            lock (sync)
            {
                if (idTag > 0)
                {
                    long id;
                    if (!lastIds.TryGetValue(store, out id))
                    {
                        id = Rows(store).Select(r => r.ToInt64(idTag)).DefaultIfEmpty(0).Max();
                    }
                    lastIds[store] = ++id;
                    row.Set(idTag, LDSdkTag.TypeInt64, id);
                }
                foreach (Fill fill in FillsOf(store).Where(f => !f.Counts && IsEmpty(row, f.Tag)))
                {
                    Field value;
                    if (fill.Text != null)
                    {
                        row.Set(fill.Tag, LDSdkTag.TypeString, fill.Text);
                    }
                    else if ((fill.Store == null ? row : Source(fill, row)) is Record source && source.TryGet(fill.SourceTag, out value))
                    {
                        row.Fields[fill.Tag] = value;
                    }
                }
                Rows(store).Add(row);
                return Read(store, row);
            }
        }

        /// <summary>
        /// Keeps a row as it is (the seed data read at start).
        /// </summary>
        public void Add(string store, Record row)
        {
            lock (sync)
            {
                Rows(store).Add(row);
            }
        }

        /// <summary>
        /// Copies of the rows that every filtering field of the request matches.
        /// </summary>
        public List<Record> Query(string store, Record request, ISet<int> common)
        {
            lock (sync)
            {
                return Rows(store).Where(row => Matches(row, request, common)).Select(row => Read(store, row)).ToList();
            }
        }

        /// <summary>
        /// Writes the request fields into the rows whose keyTag equals the request's; returns
        /// copies of the changed rows.
        /// </summary>
        public List<Record> Modify(string store, Record request, ISet<int> common, int keyTag)
        {
            string key = request.ToText(keyTag);
            lock (sync)
            {
                List<Record> changed = Rows(store).Where(row => row.ToText(keyTag) == key).ToList();
                foreach (Record row in changed)
                {
                    foreach (KeyValuePair<int, Field> field in Copy(request, common).Fields)
                    {
                        row.Fields[field.Key] = field.Value;
                    }
                }
                return changed.Select(row => Read(store, row)).ToList();
            }
        }

        /// <summary>
        /// Drops the rows whose keyTag equals the request's; returns them.
        /// </summary>
        public List<Record> Delete(string store, Record request, int keyTag)
        {
            string key = request.ToText(keyTag);
            lock (sync)
            {
                List<Record> dropped = Rows(store).Where(row => row.ToText(keyTag) == key).ToList();
                Rows(store).RemoveAll(dropped.Contains);
                return dropped;
            }
        }

        /// <summary>
        /// A copy of the row as it is read: with the counts that the store's fills keep.
        /// </summary>
        private Record Read(string store, Record row)
        {
            Record copy = row.Clone();
            foreach (Fill fill in FillsOf(store).Where(f => f.Counts))
            {
                copy.Set(fill.Tag, LDSdkTag.TypeInt32, Rows(fill.Store).Count(r => fill.Joins(row, r)));
            }
            return copy;
        }

        /// <summary>The row of the fill's store whose key equals the row's (null: none, or no key).</summary>
        private Record Source(Fill fill, Record row)
        {
            return Rows(fill.Store).FirstOrDefault(r => fill.Joins(row, r));
        }

        private IEnumerable<Fill> FillsOf(string store)
        {
            List<Fill> own;
            List<Fill> every;
            fills.TryGetValue(store, out own);
            fills.TryGetValue("*", out every);
            return (own ?? new List<Fill>()).Concat(every ?? new List<Fill>());
        }

        internal static bool IsEmpty(Record row, int tag)
        {
            string text = row.ToText(tag);
            return text.Length == 0 || text == "0";
        }

        private List<Record> Rows(string store)
        {
            List<Record> rows;
            if (!stores.TryGetValue(store, out rows))
            {
                rows = new List<Record>();
                stores[store] = rows;
            }
            return rows;
        }

        private static Record Copy(Record request, ISet<int> common)
        {
            Record copy = request.Clone();
            foreach (int tag in common)
            {
                copy.Fields.Remove(tag);
            }
            return copy;
        }

        private static bool Matches(Record row, Record request, ISet<int> common)
        {
            foreach (KeyValuePair<int, Field> field in request.Fields)
            {
                if (common.Contains(field.Key) || field.Value.Value is Group || !row.Fields.ContainsKey(field.Key))
                {
                    continue;
                }
                string wanted = request.ToText(field.Key);
                if (wanted.Length == 0 || wanted == "0")
                {
                    continue;
                }
                if (row.ToText(field.Key) != wanted)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
