/*
 * Formats a bound time value for display. Convert first passes through, without parsing, text that
 * already holds a full date and time, or a lone "/" or "-". Otherwise it follows the same
 * parameter modes as the date converter: "u0", "empty", "/", a custom format with "$" as a space,
 * or the default "HH:mm:ss". Each helper removes colons, parses the rest as an integer and pairs
 * it with today's date in DateTimeTransformHelper.GetDateTimeByStr. It leaves its fallback text in
 * the ref parameter for the catch to return.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Text.RegularExpressions;

namespace WELVAVEX.Client.Util.Converters
{
    /// <summary>
    /// time格式转换
    /// </summary>
    public class TimeToFormatStrDefaultValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            string defaultValue = "";
            string format = "HH:mm:ss";
            try
            {
                string res = "";
                // This check runs before the parameter is read, so a value of "/" comes back as
                // "/" in every mode.
                if (ConvertNoTransFormat(value, out res))
                    return res;
                string _format = "";
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
                    _format = parameter.ToString().Replace("$", " ");
                if (!string.IsNullOrWhiteSpace(_format))
                {
                    if (_format.ToLower() == "u0")
                    {
                        res = "";
                        ConvertTransFormatU0(value, format, ref defaultValue, out res);
                        return res;
                    }
                    if (_format.ToLower() == "empty")
                    {
                        res = "";
                        ConvertTransFormatEmpty(value, format, ref defaultValue, out res);
                        return res;
                    }
                    if (_format.ToLower() == "/")
                    {
                        // A null value skips the pass-through check but throws here. The catch
                        // then returns "", because no helper has set the fallback yet.
                        if (value.ToString() == "0" && _format == "/")
                            return _format;
                        res = "";
                        ConvertTransFormat(value, format, ref defaultValue, out res);
                        return res;
                    }
                    // Only this branch changes the format; the "u0", "empty" and "/" modes still
                    // format with "HH:mm:ss".
                    format = _format;
                    res = "";
                    ConvertTransFormat(value, format, ref defaultValue, out res);
                    return res;
                }
                res = "";
                ConvertTransFormat(value, format, ref defaultValue, out res);
                return res;
            }
            catch
            {
                return defaultValue;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private bool ConvertNoTransFormat(object value, out string res)
        {
            res = "";
            // Only values whose runtime type is exactly string are considered; a boxed number
            // skips every pattern.
            if (value != null && value.GetType() == typeof(string))
            {
                // Matches text shaped like yyyy/M/d H:mm:ss, with one- or two-digit fields, a year
                // of two to four digits and one space before the time.
                if (Regex.IsMatch(value.ToString(), @"^(?<year>\d{2,4})/(?<month>\d{1,2})/(?<day>\d{1,2}) (?<hour>\d{1,2}):(?<minute>\d{1,2}):((?<second>\d{1,2}))$"))
                {
                    res = value.ToString();
                    return true;
                }
                else if (Regex.IsMatch(value.ToString(), @"^(?<year>\d{2,4})-(?<month>\d{1,2})-(?<day>\d{1,2}) (?<hour>\d{1,2}):(?<minute>\d{1,2}):((?<second>\d{1,2}))$"))
                {
                    // Every "-" becomes "/", so both separator styles come back in the slash form.
                    res = value.ToString().Replace("-", "/");
                    return true;
                }
                else if (value.ToString() == "/")
                {
                    res = value.ToString();
                    return true;
                }
                else if (value.ToString() == "-")
                {
                    res = value.ToString();
                    return true;
                }
            }
            return false;
        }

        private bool ConvertTransFormat(object value, string format, ref string defaultValue, out string res)
        {
            res = "";
            string dateBegin = System.DateTime.Now.ToString("yyyyMMdd");
            // "H" has no leading zero, which matches what int parsing produces below: "09:30:05"
            // becomes "093005", parses to 93005 and is passed on as "93005".
            string timeBegin = System.DateTime.Now.ToString("Hmmss");
            // This is set before the value is parsed, so a failure in the second GetDateTimeByStr
            // call makes Convert return the current time in the requested format.
            defaultValue = Commom.Helper.DateTimeTransformHelper.GetDateTimeByStr(dateBegin, timeBegin).ToString(format);
            if (value == null)
            {
                res = defaultValue;
                return true;
            }
            string time = value.ToString();
            if (time.Contains(":"))
            {
                time = time.Replace(":", "");
            }
            int _tm = 0;
            int.TryParse(time, out _tm);
            // Zero or non-numeric text, such as "00:00:00" or "abc", keeps the current time.
            if (_tm != 0)
                timeBegin = _tm.ToString();

            res = Commom.Helper.DateTimeTransformHelper.GetDateTimeByStr(dateBegin, timeBegin).ToString(format);
            return true;
        }

        private bool ConvertTransFormatU0(object value, string format, ref string defaultValue, out string res)
        {
            res = "";
            string dateBegin = System.DateTime.Now.ToString("yyyyMMdd");
            string timeBegin = System.DateTime.Now.ToString("Hmmss");
            // This is the text shown for a null, zero or non-numeric time, and what the catch
            // returns if formatting fails.
            defaultValue = "0";
            if (value == null)
            {
                res = defaultValue;
                return true;
            }
            string time = value.ToString();
            if (time.Contains(":"))
            {
                time = time.Replace(":", "");
            }
            int _tm = 0;
            int.TryParse(time, out _tm);
            if (_tm == 0)
            {
                res = defaultValue;
                return true;
            }
            timeBegin = _tm.ToString();

            res = Commom.Helper.DateTimeTransformHelper.GetDateTimeByStr(dateBegin, timeBegin).ToString(format);
            return true;
        }

        private bool ConvertTransFormatEmpty(object value, string format, ref string defaultValue, out string res)
        {
            res = "";
            string dateBegin = System.DateTime.Now.ToString("yyyyMMdd");
            string timeBegin = System.DateTime.Now.ToString("Hmmss");
            // This matches the "u0" helper, except that a missing or zero time shows as an empty
            // string.
            defaultValue = "";
            if (value == null)
            {
                res = defaultValue;
                return true;
            }
            string time = value.ToString();
            if (time.Contains(":"))
            {
                time = time.Replace(":", "");
            }
            int _tm = 0;
            int.TryParse(time, out _tm);
            if (_tm == 0)
            {
                res = defaultValue;
                return true;
            }
            timeBegin = _tm.ToString();

            res = Commom.Helper.DateTimeTransformHelper.GetDateTimeByStr(dateBegin, timeBegin).ToString(format);
            return true;
        }
    }
}
