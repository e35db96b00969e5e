using System;
using System.Globalization;
using System.Reflection;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// Fills a screen's row from a reply row: every public property of the row that the reply row
    /// has under the same name takes its value (converted where the types differ).
    /// </summary>
    internal static class ReplyRowCopy
    {
        public static void Copy(object from, object to)
        {
            if (from == null)
            {
                return;
            }
            foreach (PropertyInfo target in to.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo source = Find(from.GetType(), target.Name);
                if (Find(to.GetType(), target.Name).DeclaringType != target.DeclaringType || !target.CanWrite || source == null || !source.CanRead || source.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                object value = source.GetValue(from, null);
                if (value != null && !target.PropertyType.IsInstanceOfType(value))
                {
                    try
                    {
                        value = Convert.ChangeType(value, target.PropertyType, CultureInfo.InvariantCulture);
                    }
                    catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                    {
                        continue;
                    }
                }
                if (value != null)
                {
                    target.SetValue(to, value, null);
                }
            }
        }

        /// <summary>
        /// The property of that name, the most derived one where a class hides its base's with `new`
        /// (asking the type by name alone finds both and throws).
        /// </summary>
        private static PropertyInfo Find(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null)
                {
                    return p;
                }
            }
            return null;
        }
    }
}
