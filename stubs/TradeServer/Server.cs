// Stand-in for the trading server (not available here): answers TelreVik's requests, written from its callers.
// Listens on 127.0.0.1, reads the client's frames (the same LDsdk wire code as the client), answers
// each request by its function id from the handler table, with the request's packet id.
// Publishes a row that a request creates, changes, marks or drops in a store on the store's topic to the
// connections registered for it (the "publish" lines of functions.txt), a dropped one with is_delete 1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using LDsdk;
using MelviZo;

namespace TradeServer
{
    public sealed class Server
    {
        /// <summary>Body tag of the error number of a reply (0 is success).</summary>
        public const int ErrorNoTag = 1359;
        /// <summary>Body tag of the error text of a reply.</summary>
        public const int ErrorInfoTag = 1365;
        /// <summary>Tag of is_delete, set to 1 on a dropped row as it is published.</summary>
        public const int IsDeleteTag = 2040193961;

        private readonly FunctionTable table;
        private readonly Dictionary<string, string> operators = new Dictionary<string, string>();
        private readonly RowStore store;
        /// <summary>The connections, each with its registrations: topic, filters (null: every row).</summary>
        private readonly Dictionary<TcpClient, Dictionary<string, Group>> clients = new Dictionary<TcpClient, Dictionary<string, Group>>();
        private TcpListener listener;

        /// <summary>
        /// Reads functions.txt, operators.txt and the seed rows (data/*.txt) from the folder of
        /// TradeServer.exe.
        /// </summary>
        public Server() : this(DefaultDirectory())
        {
        }

        public Server(string dataDirectory)
        {
            table = FunctionTable.Load(Path.Combine(dataDirectory, "functions.txt"));
            store = new RowStore(table.Fills);
            foreach (string[] words in FunctionTable.ReadLines(Path.Combine(dataDirectory, "operators.txt")))
            {
                operators[words[0]] = words.Length > 1 ? words[1] : "";
            }
            string seedDirectory = Path.Combine(dataDirectory, "data");
            if (Directory.Exists(seedDirectory))
            {
                foreach (string path in Directory.GetFiles(seedDirectory, "*.txt"))
                {
                    Seed(Path.GetFileNameWithoutExtension(path), path);
                }
            }
        }

        /// <summary>
        /// The rows of a store at start: the first line lists the tags, each further line one
        /// row's values (as text) in that order.
        /// A line "tags ..." lists the tags of the rows after it in place of the first line's.
        /// </summary>
        private void Seed(string storeName, string path)
        {
            int[] tags = null;
            foreach (string[] words in FunctionTable.ReadLines(path))
            {
                if (words[0] == "tags")
                {
                    tags = words.Skip(1).Select(w => int.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    continue;
                }
                if (tags == null)
                {
                    tags = words.Select(w => int.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    continue;
                }
                if (words.Length != tags.Length)
                {
                    throw new InvalidDataException(path + ": " + tags.Length + " values expected: " + string.Join(" ", words));
                }
                Record row = new Record();
                for (int i = 0; i < tags.Length; i++)
                {
                    row.Set(tags[i], LDSdkTag.TypeString, words[i]);
                }
                store.Add(storeName, row);
            }
        }

        /// <summary>
        /// The port listened on (the one chosen by the system when Start was given 0).
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// The [trade] port of the site configuration (config.ini beside TradeServer.exe).
        /// </summary>
        public static int ConfiguredPort()
        {
            SiteConfig config = SiteConfig.Load(Path.Combine(DefaultDirectory(), "config.ini"));
            List<KeyValuePair<string, int>> servers = config == null ? null : config.GetServers("trade");
            return servers == null || servers.Count == 0 ? 0 : servers[0].Value;
        }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "TradeServer accept" }.Start(listener);
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
            lock (clients)
            {
                foreach (TcpClient client in clients.Keys)
                {
                    client.Close();
                }
                clients.Clear();
            }
        }

        private void AcceptLoop(object state)
        {
            TcpListener own = (TcpListener)state;
            try
            {
                while (true)
                {
                    TcpClient client = own.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (clients)
                    {
                        clients.Add(client, new Dictionary<string, Group>());
                    }
                    new Thread(Serve) { IsBackground = true, Name = "TradeServer client" }.Start(client);
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
                // Stop closed the listener.
            }
        }

        private void Serve(object state)
        {
            TcpClient client = (TcpClient)state;
            try
            {
                NetworkStream stream = client.GetStream();
                FastMessage request;
                while ((request = WireCodec.ReadFrame(stream)) != null)
                {
                    if (request.Head.ToText(LDSdkTag.LDTAG_TOPIC_NAME).Length > 0)
                    {
                        Register(client, request);
                    }
                    else
                    {
                        Send(client, Answer(request));
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
                // The client went away, or Stop closed it.
            }
            finally
            {
                lock (clients)
                {
                    clients.Remove(client);
                }
                client.Close();
            }
        }

        private FastMessage Answer(FastMessage request)
        {
            FastMessage reply = new FastMessage(request.FunctionId, LDSdkTag.ANSWER) { PacketId = request.PacketId };
            FunctionEntry entry = table.Find(request.FunctionId);
            if (entry == null)
            {
                return Result(reply, -1, "功能号[" + request.FunctionId + "]未在服务端配置");
            }
            Record body = request.Body;
            switch (entry.Kind)
            {
                case "login":
                    string account = body.ToText(entry.Tags[0]);
                    string password;
                    if (!operators.TryGetValue(account, out password))
                    {
                        return Result(reply, 1, "操作员[" + account + "]不存在");
                    }
                    if (password != body.ToText(entry.Tags[1]))
                    {
                        return Result(reply, 2, "操作员的密码与输入的密码不符");
                    }
                    reply.Body.Fields[entry.Tags[0]] = body.Fields[entry.Tags[0]];
                    break;
                case "query":
                    Group rows = reply.Body.AddGroup(LDSdkTag.LDTAG_NO_RESULTSET);
                    rows.Records.AddRange(store.Query(entry.Store, body, table.CommonTags));
                    break;
                case "limit":
                    double value = ToNumber(body.ToText(entry.Tags[0]));
                    Group hits = reply.Body.AddGroup(LDSdkTag.LDTAG_NO_RESULTSET);
                    hits.Records.AddRange(store.Query(entry.Store, body, table.CommonTags).Where(row => value > ToNumber(row.ToText(entry.Tags[1]))));
                    break;
                case "history":
                case "today":
                    int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"), CultureInfo.InvariantCulture);
                    double from = entry.Kind == "today" ? today : ToNumber(body.ToText(entry.Tags[1]));
                    double to = entry.Kind == "today" ? today : ToNumber(body.ToText(entry.Tags[2]));
                    Group dated = reply.Body.AddGroup(LDSdkTag.LDTAG_NO_RESULTSET);
                    dated.Records.AddRange(store.Query(entry.Store, body, table.CommonTags).Where(row =>
                    {
                        string text = row.ToText(entry.Tags[0]);
                        double date = text.Length == 0 ? today : ToNumber(text);
                        return date >= from && date <= to;
                    }));
                    break;
                case "time":
                    reply.Body.Set(entry.Tags[0], LDSdkTag.TypeInt32, int.Parse(DateTime.Now.ToString("HHmmss"), CultureInfo.InvariantCulture));
                    break;
                case "split":
                    string[][] lists = entry.Lists.Select(pair => body.ToText(pair[0]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                    List<Record> created = new List<Record>();
                    for (int i = 0; i < lists.Max(list => list.Length); i++)
                    {
                        Record row = body.Clone();
                        for (int j = 0; j < lists.Length; j++)
                        {
                            row.Fields.Remove(entry.Lists[j][0]);
                            if (i < lists[j].Length)
                            {
                                row.Set(entry.Lists[j][1], LDSdkTag.TypeString, lists[j][i]);
                            }
                        }
                        created.Add(store.Create(entry.Store, row, table.CommonTags, entry.Tags[0]));
                    }
                    if (entry.Tags[1] > 0)
                    {
                        reply.Body.Set(entry.Tags[1], LDSdkTag.TypeString, string.Join(";", created.Select(row => row.ToText(entry.Tags[0]))));
                    }
                    Publish(entry.Store, created);
                    break;
                case "create":
                    reply.Body = store.Create(entry.Store, body, table.CommonTags, entry.Tags.Length > 0 ? entry.Tags[0] : 0);
                    Publish(entry.Store, new[] { reply.Body });
                    break;
                case "modify":
                    List<Record> changed = store.Modify(entry.Store, entry.WithSettings(body), table.CommonTags, entry.Tags[0]);
                    if (changed.Count == 0)
                    {
                        return Result(reply, 3, "记录不存在");
                    }
                    reply.Body = changed[0];
                    Publish(entry.Store, changed);
                    break;
                case "mark":
                    List<Record> marked = store.Modify(entry.Store, entry.Marks(body), table.CommonTags, entry.Tags[0]);
                    if (marked.Count == 0)
                    {
                        return Result(reply, 3, "记录不存在");
                    }
                    Publish(entry.Store, marked);
                    break;
                case "delete":
                    List<Record> dropped = store.Delete(entry.Store, body, entry.Tags[0]);
                    if (dropped.Count == 0)
                    {
                        return Result(reply, 3, "记录不存在");
                    }
                    dropped.ForEach(row => row.Set(IsDeleteTag, LDSdkTag.TypeInt32, 1));
                    Publish(entry.Store, dropped);
                    break;
            }
            return Result(reply, 0, "");
        }

        /// <summary>
        /// A registration (a frame whose header carries the topic name), in place of the
        /// connection's earlier one of the topic: its filters are the records of the body's group
        /// LDTAG_NO_FILTERS. After the answer, the rows of the topic's store that it takes go to
        /// it on the store's second topic, where its publish line names one (quote.init).
        /// </summary>
        private void Register(TcpClient client, FastMessage request)
        {
            string topic = request.Head.ToText(LDSdkTag.LDTAG_TOPIC_NAME);
            lock (clients)
            {
                clients[client][topic] = request.Body.GetGroup(LDSdkTag.LDTAG_NO_FILTERS);
            }
            Send(client, Result(new FastMessage(request.FunctionId, LDSdkTag.ANSWER) { PacketId = request.PacketId }, 0, ""));
            foreach (KeyValuePair<string, string[]> line in table.Topics.Where(t => t.Value[0] == topic && t.Value.Length > 1))
            {
                Publish(topic, line.Value[1], store.Query(line.Key, new Record(), table.CommonTags), client);
            }
        }

        private void Publish(string storeName, IEnumerable<Record> rows)
        {
            string[] topics;
            if (table.Topics.TryGetValue(storeName, out topics))
            {
                Publish(topics[0], topics[0], rows, null);
            }
        }

        /// <summary>
        /// Sends each row, as the body of a frame whose header carries the topic name publishedAs,
        /// to the connections registered for the topic (or to the one given) whose filters it
        /// meets: a filter's every field equal in the row.
        /// </summary>
        private void Publish(string topic, string publishedAs, IEnumerable<Record> rows, TcpClient only)
        {
            List<KeyValuePair<TcpClient, Group>> registered;
            lock (clients)
            {
                registered = clients.Where(c => (only == null || c.Key == only) && c.Value.ContainsKey(topic))
                    .Select(c => new KeyValuePair<TcpClient, Group>(c.Key, c.Value[topic])).ToList();
            }
            foreach (Record row in rows)
            {
                foreach (KeyValuePair<TcpClient, Group> r in registered)
                {
                    if (r.Value == null || r.Value.Records.Any(f => f.Fields.Keys.All(tag => f.ToText(tag) == row.ToText(tag))))
                    {
                        FastMessage message = new FastMessage("", LDSdkTag.ANSWER) { Body = row.Clone() };
                        message.Head.Set(LDSdkTag.LDTAG_TOPIC_NAME, LDSdkTag.TypeString, publishedAs);
                        try
                        {
                            Send(r.Key, message);
                        }
                        catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                        {
                            // That client went away; its own thread drops it.
                        }
                    }
                }
            }
        }

        /// <summary>One frame to the client (answers and publications come from several threads).</summary>
        private static void Send(TcpClient client, FastMessage message)
        {
            byte[] frame = WireCodec.Encode(message);
            lock (client)
            {
                client.GetStream().Write(frame, 0, frame.Length);
            }
        }

        private static double ToNumber(string text)
        {
            double number;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0;
        }

        /// <summary>
        /// Puts the error number (0: success) and text into the reply's header and body.
        /// </summary>
        private static FastMessage Result(FastMessage reply, int errorNo, string errorInfo)
        {
            reply.ErrorNo = errorNo;
            reply.ErrorInfo = errorInfo;
            reply.Body.Set(ErrorNoTag, LDSdkTag.TypeInt32, errorNo);
            reply.Body.Set(ErrorInfoTag, LDSdkTag.TypeString, errorInfo);
            return reply;
        }

        private static string DefaultDirectory()
        {
            Assembly assembly = typeof(Server).Assembly;
            try
            {
                return Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath);
            }
            catch (Exception)
            {
                return Path.GetDirectoryName(assembly.Location);
            }
        }
    }
}
