using System;

namespace LDsdkDefineEx;

/// <summary>
/// A group is a list of records (the rows of a result set) under one tag of a record.
/// </summary>
public partial class LDGroupAdapter
{
    public LDGroupAdapter()
    {
    }

    internal unsafe LDGroupAdapter(LDsdk.Group group)
    {
        ld = (IGroup*)group.Block;
    }

    internal unsafe LDsdk.Group Data
    {
        get { return ld == null ? null : ld->Target; }
    }

    public int GetRecordCount()
    {
        return Data?.Records.Count ?? 0;
    }

    /// <summary>
    /// The record at the index (0-based), or null when the index is out of range.
    /// </summary>
    public LDRecordAdapter GetRecord(int index)
    {
        LDsdk.Group data = Data;
        if (data == null || index < 0 || index >= data.Records.Count)
        {
            return null;
        }
        return new LDRecordAdapter(data.Records[index]);
    }

    /// <summary>
    /// Appends a new, empty record and returns it.
    /// </summary>
    public LDRecordAdapter AddRecord()
    {
        LDsdk.Group data = Data;
        if (data == null)
        {
            throw new InvalidOperationException("The adapter holds no group.");
        }
        return new LDRecordAdapter(data.Add());
    }
}
