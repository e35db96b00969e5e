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
        /// login: operator tag, password tag; create: id tag (optional); modify/delete: key tag;
        /// limit: value tag, limit tag; time: the tag of the time; split: id tag, ids tag.
        /// </summary>
        public int[] Tags;
        /// <summary>
        /// split: each list tag of the request with the row tag that takes its entries.
        /// </summary>
        public int[][] Lists;
        /// modify: the row tags that take the value of another request tag too
        /// (<tag>=<request tag>), and those that take a fixed text (<tag>:<text>).
        /// </summary>
        public readonly Dictionary<int, int> CopiedTags = new Dictionary<int, int>();
        public readonly Dictionary<int, string> FixedTexts = new Dictionary<int, string>();

        /// <summary>
        /// The request with the values that the modify sets added, as the rows are to take them.
        /// </summary>
        public Record WithSettings(Record request)
        {
            Record copy = request.Clone();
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

    internal sealed class FunctionTable
    {
        private readonly Dictionary<string, FunctionEntry> entries = new Dictionary<string, FunctionEntry>(StringComparer.OrdinalIgnoreCase);

        public readonly HashSet<int> CommonTags = new HashSet<int>();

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
                    case "delete":
                    case "limit":
                        Require(entry, words.Length >= 3, path);
                        entry.Store = words[2];
                        foreach (string word in words.Skip(3).Where(w => w.IndexOfAny(SettingMarks) > 0))
                        {
                            Require(entry, entry.Kind == "modify", path);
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
                            : entry.Kind == "limit" ? entry.Tags.Length == 2 : entry.Tags.Length == 1, path);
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

        private static int ParseTag(string word, string path)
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
