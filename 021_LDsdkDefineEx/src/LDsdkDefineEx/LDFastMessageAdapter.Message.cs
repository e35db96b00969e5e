namespace LDsdkDefineEx;

/// <summary>
/// A message: a header record (MelviZo.LDSdkTag.LDTAG_* tags: function id, packet id, packet
/// type, error no and info) and a business body record. The record getters and setters that the
/// message inherits work on the body. The message lives until FreeMsg.
/// </summary>
public partial class LDFastMessageAdapter
{
    /// <summary>
    /// An empty adapter, to be filled by a receive; a setter called on it first makes a message.
    /// </summary>
    public LDFastMessageAdapter()
    {
    }

    /// <summary>
    /// A new message for a function id, e.g. ("pubL.3.303", 0); packetType is
    /// MelviZo.LDSdkTag.REQUEST (0) or ANSWER (1).
    /// </summary>
    public LDFastMessageAdapter(string funcId, int packetType)
    {
        Attach(new LDsdk.FastMessage(funcId, packetType));
    }

    internal LDFastMessageAdapter(LDsdk.FastMessage message)
    {
        Attach(message);
    }

    internal unsafe LDsdk.FastMessage Message
    {
        get { return FastMessage == null ? null : FastMessage->Target; }
    }

    /// <summary>
    /// Points this adapter at another message, freeing the one it held.
    /// </summary>
    internal unsafe void Attach(LDsdk.FastMessage message)
    {
        if (Message != message)
        {
            FreeMsg();
        }
        FastMessage = (IFastMessage*)message.Block;
        Record = (IRecord*)message.Body.Block;
    }

    internal override LDsdk.Record Writable()
    {
        if (Message == null)
        {
            Attach(new LDsdk.FastMessage("", MelviZo.LDSdkTag.REQUEST));
        }
        return base.Writable();
    }

    public LDRecordAdapter GetBizBodyRecord()
    {
        LDsdk.FastMessage message = Message;
        return message == null ? null : new LDRecordAdapter(message.Body);
    }

    public LDRecordAdapter GetHeadRecord()
    {
        LDsdk.FastMessage message = Message;
        return message == null ? null : new LDRecordAdapter(message.Head);
    }

    /// <summary>
    /// Frees the native message with its records and groups; adapters taken from it are dead
    /// afterwards. Calling it twice, or on an empty adapter, does nothing.
    /// </summary>
    public unsafe void FreeMsg()
    {
        LDsdk.FastMessage message = Message;
        FastMessage = null;
        Record = null;
        message?.Free();
    }
}
