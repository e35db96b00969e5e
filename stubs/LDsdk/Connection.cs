// Stand-in for the native LD SDK (not available here): only the members that TelreVik calls, written from its callers.
// The connection object: a plain TCP channel carrying WireCodec frames. Requests get a packet id;
// replies are matched to their request by it, synchronously (SendAndReceive) or through the
// Received callback (SendAsync). A closed or broken socket fails every open request and raises Closed.
// The callbacks come on the reader thread; a callback that sends and waits (SendAndReceive) hands
// the reading on to a new reader thread, which takes the reply, and its own thread reads no more.
// Register sends a frame whose header carries a topic name (LDTAG_TOPIC_NAME); its answer raises
// Registered. A frame from the server whose header carries a topic name is published on that
// topic: Published.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using LDsdkDefineEx;
using MelviZo;

namespace LDsdk
{
    internal sealed class Connection
    {
        internal const int Ok = 0;
        internal const int Failed = -1;
        internal const int TimedOut = -2;
        internal const int Disconnected = -3;

        private sealed class Pending
        {
            public bool Async;
            public bool Register;
            public ManualResetEventSlim Done;
            public Timer Timer;
            public FastMessage Reply;
            public int Result;
        }

        private readonly object sync = new object();
        private readonly object writeLock = new object();
        private readonly ConcurrentDictionary<int, Pending> pending = new ConcurrentDictionary<int, Pending>();
        private TcpClient client;
        private NetworkStream stream;
        private SiteConfig config;
        private int nextPacketId;
        private volatile Thread reader;

        internal string Name = "";
        internal ConnectionStatus Status = ConnectionStatus.Disconnected;
        internal Action Connected;
        internal Action<string> Closed;
        internal Action<int> Sent;
        internal Action<int, FastMessage, int> Received;
        internal Action<string, FastMessage> Published;
        internal Action Registered;

        /// <summary>
        /// Tries the servers in order until one accepts within the timeout.
        /// </summary>
        internal int Connect(SiteConfig siteConfig, IList<KeyValuePair<string, int>> servers, int timeoutMs)
        {
            lock (sync)
            {
                if (Status != ConnectionStatus.Disconnected)
                {
                    return Ok;
                }
                foreach (KeyValuePair<string, int> server in servers)
                {
                    TcpClient candidate = new TcpClient();
                    try
                    {
                        if (candidate.ConnectAsync(server.Key, server.Value).Wait(timeoutMs) && candidate.Connected)
                        {
                            candidate.NoDelay = true;
                            client = candidate;
                            stream = candidate.GetStream();
                            config = siteConfig;
                            Status = ConnectionStatus.Connected;
                            break;
                        }
                    }
                    catch (AggregateException)
                    {
                    }
                    catch (SocketException)
                    {
                    }
                    candidate.Close();
                }
                if (Status != ConnectionStatus.Connected)
                {
                    return Failed;
                }
            }
            config?.Track(this);
            StartReader(stream);
            Raise(() => Connected?.Invoke());
            return Ok;
        }

        internal int SendAndReceive(FastMessage request, int timeoutMs, out FastMessage reply)
        {
            reply = null;
            if (Thread.CurrentThread == reader)
            {
                // A callback waits here: the reply comes on the frames that this thread would read
                // only once the callback returns.
                StartReader(stream);
            }
            Pending p = new Pending { Done = new ManualResetEventSlim(false) };
            int id = Interlocked.Increment(ref nextPacketId);
            pending[id] = p;
            int result = Write(request, id);
            if (result != Ok)
            {
                pending.TryRemove(id, out p);
                return result;
            }
            if (!p.Done.Wait(timeoutMs > 0 ? timeoutMs : Timeout.Infinite))
            {
                pending.TryRemove(id, out p);
                return TimedOut;
            }
            reply = p.Reply;
            return p.Result;
        }

        /// <summary>
        /// Sends without waiting; the reply (or the failure) comes to Received with the returned
        /// packet id. Returns a negative code when nothing could be sent.
        /// </summary>
        internal int SendAsync(FastMessage request, int timeoutMs)
        {
            Pending p = new Pending { Async = true };
            int id = Interlocked.Increment(ref nextPacketId);
            pending[id] = p;
            if (timeoutMs > 0)
            {
                p.Timer = new Timer(_ => Complete(id, null, TimedOut), null, timeoutMs, Timeout.Infinite);
            }
            int result = Write(request, id);
            if (result != Ok)
            {
                if (pending.TryRemove(id, out p))
                {
                    p.Timer?.Dispose();
                }
                return result;
            }
            return id;
        }

        /// <summary>
        /// Registers for the topic with the request's body (its filters); Registered when the
        /// server has answered. Returns a negative code when nothing could be sent.
        /// </summary>
        internal int Register(string topicName, FastMessage request)
        {
            request.Head.Set(LDSdkTag.LDTAG_TOPIC_NAME, LDSdkTag.TypeString, topicName ?? "");
            Pending p = new Pending { Async = true, Register = true };
            int id = Interlocked.Increment(ref nextPacketId);
            pending[id] = p;
            int result = Write(request, id);
            if (result != Ok)
            {
                pending.TryRemove(id, out p);
            }
            return result;
        }

        internal void Close()
        {
            Drop("连接已关闭");
        }

        private int Write(FastMessage request, int id)
        {
            request.PacketId = id;
            request.PacketType = LDSdkTag.REQUEST;
            request.SenderId = Name;
            byte[] frame = WireCodec.Encode(request);
            NetworkStream s = stream;
            if (s == null || Status == ConnectionStatus.Disconnected)
            {
                return Disconnected;
            }
            try
            {
                lock (writeLock)
                {
                    s.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception ex)
            {
                Drop("发送失败：" + ex.Message);
                return Disconnected;
            }
            Raise(() => Sent?.Invoke(id));
            return Ok;
        }

        /// <summary>Starts the thread that reads the stream in place of the one that read it.</summary>
        private void StartReader(NetworkStream s)
        {
            if (s == null)
            {
                return;
            }
            Thread next = new Thread(ReadLoop) { IsBackground = true, Name = "LDsdk reader " + Name };
            reader = next;
            next.Start(s);
        }

        private void ReadLoop(object state)
        {
            NetworkStream s = (NetworkStream)state;
            string reason = "服务器关闭了连接";
            try
            {
                FastMessage message;
                while (Thread.CurrentThread == reader && (message = WireCodec.ReadFrame(s)) != null)
                {
                    string topic = message.Head.ToText(LDSdkTag.LDTAG_TOPIC_NAME);
                    if (topic.Length > 0)
                    {
                        Raise(() => Published?.Invoke(topic, message));
                    }
                    else
                    {
                        Complete(message.PacketId, message, Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                reason = "连接中断：" + ex.Message;
            }
            if (stream == s && Thread.CurrentThread == reader)
            {
                Drop(reason);
            }
        }

        private void Complete(int id, FastMessage reply, int result)
        {
            Pending p;
            if (!pending.TryRemove(id, out p))
            {
                return;
            }
            p.Timer?.Dispose();
            if (p.Register)
            {
                if (result == Ok)
                {
                    Raise(() => Registered?.Invoke());
                }
            }
            else if (p.Async)
            {
                Raise(() => Received?.Invoke(id, reply, result));
            }
            else
            {
                p.Reply = reply;
                p.Result = result;
                p.Done.Set();
            }
        }

        private void Drop(string reason)
        {
            lock (sync)
            {
                if (Status == ConnectionStatus.Disconnected)
                {
                    return;
                }
                Status = ConnectionStatus.Disconnected;
                stream = null;
                client.Close();
                client = null;
            }
            config?.Untrack(this);
            foreach (int id in pending.Keys)
            {
                Complete(id, null, Disconnected);
            }
            Raise(() => Closed?.Invoke(reason));
        }

        /// <summary>
        /// A throwing callback must not take the reader thread (and so the channel) down with it.
        /// </summary>
        private static void Raise(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                Trace.TraceError("LDsdk callback failed: " + ex);
            }
        }
    }
}
