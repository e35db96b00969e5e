/*
 * Inserts colons into a compact time string. Five characters are read as H mm ss, so "93005" gives
 * "9:30:05"; six are read as HH mm ss, so "153005" gives "15:30:05". Any other length is returned
 * unchanged.
 */
using System;
using System.Windows.Data;

namespace WELVAVEX.Client.Util.Converters
{
    public class StringFormatTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string format = value.ToString();
            string t = "";
            // Digits are not checked; any five characters are split the same way, so "ab:cd"
            // becomes "a:b::cd".
            if (format.Length == 5)
            {
                t = format.Substring(0, 1) + ":";
                t = t + format.Substring(1, 2) + ":";
                t += format.Substring(3, 2);
            }
            else if (format.Length == 6)
            {
                t = format.Substring(0, 2) + ":";
                t = t + format.Substring(2, 2) + ":";
                t += format.Substring(4, 2);
            }
            else
            {
                t = format;
            }

            return t;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
