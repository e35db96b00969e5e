using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WELVAVEX.Client.Commom
{
    /// <summary>
    /// An ini file: "[section]" lines, "key=value" lines below them, ";" or "#" comment lines.
    /// Sections and keys are matched without regard to case. Every call reads the file again, and
    /// every write rewrites it, keeping the other lines (comments included) as they were.
    /// </summary>
    public partial class IniFileHelp
    {
        private readonly string path;

        public IniFileHelp(string path)
        {
            this.path = path;
        }

        public int GetInt32(string section, string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(section, key, null), out value) ? value : defaultValue;
        }

        /// <summary>
        /// The keys and values of a section in file order; empty when the file or section is missing.
        /// </summary>
        public List<KeyValuePair<string, string>> GetSectionValuesAsList(string section)
        {
            var result = new List<KeyValuePair<string, string>>();
            List<string> lines = ReadLines();
            int start = FindSection(lines, section);
            if (start < 0)
            {
                return result;
            }
            for (int i = start + 1; i < lines.Count && !IsSectionLine(lines[i]); i++)
            {
                string key, value;
                if (ParseKeyValue(lines[i], out key, out value))
                {
                    result.Add(new KeyValuePair<string, string>(key, value));
                }
            }
            return result;
        }

        /// <summary>
        /// The names of the sections in file order; empty when the file is missing.
        /// </summary>
        public List<string> GetSectionNames()
        {
            var result = new List<string>();
            foreach (string line in ReadLines())
            {
                if (IsSectionLine(line))
                {
                    result.Add(SectionName(line));
                }
            }
            return result;
        }

        public string GetString(string section, string key, string defaultValue)
        {
            foreach (var pair in GetSectionValuesAsList(section))
            {
                if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Sets key to value in section, adding the key at the end of the section and the section
        /// at the end of the file when they are missing.
        /// </summary>
        public void WriteValue(string section, string key, object value)
        {
            string text = key + "=" + Convert.ToString(value);
            List<string> lines = ReadLines();
            int start = FindSection(lines, section);
            if (start < 0)
            {
                if (lines.Count > 0 && lines[lines.Count - 1].Trim().Length > 0)
                {
                    lines.Add("");
                }
                lines.Add("[" + section + "]");
                lines.Add(text);
                WriteLines(lines);
                return;
            }
            int insertAt = start + 1;
            for (int i = start + 1; i < lines.Count && !IsSectionLine(lines[i]); i++)
            {
                string lineKey, lineValue;
                if (ParseKeyValue(lines[i], out lineKey, out lineValue))
                {
                    if (string.Equals(lineKey, key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = text;
                        WriteLines(lines);
                        return;
                    }
                    insertAt = i + 1;
                }
            }
            lines.Insert(insertAt, text);
            WriteLines(lines);
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(path))
            {
                return new List<string>();
            }
            return new List<string>(File.ReadAllLines(path, Encoding.UTF8));
        }

        private void WriteLines(List<string> lines)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }

        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (IsSectionLine(lines[i]) && string.Equals(SectionName(lines[i]), section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static bool IsSectionLine(string line)
        {
            string t = line.Trim();
            return t.StartsWith("[") && t.EndsWith("]");
        }

        private static string SectionName(string line)
        {
            string t = line.Trim();
            return t.Substring(1, t.Length - 2).Trim();
        }

        private static bool ParseKeyValue(string line, out string key, out string value)
        {
            key = null;
            value = null;
            string t = line.Trim();
            int eq = t.IndexOf('=');
            if (t.Length == 0 || t[0] == ';' || t[0] == '#' || eq <= 0)
            {
                return false;
            }
            key = t.Substring(0, eq).Trim();
            value = t.Substring(eq + 1).Trim();
            return true;
        }
    }
}
