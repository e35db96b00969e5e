using System;

namespace LDsdkDefineEx;

/// <summary>
/// A connection to one kind of server of the site configuration ("trade", "hq", "futuhq"), taken
/// from the CConfigIAdapter that was last Init-ed. Results: 0 is success; -1 failed (no server
/// reachable or no configuration), -2 timed out, -3 not connected or connection lost.
/// Callbacks come on the connection's reader thread.
/// </summary>
public class CConnectionIAdapter : IDisposable
{
    private readonly string serverKind;
    private readonly LDsdk.Connection connection = new LDsdk.Connection();

    /// <summary>
    /// The reply to an AsyncSend: hSend is the value AsyncSend returned; result is 0 with the
    /// reply, or -2/-3 with a null message when it timed out or the connection was lost.
    /// </summary>
    public event RspOnReceivedEx OnReceivedEx;

    public event RspOnConnect OnConnect;

    public event RspOnClose OnClose;

    public event RspOnSent OnSent;

    /// <summary>
    /// A message the server published on a topic this connection registered for (the receiver
    /// frees it with FreeMsg).
    /// </summary>
    public event RspOnPublish OnPublish;

    /// <summary>The server has taken a registration (Register).</summary>
    public event RspOnRegister OnRegister;

    public CConnectionIAdapter(string serverKind)
    {
        this.serverKind = serverKind;
        connection.Connected = () => OnConnect?.Invoke();
        connection.Closed = msg => OnClose?.Invoke(msg);
        connection.Sent = hSend => OnSent?.Invoke(hSend);
        connection.Received = (hSend, reply, result) =>
            OnReceivedEx?.Invoke(hSend, reply == null ? null : new LDFastMessageAdapter(reply), result);
        connection.Published = (topic, message) => OnPublish?.Invoke(topic, new LDFastMessageAdapter(message));
        connection.Registered = () => OnRegister?.Invoke();
    }

    public ConnectionStatus Status
    {
        get { return connection.Status; }
    }

    /// <summary>
    /// Names this client (sent as the sender of every packet). 0.
    /// </summary>
    public int Create(string name)
    {
        connection.Name = name ?? "";
        return LDsdk.Connection.Ok;
    }

    public int Connect(int timeoutMs)
    {
        LDsdk.SiteConfig config = LDsdk.SiteConfig.Current;
        if (config == null)
        {
            return LDsdk.Connection.Failed;
        }
        return connection.Connect(config, config.GetServers(serverKind), timeoutMs);
    }

    /// <summary>
    /// Sends the message as function funcId and waits for the reply. On 0, msgReceive holds the
    /// reply (a new adapter when it was null; otherwise the given adapter, its old message freed);
    /// the caller frees it with FreeMsg. The server's error no and info are in the reply's header
    /// (LDTAG_ERRORNO, LDTAG_ERRORINFO) and body (1359, 1365).
    /// </summary>
    public int SendAndReceive(string funcId, LDFastMessageAdapter msgSend, ref LDFastMessageAdapter msgReceive, int timeoutMs)
    {
        LDsdk.FastMessage request = Prepare(funcId, msgSend);
        LDsdk.FastMessage reply;
        int result = connection.SendAndReceive(request, timeoutMs, out reply);
        if (result == LDsdk.Connection.Ok)
        {
            if (msgReceive == null)
            {
                msgReceive = new LDFastMessageAdapter(reply);
            }
            else
            {
                msgReceive.Attach(reply);
            }
        }
        return result;
    }

    /// <summary>
    /// Sends the message as function funcId without waiting: returns the send handle (> 0) that
    /// OnSent and OnReceivedEx report, or a negative result. timeoutMs 0 waits for ever.
    /// </summary>
    public int AsyncSend(string funcId, LDFastMessageAdapter msgSend, int timeoutMs)
    {
        return connection.SendAsync(Prepare(funcId, msgSend), timeoutMs);
    }

    /// <summary>
    /// Registers for the topic, in place of an earlier registration of it: the server then
    /// publishes on it the records that meet one of the filters, the records of the group
    /// LDTAG_NO_FILTERS of filters' body (each of a filter's fields equal in the record), or every
    /// record without filters. 0, or a negative result when nothing could be sent.
    /// </summary>
    public int Register(string topicName, LDFastMessageAdapter filters = null)
    {
        return connection.Register(topicName, filters == null ? new LDsdk.FastMessage("", MelviZo.LDSdkTag.REQUEST) : Prepare("", filters));
    }

    public void Close()
    {
        connection.Close();
    }

    public void Dispose()
    {
        Close();
    }

    private static LDsdk.FastMessage Prepare(string funcId, LDFastMessageAdapter msgSend)
    {
        if (msgSend == null)
        {
            throw new ArgumentNullException(nameof(msgSend));
        }
        msgSend.Writable();
        LDsdk.FastMessage request = msgSend.Message;
        request.FunctionId = funcId;
        return request;
    }
}
