// Stand-in for the trading server (not available here): answers TelreVik's requests, written from its callers.
// Listens on 127.0.0.1, reads the client's frames (the same LDsdk wire code as the client), answers
// each request by its function id from the handler table, with the request's packet id.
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

        private readonly FunctionTable table;
        private readonly Dictionary<string, string> operators = new Dictionary<string, string>();
        private readonly RowStore store = new RowStore();
        private readonly List<TcpClient> clients = new List<TcpClient>();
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
        /// </summary>
        private void Seed(string storeName, string path)
        {
            int[] tags = null;
            foreach (string[] words in FunctionTable.ReadLines(path))
            {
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
                foreach (TcpClient client in clients)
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
                        clients.Add(client);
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
                    byte[] frame = WireCodec.Encode(Answer(request));
                    stream.Write(frame, 0, frame.Length);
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
                case "create":
                    reply.Body = store.Create(entry.Store, body, table.CommonTags, entry.Tags.Length > 0 ? entry.Tags[0] : 0);
                    break;
                case "modify":
                    List<Record> changed = store.Modify(entry.Store, entry.WithSettings(body), table.CommonTags, entry.Tags[0]);
                    if (changed.Count == 0)
                    {
                        return Result(reply, 3, "记录不存在");
                    }
                    reply.Body = changed[0];
                    break;
                case "delete":
                    if (store.Delete(entry.Store, body, entry.Tags[0]) == 0)
                    {
                        return Result(reply, 3, "记录不存在");
                    }
                    break;
            }
            return Result(reply, 0, "");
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
