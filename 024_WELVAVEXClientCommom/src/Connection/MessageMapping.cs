using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LDsdkDefineEx;
using MelviZo;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.Connection
{
    /// <summary>
    /// How requests and replies map onto the trading server's messages, in one place.
    /// Function id: the request class name less its "ReqFunc" (or "Request") prefix and "DTO"
    /// suffix, with '_' read as '.': ReqFunctdsecuL_1_14DTO sends "tdsecuL.1.14".
    /// Tags: a member (field or property, by name, any case) takes its tag from the table below;
    /// any other name takes 0x40000000 | (FNV-1a hash of the lower-case name &amp; 0x3FFFFFFF), so
    /// that a request field and the reply model member of the same name meet on the same tag.
    /// Rows of a reply are the records of the group under tag 1000, else the reply body itself.
    /// </summary>
    public static class MessageMapping
    {
        public const int ResultSetTag = LDSdkTag.LDTAG_NO_RESULTSET;
        public const int ErrorNoTag = 1359;
        public const int ErrorInfoTag = 1365;
        public const int ErrorDealTag = 1361;

        private static readonly Dictionary<string, int> KnownTags = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "operator_no", 1194 },
            { "opor_pwd", 1197 },
            { "opor_co_no", 1169 },
            { "func_code", 1674 },
            { "menu_no", 2096 },
            { "error_no", ErrorNoTag },
            { "error_info", ErrorInfoTag },
            { "order_id", 1462 },
            { "comm_id", 3010 },
        };

        public static int TagOf(string memberName)
        {
            int tag;
            if (KnownTags.TryGetValue(memberName, out tag))
            {
                return tag;
            }
            uint hash = 2166136261;
            foreach (char c in memberName.ToLowerInvariant())
            {
                hash = (hash ^ c) * 16777619;
            }
            return 0x40000000 | (int)(hash & 0x3FFFFFFF);
        }

        public static string FunctionIdOf(Type requestType)
        {
            string name = requestType.Name;
            if (name.StartsWith("ReqFunc", StringComparison.Ordinal) || name.StartsWith("Request", StringComparison.Ordinal))
            {
                name = name.Substring(7);
            }
            else
            {
                return "";
            }
            if (name.EndsWith("DTO", StringComparison.Ordinal))
            {
                name = name.Substring(0, name.Length - 3);
            }
            return name.Replace('_', '.');
        }

        /// <summary>
        /// A request message for the request: its own members, then its CommonDTO (so that the
        /// operator context wins over a request member of the same tag).
        /// </summary>
        public static LDFastMessageAdapter Pack(ReqBaseDTO req)
        {
            LDFastMessageAdapter message = new LDFastMessageAdapter(FunctionIdOf(req.GetType()), LDSdkTag.REQUEST);
            foreach (MemberInfo member in Members(req.GetType()))
            {
                if (member.DeclaringType != typeof(ReqBaseDTO) && member.Name != "CommonDTO")
                {
                    SetValue(message, TagOf(member.Name), GetValue(member, req));
                }
            }
            CommonDTO common = req.CommonDTO;
            if (common != null)
            {
                foreach (MemberInfo member in Members(typeof(CommonDTO)))
                {
                    SetValue(message, TagOf(member.Name), GetValue(member, common));
                }
            }
            return message;
        }

        /// <summary>
        /// The rows of a reply as models; empty for no reply or an error reply.
        /// </summary>
        public static List<T> Parse<T>(LDFastMessageAdapter reply) where T : new()
        {
            List<T> models = new List<T>();
            if (reply == null || reply.GetBizBodyRecord() == null || reply.GetInt32(ErrorNoTag) != 0)
            {
                return models;
            }
            List<MemberInfo> members = Members(typeof(T));
            LDGroupAdapter rows = reply.GetGroup(ResultSetTag);
            if (rows == null)
            {
                models.Add(Read<T>(reply, members));
                return models;
            }
            int count = rows.GetRecordCount();
            for (int i = 0; i < count; i++)
            {
                models.Add(Read<T>(rows.GetRecord(i), members));
            }
            return models;
        }

        private static T Read<T>(LDRecordAdapter record, List<MemberInfo> members) where T : new()
        {
            object model = new T();
            foreach (MemberInfo member in members)
            {
                Type type = MemberType(member);
                object value = ReadValue(record, TagOf(member.Name), Nullable.GetUnderlyingType(type) ?? type);
                if (value != null)
                {
                    if (member is PropertyInfo property)
                    {
                        property.SetValue(model, value, null);
                    }
                    else
                    {
                        ((FieldInfo)member).SetValue(model, value);
                    }
                }
            }
            return (T)model;
        }

        /// <summary>
        /// The public instance fields and the public read-write properties (no indexers).
        /// </summary>
        private static List<MemberInfo> Members(Type type)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.IsInitOnly)
                {
                    members.Add(field);
                }
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                    && property.GetGetMethod() != null && property.GetSetMethod() != null)
                {
                    members.Add(property);
                }
            }
            return members;
        }

        private static Type MemberType(MemberInfo member)
        {
            return member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;
        }

        private static object GetValue(MemberInfo member, object owner)
        {
            return member is PropertyInfo property ? property.GetValue(owner, null) : ((FieldInfo)member).GetValue(owner);
        }

        private static void SetValue(LDRecordAdapter record, int tag, object value)
        {
            switch (value)
            {
                case null:
                    break;
                case string s:
                    record.SetString(tag, s);
                    break;
                case System.Enum e:
                    record.SetInt64(tag, Convert.ToInt64(e, CultureInfo.InvariantCulture));
                    break;
                case int _:
                case short _:
                case ushort _:
                case sbyte _:
                case byte _:
                    record.SetInt32(tag, Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    break;
                case uint u:
                    record.SetUInt32(tag, u);
                    break;
                case long l:
                    record.SetInt64(tag, l);
                    break;
                case ulong ul:
                    record.SetUInt64(tag, ul);
                    break;
                case double _:
                case float _:
                case decimal _:
                    record.SetDouble(tag, Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                case bool b:
                    record.SetInt32(tag, b ? 1 : 0);
                    break;
                case char c:
                    record.SetString(tag, c.ToString());
                    break;
            }
        }

        /// <summary>
        /// The field as the member's type; null leaves the member as it is (a type that no tag
        /// value converts to, or an untyped member whose field is empty).
        /// </summary>
        private static object ReadValue(LDRecordAdapter record, int tag, Type type)
        {
            if (type == typeof(string))
            {
                return record.GetString(tag);
            }
            if (type.IsEnum)
            {
                return System.Enum.ToObject(type, record.GetInt64(tag));
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Int32: return record.GetInt32(tag);
                case TypeCode.Int64: return record.GetInt64(tag);
                case TypeCode.Double: return record.GetDouble(tag);
                case TypeCode.Decimal: return (decimal)record.GetDouble(tag);
                case TypeCode.Single: return (float)record.GetDouble(tag);
                case TypeCode.Int16: return record.GetInt16(tag);
                case TypeCode.UInt16: return record.GetUInt16(tag);
                case TypeCode.SByte: return record.GetInt8(tag);
                case TypeCode.Byte: return record.GetUInt8(tag);
                case TypeCode.UInt32: return record.GetUInt32(tag);
                case TypeCode.UInt64: return record.GetUInt64(tag);
                case TypeCode.Boolean: return record.GetInt64(tag) != 0;
                case TypeCode.Char:
                    string text = record.GetString(tag);
                    return text.Length > 0 ? text[0] : '\0';
            }
            if (type == typeof(object))
            {
                string text = record.GetString(tag);
                return text.Length > 0 ? text : null;
            }
            return null;
        }
    }
}
