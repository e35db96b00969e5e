// Stand-in for the trading server (not available here): answers TelreVik's requests, written from its callers.
// The handler table (functions.txt) and the operators (operators.txt).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LDsdk;
using MelviZo;

namespace TradeServer
{
    internal sealed class FunctionEntry
    {
        public string FunctionId;
        public string Kind;
        public string Store;
        /// <summary>
        /// login: operator tag, password tag; create: id tag (optional); modify/mark/delete: key tag;
        /// limit: value tag, limit tag; history: date tag, begin tag, end tag; today: date tag; time:
        /// the tag of the time; split: id tag, ids tag.
        /// </summary>
        public int[] Tags;
        /// <summary>
        /// split: each list tag of the request with the row tag that takes its entries.
        /// </summary>
        public int[][] Lists;
        /// <summary>
        /// modify, mark: the row tags that take the value of another request tag too
        /// (<tag>=<request tag>), and those that take a fixed text (<tag>:<text>).
        /// </summary>
        public readonly Dictionary<int, int> CopiedTags = new Dictionary<int, int>();
        public readonly Dictionary<int, string> FixedTexts = new Dictionary<int, string>();

        /// <summary>
        /// The request with the values that the modify sets added, as the rows are to take them.
        /// </summary>
        public Record WithSettings(Record request)
        {
            return Settle(request, request.Clone());
        }

        /// <summary>
        /// The request's key with the values that the mark sets, as the rows are to take them (the
        /// rest of the request is not written on the rows).
        /// </summary>
        public Record Marks(Record request)
        {
            Record marks = new Record();
            Field key;
            if (request.TryGet(Tags[0], out key))
            {
                marks.Fields[Tags[0]] = key;
            }
            return Settle(request, marks);
        }

        private Record Settle(Record request, Record copy)
        {
            foreach (KeyValuePair<int, int> copied in CopiedTags.Where(c => request.Fields.ContainsKey(c.Value)))
            {
                copy.Fields[copied.Key] = request.Fields[copied.Value];
            }
            foreach (KeyValuePair<int, string> text in FixedTexts)
            {
                copy.Set(text.Key, LDSdkTag.TypeString, text.Value);
            }
            return copy;
        }
    }

    /// <summary>
    /// What the server fills in on a row that a request creates in a store ("fill" lines): a fixed
    /// text (<tag>:<text>), the row's own value of another tag (<tag>=<tag>), the value of a tag
    /// of the row of another store whose key equals the row's (<tag>=<store>.<tag>@<key tag>), or
    /// the number of rows of another store whose key equals the row's (<tag>#<store>@<key tag>;
    /// counted whenever the row is read). A key may be several tags joined by ',', each a tag of
    /// both stores or the row's tag and the other store's (<tag>/<tag>).
    /// </summary>
    internal sealed class Fill
    {
        public int Tag;
        public string Text;
        public int SourceTag;
        public string Store;
        /// <summary>The key: each pair a tag of the row and the tag of the other store's row that must equal it.</summary>
        public int[][] Keys;
        public bool Counts;

        private static readonly char[] Marks = { ':', '=', '#' };

        public static Fill Parse(string word, string path)
        {
            int mark = word.IndexOfAny(Marks);
            if (mark <= 0)
            {
                throw new InvalidDataException(path + ": not a fill: " + word);
            }
            Fill fill = new Fill { Tag = FunctionTable.ParseTag(word.Substring(0, mark), path) };
            string rest = word.Substring(mark + 1);
            if (word[mark] == ':')
            {
                fill.Text = rest;
                return fill;
            }
            int at = rest.LastIndexOf('@');
            if (word[mark] == '#' || at > 0)
            {
                if (at <= 0)
                {
                    throw new InvalidDataException(path + ": no key tag: " + word);
                }
                fill.Keys = rest.Substring(at + 1).Split(',').Select(k => k.Split('/').Select(t => FunctionTable.ParseTag(t, path)).ToArray()).Select(k => new[] { k[0], k[k.Length - 1] }).ToArray();
                rest = rest.Substring(0, at);
                fill.Counts = word[mark] == '#';
                int dot = rest.LastIndexOf('.');
                fill.Store = fill.Counts || dot < 0 ? rest : rest.Substring(0, dot);
                if (fill.Counts)
                {
                    return fill;
                }
                rest = dot < 0 ? "" : rest.Substring(dot + 1);
            }
            fill.SourceTag = FunctionTable.ParseTag(rest, path);
            return fill;
        }

        /// <summary>Whether the other store's row has the row's key (never where the row's key is empty or 0).</summary>
        public bool Joins(Record row, Record other)
        {
            return Keys.All(k => !RowStore.IsEmpty(row, k[0]) && other.ToText(k[1]) == row.ToText(k[0]));
        }
    }

    internal sealed class FunctionTable
    {
        private readonly Dictionary<string, FunctionEntry> entries = new Dictionary<string, FunctionEntry>(StringComparer.OrdinalIgnoreCase);

        public readonly HashSet<int> CommonTags = new HashSet<int>();

        /// <summary>"fill" lines: what a row created in the store takes (store "*": every store).</summary>
        public readonly Dictionary<string, List<Fill>> Fills = new Dictionary<string, List<Fill>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>"publish" lines: a store's topic and, where given, the topic of its rows at registration.</summary>
        public readonly Dictionary<string, string[]> Topics = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private static readonly char[] SettingMarks = { '=', ':' };

        public static FunctionTable Load(string path)
        {
            FunctionTable table = new FunctionTable();
            foreach (string[] words in ReadLines(path))
            {
                if (words[0] == "common")
                {
                    foreach (string word in words.Skip(1))
                    {
                        table.CommonTags.Add(ParseTag(word, path));
                    }
                    continue;
                }
                if (words[0] == "fill")
                {
                    Require(new FunctionEntry { FunctionId = words[0] }, words.Length >= 3, path);
                    List<Fill> fills;
                    if (!table.Fills.TryGetValue(words[1], out fills))
                    {
                        fills = new List<Fill>();
                        table.Fills[words[1]] = fills;
                    }
                    fills.AddRange(words.Skip(2).Select(w => Fill.Parse(w, path)));
                    continue;
                }
                if (words[0] == "publish")
                {
                    Require(new FunctionEntry { FunctionId = words[0] }, words.Length == 3 || words.Length == 4, path);
                    table.Topics[words[1]] = words.Skip(2).ToArray();
                    continue;
                }
                if (words.Length < 2)
                {
                    throw new InvalidDataException(path + ": no kind for " + words[0]);
                }
                FunctionEntry entry = new FunctionEntry { FunctionId = words[0], Kind = words[1].ToLowerInvariant() };
                switch (entry.Kind)
                {
                    case "login":
                        entry.Tags = words.Skip(2).Select(w => ParseTag(w, path)).ToArray();
                        Require(entry, entry.Tags.Length == 2, path);
                        break;
                    case "time":
                        entry.Tags = words.Skip(2).Select(w => ParseTag(w, path)).ToArray();
                        Require(entry, entry.Tags.Length == 1, path);
                        break;
                    case "split":
                        Require(entry, words.Length >= 6, path);
                        entry.Store = words[2];
                        entry.Tags = words.Skip(3).Take(2).Select(w => ParseTag(w, path)).ToArray();
                        entry.Lists = words.Skip(5).Select(w => w.Split(':').Select(t => ParseTag(t, path)).ToArray()).ToArray();
                        Require(entry, entry.Lists.All(pair => pair.Length == 2), path);
                        break;
                    case "query":
                    case "create":
                    case "modify":
                    case "mark":
                    case "delete":
                    case "limit":
                    case "history":
                    case "today":
                        Require(entry, words.Length >= 3, path);
                        entry.Store = words[2];
                        foreach (string word in words.Skip(3).Where(w => w.IndexOfAny(SettingMarks) > 0))
                        {
                            Require(entry, entry.Kind == "modify" || entry.Kind == "mark", path);
                            int mark = word.IndexOfAny(SettingMarks);
                            int tag = ParseTag(word.Substring(0, mark), path);
                            if (word[mark] == '=')
                            {
                                entry.CopiedTags[tag] = ParseTag(word.Substring(mark + 1), path);
                            }
                            else
                            {
                                entry.FixedTexts[tag] = word.Substring(mark + 1);
                            }
                        }
                        entry.Tags = words.Skip(3).Where(w => w.IndexOfAny(SettingMarks) <= 0).Select(w => ParseTag(w, path)).ToArray();
                        Require(entry, entry.Kind == "query" ? entry.Tags.Length == 0
                            : entry.Kind == "create" ? entry.Tags.Length <= 1
                            : entry.Kind == "limit" ? entry.Tags.Length == 2
                            : entry.Kind == "history" ? entry.Tags.Length == 3 : entry.Tags.Length == 1, path);
                        break;
                    default:
                        throw new InvalidDataException(path + ": unknown kind " + words[1]);
                }
                table.entries[entry.FunctionId] = entry;
            }
            return table;
        }

        public FunctionEntry Find(string functionId)
        {
            FunctionEntry entry;
            return functionId != null && entries.TryGetValue(functionId, out entry) ? entry : null;
        }

        /// <summary>
        /// The non-empty, non-comment lines of a data file, split at white space.
        /// </summary>
        public static IEnumerable<string[]> ReadLines(string path)
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length > 0 && !line.StartsWith("#"))
                {
                    yield return line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
        }

        internal static int ParseTag(string word, string path)
        {
            int tag;
            if (!int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out tag))
            {
                throw new InvalidDataException(path + ": not a tag: " + word);
            }
            return tag;
        }

        private static void Require(FunctionEntry entry, bool ok, string path)
        {
            if (!ok)
            {
                throw new InvalidDataException(path + ": wrong arguments for " + entry.FunctionId + " " + entry.Kind);
            }
        }
    }
}
