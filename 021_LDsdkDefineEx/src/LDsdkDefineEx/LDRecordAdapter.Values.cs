using System;
using MelviZo;

namespace LDsdkDefineEx;

/// <summary>
/// Tag-based access to the fields of a native record. A getter converts whatever type the field
/// holds (a number read as text gives its digits, text read as a number is parsed) and gives 0,
/// "" or null for a missing tag; a setter stores the value with its own type.
/// </summary>
public partial class LDRecordAdapter
{
    public LDRecordAdapter()
    {
    }

    internal unsafe LDRecordAdapter(LDsdk.Record record)
    {
        Record = (IRecord*)record.Block;
    }

    internal unsafe LDsdk.Record Data
    {
        get { return Record == null ? null : Record->Target; }
    }

    internal virtual LDsdk.Record Writable()
    {
        LDsdk.Record data = Data;
        if (data == null)
        {
            throw new InvalidOperationException("The adapter holds no record.");
        }
        return data;
    }

    public sbyte GetInt8(int tag)
    {
        return unchecked((sbyte)(Data?.ToInt64(tag) ?? 0));
    }

    public byte GetUInt8(int tag)
    {
        return unchecked((byte)(Data?.ToUInt64(tag) ?? 0));
    }

    public short GetInt16(int tag)
    {
        return unchecked((short)(Data?.ToInt64(tag) ?? 0));
    }

    public ushort GetUInt16(int tag)
    {
        return unchecked((ushort)(Data?.ToUInt64(tag) ?? 0));
    }

    public int GetInt32(int tag)
    {
        return unchecked((int)(Data?.ToInt64(tag) ?? 0));
    }

    public uint GetUInt32(int tag)
    {
        return unchecked((uint)(Data?.ToUInt64(tag) ?? 0));
    }

    public long GetInt64(int tag)
    {
        return Data?.ToInt64(tag) ?? 0;
    }

    public ulong GetUInt64(int tag)
    {
        return Data?.ToUInt64(tag) ?? 0;
    }

    public double GetDouble(int tag)
    {
        return Data?.ToDouble(tag) ?? 0;
    }

    public string GetString(int tag)
    {
        return Data?.ToText(tag) ?? "";
    }

    public byte[] GetRawData(int tag)
    {
        return Data?.ToRawData(tag);
    }

    public void SetInt8(int tag, sbyte value)
    {
        Writable().Set(tag, LDSdkTag.TypeInt8, value);
    }

    public void SetUInt8(int tag, byte value)
    {
        Writable().Set(tag, LDSdkTag.TypeuInt8, value);
    }

    public void SetInt16(int tag, short value)
    {
        Writable().Set(tag, LDSdkTag.TypeInt16, value);
    }

    public void SetUInt16(int tag, ushort value)
    {
        Writable().Set(tag, LDSdkTag.TypeuInt16, value);
    }

    public void SetInt32(int tag, int value)
    {
        Writable().Set(tag, LDSdkTag.TypeInt32, value);
    }

    public void SetUInt32(int tag, uint value)
    {
        Writable().Set(tag, LDSdkTag.TypeuInt32, value);
    }

    public void SetInt64(int tag, long value)
    {
        Writable().Set(tag, LDSdkTag.TypeInt64, value);
    }

    public void SetUInt64(int tag, ulong value)
    {
        Writable().Set(tag, LDSdkTag.TypeuInt64, value);
    }

    public void SetDouble(int tag, double value)
    {
        Writable().Set(tag, LDSdkTag.TypeDouble, value);
    }

    public void SetString(int tag, string value)
    {
        Writable().Set(tag, LDSdkTag.TypeString, value ?? "");
    }

    public void SetRawData(int tag, byte[] value)
    {
        Writable().Set(tag, LDSdkTag.TypeRawData, value == null ? new byte[0] : (byte[])value.Clone());
    }

    /// <summary>
    /// The group (list of records) under the tag, or null when the record has none.
    /// </summary>
    public LDGroupAdapter GetGroup(int tag)
    {
        LDsdk.Group group = Data?.GetGroup(tag);
        return group == null ? null : new LDGroupAdapter(group);
    }

    /// <summary>
    /// Puts a new, empty group under the tag (replacing any earlier one) and returns it.
    /// </summary>
    public LDGroupAdapter AddGroup(int tag)
    {
        return new LDGroupAdapter(Writable().AddGroup(tag));
    }
}
