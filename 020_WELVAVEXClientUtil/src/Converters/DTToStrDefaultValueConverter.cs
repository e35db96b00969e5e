/*
 * Formats a date and a time from a WPF multi-binding into one string. values[0] is read as a date
 * and values[1] as a time. Each is kept only when its text parses to a positive integer; otherwise
 * the current date or time is used in its place. The pair becomes a DateTime through
 * DateTimeTransformHelper.GetDateTimeByStr and is then formatted. values[2] supplies the text
 * returned when anything throws.
 */
using System;
using System.Windows.Data;

namespace WELVAVEX.Client.Util.Converters
{
    /// <summary>
    /// 日期转换 为str字符串
    /// </summary>
    public class DTToStrDefaultValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string defaultValue = "";
            string format = "yyyy-MM-dd HH:mm:ss";
            try
            {
                // A "$" in the parameter becomes a space, so "yyyy-MM-dd$HH:mm" formats as
                // "yyyy-MM-dd HH:mm".
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
                    format = parameter.ToString().Replace("$", " ");
                if (values.Length < 3)
                    return defaultValue;
                if (values[2] != null && !string.IsNullOrWhiteSpace(values[2].ToString()))
                    defaultValue = values[2].ToString();
                string dateBegin = System.DateTime.Now.ToString("yyyyMMdd");
                string timeBegin = System.DateTime.Now.ToString("HHmmss");
                if (values[0] != null)
                {
                    string date = values[0].ToString();
                    int _dt = 0;
                    int.TryParse(date, out _dt);
                    // Zero, negative or non-numeric text such as "abc" is not positive, so the
                    // current date stays.
                    if (_dt > 0)
                        dateBegin = date;
                }
                if (values[1] != null)
                {
                    string time = values[1].ToString();
                    int _tm = 0;
                    int.TryParse(time, out _tm);
                    if (_tm > 0)
                        timeBegin = time;
                }
                DateTime dt = Commom.Helper.DateTimeTransformHelper.GetDateTimeByStr(dateBegin, timeBegin);
                return dt.ToString(format);
            }
            catch
            {
                // Returns values[2]'s text if it was read before the failure, otherwise the empty
                // string.
                return defaultValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
