// Stand-in for the native LD SDK (not available here): only the members that TelreVik calls, written from its callers.
// The plain wire format that replaces the SDK's transport; client and TradeServer share it.
// Frame: Int32 little-endian payload length, then the payload.
// Payload: header record, body record. Record: Int32 field count, then per field Int32 tag,
// one byte type (MelviZo.LDSdkTag.Type*), the value (fixed-size little-endian numbers; String as
// BinaryWriter writes it, UTF-8; RawData as Int32 length + bytes; Sequence as Int32 count + records).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MelviZo;

namespace LDsdk
{
    internal static class WireCodec
    {
        private const int MaxFrame = 64 * 1024 * 1024;

        internal static byte[] Encode(FastMessage message)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8, true))
                {
                    w.Write(0);
                    WriteRecord(w, message.Head);
                    WriteRecord(w, message.Body);
                    w.Seek(0, SeekOrigin.Begin);
                    w.Write((int)ms.Length - 4);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reads one frame; null when the stream ends cleanly before a frame starts.
        /// </summary>
        internal static FastMessage ReadFrame(Stream stream)
        {
            byte[] prefix = new byte[4];
            if (!ReadExactly(stream, prefix, 4, true))
            {
                return null;
            }
            int length = BitConverter.ToInt32(prefix, 0);
            if (length < 0 || length > MaxFrame)
            {
                throw new InvalidDataException("bad frame length " + length);
            }
            byte[] payload = new byte[length];
            ReadExactly(stream, payload, length, false);
            using (BinaryReader r = new BinaryReader(new MemoryStream(payload), Encoding.UTF8))
            {
                FastMessage message = new FastMessage();
                message.Head = ReadRecord(r);
                message.Body = ReadRecord(r);
                return message;
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int count, bool endAllowed)
        {
            int done = 0;
            while (done < count)
            {
                int n = stream.Read(buffer, done, count - done);
                if (n <= 0)
                {
                    if (done == 0 && endAllowed)
                    {
                        return false;
                    }
                    throw new EndOfStreamException("connection closed inside a frame");
                }
                done += n;
            }
            return true;
        }

        private static void WriteRecord(BinaryWriter w, Record record)
        {
            w.Write(record.Fields.Count);
            foreach (KeyValuePair<int, Field> item in record.Fields)
            {
                w.Write(item.Key);
                w.Write((byte)item.Value.Type);
                object v = item.Value.Value;
                switch (item.Value.Type)
                {
                    case LDSdkTag.TypeInt8: w.Write(Convert.ToSByte(v)); break;
                    case LDSdkTag.TypeuInt8: w.Write(Convert.ToByte(v)); break;
                    case LDSdkTag.TypeInt16: w.Write(Convert.ToInt16(v)); break;
                    case LDSdkTag.TypeuInt16: w.Write(Convert.ToUInt16(v)); break;
                    case LDSdkTag.TypeInt32: w.Write(Convert.ToInt32(v)); break;
                    case LDSdkTag.TypeuInt32: w.Write(Convert.ToUInt32(v)); break;
                    case LDSdkTag.TypeInt64: w.Write(Convert.ToInt64(v)); break;
                    case LDSdkTag.TypeuInt64: w.Write(Convert.ToUInt64(v)); break;
                    case LDSdkTag.TypeDouble: w.Write(Convert.ToDouble(v)); break;
                    case LDSdkTag.TypeString: w.Write((string)v ?? ""); break;
                    case LDSdkTag.TypeSequence:
                        Group g = (Group)v;
                        w.Write(g.Records.Count);
                        foreach (Record r in g.Records)
                        {
                            WriteRecord(w, r);
                        }
                        break;
                    default:
                        byte[] b = (byte[])v ?? new byte[0];
                        w.Write(b.Length);
                        w.Write(b);
                        break;
                }
            }
        }

        private static Record ReadRecord(BinaryReader r)
        {
            Record record = new Record();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int tag = r.ReadInt32();
                int type = r.ReadByte();
                object v;
                switch (type)
                {
                    case LDSdkTag.TypeInt8: v = r.ReadSByte(); break;
                    case LDSdkTag.TypeuInt8: v = r.ReadByte(); break;
                    case LDSdkTag.TypeInt16: v = r.ReadInt16(); break;
                    case LDSdkTag.TypeuInt16: v = r.ReadUInt16(); break;
                    case LDSdkTag.TypeInt32: v = r.ReadInt32(); break;
                    case LDSdkTag.TypeuInt32: v = r.ReadUInt32(); break;
                    case LDSdkTag.TypeInt64: v = r.ReadInt64(); break;
                    case LDSdkTag.TypeuInt64: v = r.ReadUInt64(); break;
                    case LDSdkTag.TypeDouble: v = r.ReadDouble(); break;
                    case LDSdkTag.TypeString: v = r.ReadString(); break;
                    case LDSdkTag.TypeSequence:
                        Group g = new Group();
                        int n = r.ReadInt32();
                        for (int k = 0; k < n; k++)
                        {
                            g.Records.Add(ReadRecord(r));
                        }
                        v = g;
                        break;
                    default:
                        v = r.ReadBytes(r.ReadInt32());
                        break;
                }
                record.Fields[tag] = new Field(type, v);
            }
            return record;
        }
    }
}
