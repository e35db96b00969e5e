using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// CalculateHelper's zero tests as the screens call them on a number (qty.IsZero(),
    /// price.ZeroJudge()), text.IsNullOrEmpty(), and Put, the set-or-replace of a keyed entry.
    /// </summary>
    public static class NumberExtensions
    {
        public static bool IsZero(this double value)
        {
            return CalculateHelper.IsZero(value);
        }

        public static bool ZeroJudge(this double value)
        {
            return CalculateHelper.ZeroJudge(value);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static void Put<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
