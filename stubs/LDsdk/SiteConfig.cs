// Stand-in for the native LD SDK (not available here): only the members that TelreVik calls, written from its callers.
// The site configuration: an ini file with a section per server kind ([trade], [hq], [futuhq]),
// each with IP and port (';'-separated lists of the same length), plus numbered copies
// ([trade1] … with main=1 on the preferred one) that the client writes before loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace LDsdk
{
    internal sealed class SiteConfig
    {
        private static readonly object sync = new object();
        private static SiteConfig current;

        private readonly Dictionary<string, Dictionary<string, string>> sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Connection> connections = new List<Connection>();

        /// <summary>
        /// The configuration that new connections take their servers from (set by Init).
        /// </summary>
        internal static SiteConfig Current
        {
            get { lock (sync) { return current; } }
            set { lock (sync) { current = value; } }
        }

        internal string FilePath { get; private set; }

        /// <summary>
        /// Reads an ini file; a relative name is taken from the application base directory.
        /// </summary>
        internal static SiteConfig Load(string fileName)
        {
            string path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            SiteConfig config = new SiteConfig { FilePath = path };
            Dictionary<string, string> section = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!config.sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        config.sections[name] = section;
                    }
                    continue;
                }
                int eq = line.IndexOf('=');
                if (section != null && eq > 0)
                {
                    section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return config;
        }

        internal string GetString(string section, string key, string defaultValue)
        {
            Dictionary<string, string> values;
            string value;
            if (section != null && key != null && sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        internal int GetInt(string section, string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// The servers of one kind, in the order to try: the numbered sections ([trade1], …) with
        /// main=1 first, else the plain section ([trade]); in each, IP and port pair up by position.
        /// </summary>
        internal List<KeyValuePair<string, int>> GetServers(string kind)
        {
            List<string> names = sections.Keys
                .Where(n => n.Length > kind.Length && n.StartsWith(kind, StringComparison.OrdinalIgnoreCase)
                            && n.Substring(kind.Length).All(char.IsDigit))
                .OrderByDescending(n => GetInt(n, "main", 0) == 1)
                .ThenBy(n => int.Parse(n.Substring(kind.Length), CultureInfo.InvariantCulture))
                .ToList();
            if (names.Count == 0 && sections.ContainsKey(kind))
            {
                names.Add(kind);
            }
            List<KeyValuePair<string, int>> servers = new List<KeyValuePair<string, int>>();
            foreach (string name in names)
            {
                string[] ips = GetString(name, "IP", "").Split(';');
                string[] ports = GetString(name, "port", "").Split(';');
                for (int i = 0; i < ips.Length; i++)
                {
                    int port;
                    string ip = ips[i].Trim();
                    if (ip.Length > 0 && i < ports.Length && int.TryParse(ports[i].Trim(), out port))
                    {
                        servers.Add(new KeyValuePair<string, int>(ip, port));
                    }
                }
            }
            return servers;
        }

        internal void Track(Connection connection)
        {
            lock (connections)
            {
                connections.Add(connection);
            }
        }

        internal void Untrack(Connection connection)
        {
            lock (connections)
            {
                connections.Remove(connection);
            }
        }

        /// <summary>
        /// Closes every connection opened on this configuration.
        /// </summary>
        internal void CloseConnections()
        {
            List<Connection> open;
            lock (connections)
            {
                open = connections.ToList();
            }
            foreach (Connection connection in open)
            {
                connection.Close();
            }
        }
    }
}
