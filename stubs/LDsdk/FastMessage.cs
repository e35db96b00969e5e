// Stand-in for the native LD SDK (not available here): only the members that TelreVik calls, written from its callers.
// The data behind the native message, record and group: a message is a header record and a
// business body record; a record maps tags to typed values (the value types of MelviZo.LDSdkTag);
// a group (tag of type TypeSequence) is a list of records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MelviZo;

namespace LDsdk
{
    internal struct Field
    {
        public int Type;
        public object Value;

        public Field(int type, object value)
        {
            Type = type;
            Value = value;
        }
    }

    internal sealed class Record : NativeObject
    {
        internal readonly SortedDictionary<int, Field> Fields = new SortedDictionary<int, Field>();

        internal void Set(int tag, int type, object value)
        {
            Fields[tag] = new Field(type, value);
        }

        internal bool TryGet(int tag, out Field field)
        {
            return Fields.TryGetValue(tag, out field);
        }

        internal long ToInt64(int tag)
        {
            Field f;
            if (!TryGet(tag, out f) || f.Value == null)
            {
                return 0;
            }
            switch (f.Value)
            {
                case string s:
                    long l;
                    double d;
                    if (long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                    {
                        return l;
                    }
                    return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (long)d : 0;
                case double dv:
                    return (long)dv;
                case ulong ul:
                    return unchecked((long)ul);
                case byte[] _:
                case Group _:
                    return 0;
                default:
                    return Convert.ToInt64(f.Value, CultureInfo.InvariantCulture);
            }
        }

        internal ulong ToUInt64(int tag)
        {
            Field f;
            if (TryGet(tag, out f))
            {
                if (f.Value is ulong ul)
                {
                    return ul;
                }
                if (f.Value is string s && ulong.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ul))
                {
                    return ul;
                }
            }
            return unchecked((ulong)ToInt64(tag));
        }

        internal double ToDouble(int tag)
        {
            Field f;
            if (!TryGet(tag, out f) || f.Value == null)
            {
                return 0;
            }
            switch (f.Value)
            {
                case string s:
                    double d;
                    return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
                case byte[] _:
                case Group _:
                    return 0;
                default:
                    return Convert.ToDouble(f.Value, CultureInfo.InvariantCulture);
            }
        }

        internal string ToText(int tag)
        {
            Field f;
            if (!TryGet(tag, out f) || f.Value == null)
            {
                return "";
            }
            switch (f.Value)
            {
                case string s:
                    return s;
                case double d:
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case byte[] b:
                    return Encoding.UTF8.GetString(b);
                case Group _:
                    return "";
                default:
                    return Convert.ToString(f.Value, CultureInfo.InvariantCulture);
            }
        }

        internal byte[] ToRawData(int tag)
        {
            Field f;
            if (!TryGet(tag, out f) || f.Value == null)
            {
                return null;
            }
            if (f.Value is byte[] b)
            {
                return b;
            }
            if (f.Value is Group)
            {
                return null;
            }
            return Encoding.UTF8.GetBytes(ToText(tag));
        }

        internal Group GetGroup(int tag)
        {
            Field f;
            return TryGet(tag, out f) ? f.Value as Group : null;
        }

        internal Group AddGroup(int tag)
        {
            Group old = GetGroup(tag);
            if (old != null)
            {
                old.Free();
            }
            Group group = new Group();
            Set(tag, LDSdkTag.TypeSequence, group);
            return group;
        }

        /// <summary>
        /// A deep copy with no native blocks of its own.
        /// </summary>
        internal Record Clone()
        {
            Record copy = new Record();
            foreach (KeyValuePair<int, Field> item in Fields)
            {
                object value = item.Value.Value;
                if (value is Group g)
                {
                    value = g.Clone();
                }
                else if (value is byte[] b)
                {
                    value = (byte[])b.Clone();
                }
                copy.Fields[item.Key] = new Field(item.Value.Type, value);
            }
            return copy;
        }

        internal void Free()
        {
            foreach (Field f in Fields.Values)
            {
                if (f.Value is Group g)
                {
                    g.Free();
                }
            }
            FreeBlock();
        }
    }

    internal sealed class Group : NativeObject
    {
        internal readonly List<Record> Records = new List<Record>();

        internal Record Add()
        {
            Record record = new Record();
            Records.Add(record);
            return record;
        }

        internal Group Clone()
        {
            Group copy = new Group();
            foreach (Record record in Records)
            {
                copy.Records.Add(record.Clone());
            }
            return copy;
        }

        internal void Free()
        {
            foreach (Record record in Records)
            {
                record.Free();
            }
            FreeBlock();
        }
    }

    internal sealed class FastMessage : NativeObject
    {
        internal Record Head = new Record();
        internal Record Body = new Record();

        internal FastMessage()
        {
        }

        internal FastMessage(string functionId, int packetType)
        {
            FunctionId = functionId;
            PacketType = packetType;
        }

        internal string FunctionId
        {
            get { return Head.ToText(LDSdkTag.LDTAG_FUNCID); }
            set { Head.Set(LDSdkTag.LDTAG_FUNCID, LDSdkTag.TypeString, value ?? ""); }
        }

        internal int PacketId
        {
            get { return (int)Head.ToInt64(LDSdkTag.LDTAG_PACKETID); }
            set { Head.Set(LDSdkTag.LDTAG_PACKETID, LDSdkTag.TypeInt32, value); }
        }

        internal int PacketType
        {
            get { return (int)Head.ToInt64(LDSdkTag.LDTAG_PACKETTYPE); }
            set { Head.Set(LDSdkTag.LDTAG_PACKETTYPE, LDSdkTag.TypeInt32, value); }
        }

        internal int ErrorNo
        {
            get { return (int)Head.ToInt64(LDSdkTag.LDTAG_ERRORNO); }
            set { Head.Set(LDSdkTag.LDTAG_ERRORNO, LDSdkTag.TypeInt32, value); }
        }

        internal string ErrorInfo
        {
            get { return Head.ToText(LDSdkTag.LDTAG_ERRORINFO); }
            set { Head.Set(LDSdkTag.LDTAG_ERRORINFO, LDSdkTag.TypeString, value ?? ""); }
        }

        internal string SenderId
        {
            get { return Head.ToText(LDSdkTag.LDTAG_SENDERID); }
            set { Head.Set(LDSdkTag.LDTAG_SENDERID, LDSdkTag.TypeString, value ?? ""); }
        }

        internal void Free()
        {
            Head.Free();
            Body.Free();
            FreeBlock();
        }
    }
}
