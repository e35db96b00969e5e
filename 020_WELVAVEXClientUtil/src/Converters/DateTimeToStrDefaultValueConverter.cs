/*
 * Formats a date and time from a multi-binding. When values[0] is not a positive integer it
 * returns values[2]'s text, or "", instead of using the current date. The time in values[1] is
 * parsed to an integer, and a null or non-numeric time becomes 0. Both integers go to
 * DateTimeTransformHelper.GetDateTimeByInt, and the result is formatted with the parameter, where
 * "$" means a space.
 */
using System;
using System.Windows.Data;

namespace WELVAVEX.Client.Util.Converters
{
    /// <summary>
    /// DateTime格式转换 为str字符串
    /// </summary>
    public class DateTimeToStrDefaultValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string defaultValue = "";
            string format = "yyyy/MM/dd HH:mm:ss";
            try
            {
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
                    format = parameter.ToString().Replace("$", " ");
                if (values.Length < 3)
                    return defaultValue;
                if (values[2] != null && !string.IsNullOrWhiteSpace(values[2].ToString()))
                    defaultValue = values[2].ToString();
                // A null values[0] throws here, and the catch returns the default text.
                string dateBegin = values[0].ToString();
                int _dateBegin = 0;
                int.TryParse(dateBegin, out _dateBegin);
                if (_dateBegin <= 0)
                    return defaultValue;
                string timeBegin = values[1] != null ? values[1].ToString() : "";
                int _timeBegin = 0;
                int.TryParse(timeBegin, out _timeBegin);
                DateTime dt = Commom.Helper.DateTimeTransformHelper.GetDateTimeByInt(_dateBegin, _timeBegin);
                return dt.ToString(format);
            }
            catch
            {
                return defaultValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
