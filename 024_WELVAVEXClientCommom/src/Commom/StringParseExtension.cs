using System;

namespace WELVAVEX.Client.Commom
{
    /// <summary>Numbers that the screens carry as text.</summary>
    public static class StringParseExtension
    {
        /// <summary>The text as an int, or 0 where it is empty or not a number.</summary>
        public static int ParseToInt(this string text)
        {
            int value;
            return int.TryParse((text ?? "").Trim(), out value) ? value : 0;
        }
    }
}
