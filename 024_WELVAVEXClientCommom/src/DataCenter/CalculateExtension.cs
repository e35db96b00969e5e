using System;
using WELVAVEX.Client.Commom.Helper;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The whole-number cuts of CalculateHelper as extension methods, for quantity expressions
    /// written as (x / y).ConvertToInt64().
    /// </summary>
    public static class CalculateExtension
    {
        public static long ConvertToInt64(this double value)
        {
            return CalculateHelper.ConvertToInt64(value);
        }

        public static int ConvertToInt(this double value)
        {
            return CalculateHelper.ConvertToInt(value);
        }
    }
}
