using System;
using System.Collections.Generic;
using System.Text;

namespace WELVAVEX.Client.Commom.Behavior
{
    /// <summary>
    /// The initials of a name, for sorting accounts by their product name: a common Chinese
    /// character gives the capital first letter of its pinyin (by its GB2312 code, whose first
    /// level is in pinyin order), a letter or digit itself (letters in capitals); other characters
    /// are left out.
    /// </summary>
    public partial class PingYinHelper
    {
        private static readonly int[] LetterStarts = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string Letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public static string GetFirstSpell(object product_Name)
        {
            var spell = new StringBuilder();
            Encoding gb2312 = Encoding.GetEncoding(936);
            foreach (char c in Convert.ToString(product_Name) ?? "")
            {
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c))
                    {
                        spell.Append(char.ToUpperInvariant(c));
                    }
                    continue;
                }
                byte[] bytes = gb2312.GetBytes(c.ToString());
                int code = bytes.Length == 2 ? bytes[0] * 256 + bytes[1] : 0;
                for (int i = 0; i < Letters.Length; i++)
                {
                    if (code >= LetterStarts[i] && code < LetterStarts[i + 1])
                    {
                        spell.Append(Letters[i]);
                        break;
                    }
                }
            }
            return spell.ToString();
        }
    }
}
