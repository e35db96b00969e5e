using System;
using System.Collections.Generic;
using System.Reflection;

namespace WELVAVEX.Client.Commom
{
    /// <summary>
    /// Copies records of type T property by property.
    /// </summary>
    public partial class ClassHelper<T>
    {
        /// <summary>
        /// Sets each public writable property of target to the value of source's public readable
        /// property of the same name, where the value fits; source may be of another type (a
        /// received row copied into the screen's record). A null target is left null.
        /// </summary>
        public static void CopyTProperty(object source, ref T target)
        {
            if (source == null || target == null)
            {
                return;
            }
            Type sourceType = source.GetType();
            foreach (PropertyInfo to in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!to.CanWrite || to.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                PropertyInfo from = sourceType.GetProperty(to.Name, BindingFlags.Public | BindingFlags.Instance);
                if (from == null || !from.CanRead || from.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                object value = from.GetValue(source, null);
                if (value == null ? !to.PropertyType.IsValueType || Nullable.GetUnderlyingType(to.PropertyType) != null : to.PropertyType.IsInstanceOfType(value))
                {
                    to.SetValue(target, value, null);
                }
            }
        }
    }
}
