/*
 * Formats a single bound date value for display. The parameter picks a mode, compared
 * case-insensitively: "u0" shows "0" and "empty" shows "" when the value is null or not a nonzero
 * number. "/" shows "/" for the value "0", and any other non-blank text becomes the format, with
 * "$" read as a space. Every mode except a custom format uses "yyyy/MM/dd". Each helper strips
 * date separators, parses the rest as an integer and passes it with the current time to
 * DateTimeTransformHelper.GetDateTimeByStr. It writes its fallback text through the ref parameter
 * so the catch can return it.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace WELVAVEX.Client.Util.Converters
{
    /// <summary>
    /// 日期格式转换
    /// </summary>
    public class DateToFormatStrDefaultValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            string defaultValue = "";
            string format = "yyyy/MM/dd";
            try
            {
                string _format = "";
                string result = "";
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
                    _format = parameter.ToString().Replace("$", " ");
                if (!string.IsNullOrWhiteSpace(_format))
                {
                    if (_format.ToLower() == "u0")
                    {
                        result = "";
                        ConvertTransFormatU0(value, format, ref defaultValue, out result);
                        return result;
                    }
                    if (_format.ToLower() == "empty")
                    {
                        result = "";
                        ConvertTransFormatEmpty(value, format, ref defaultValue, out result);
                        return result;
                    }
                    if (_format.ToLower() == "/")
                    {
                        // A null value throws in ToString before any helper has set the fallback,
                        // so the catch returns "".
                        if (value.ToString() == "0" && _format == "/")
                            return _format;
                        result = "";
                        ConvertTransFormat(value, format, ref defaultValue, out result);
                        return result;
                    }
                    format = _format;
                    result = "";
                    ConvertTransFormat(value, format, ref defaultValue, out result);
                    return result;
                }
                result = "";
                ConvertTransFormat(value, format, ref defaultValue, out result);
                return result;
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

        /// <summary>
        /// Unlike the "u0" and "empty" helpers, this one falls back to the current date, formatted
        /// the same way, for a null or unparseable value rather than to a fixed text.
        /// </summary>
        private bool ConvertTransFormat(object value, string format, ref string defaultValue, out string res)
        {
            res = "";
            string dateBegin = System.DateTime.Now.ToString("yyyyMMdd");
            // "H" has no leading zero, so before ten o'clock the time string is five digits long,
            // as in 93005 for 9:30:05.
            string timeBegin = System.DateTime.Now.ToString("Hmmss");
            // This is set before the value is parsed, so if the later GetDateTimeByStr call
            // throws, Convert's catch returns the current date in the requested format.
            defaultValue = Commom.Helper.DateTimeTransformHelper.GetDateTimeByStr(dateBegin, timeBegin).ToString(format);
            if (value == null)
            {
                res = defaultValue;
                return true;
            }
            string date = value.ToString();
            // Only one kind of separator is removed: text containing "/" keeps any "-", and it
            // then fails to parse.
            if (date.Contains("/"))
            {
                date = date.Replace("/", "");
            }
            else if (date.Contains("-"))
            {
                date = date.Replace("-", "");
            }
            int _dt = 0;
            int.TryParse(date, out _dt);
            // Any nonzero result is accepted, negative numbers included. The stripped text, not
            // the integer, is passed on, so leading zeros survive.
            if (_dt != 0)
                dateBegin = date;
            res = Commom.Helper.DateTimeTransformHelper.GetDateTimeByStr(dateBegin, timeBegin).ToString(format);
            return true;
        }


        private bool ConvertTransFormatU0(object value, string format, ref string defaultValue, out string res)
        {
            res = "";
            string dateBegin = System.DateTime.Now.ToString("yyyyMMdd");
            string timeBegin = System.DateTime.Now.ToString("Hmmss");
            // This is the text shown for a null, zero or non-numeric value, and what the catch
            // returns if formatting fails.
            defaultValue = "0";
            if (value == null)
            {
                res = defaultValue;
                return true;
            }
            string date = value.ToString();
            if (date.Contains("/"))
            {
                date = date.Replace("/", "");
            }
            else if (date.Contains("-"))
            {
                date = date.Replace("-", "");
            }
            int _dt = 0;
            int.TryParse(date, out _dt);
            // For example "0", "00/00" and "abc" all give 0 here and display as "0".
            if (_dt == 0)
            {
                res = defaultValue;
                return true;
            }
            dateBegin = date;

            res = Commom.Helper.DateTimeTransformHelper.GetDateTimeByStr(dateBegin, timeBegin).ToString(format);
            return true;
        }

        private bool ConvertTransFormatEmpty(object value, string format, ref string defaultValue, out string res)
        {
            res = "";
            string dateBegin = System.DateTime.Now.ToString("yyyyMMdd");
            string timeBegin = System.DateTime.Now.ToString("Hmmss");
            // This follows the same path as the "u0" helper, except that a missing or zero date
            // shows as an empty string.
            defaultValue = "";
            if (value == null)
            {
                res = defaultValue;
                return true;
            }
            string date = value.ToString();
            if (date.Contains("/"))
            {
                date = date.Replace("/", "");
            }
            else if (date.Contains("-"))
            {
                date = date.Replace("-", "");
            }
            int _dt = 0;
            int.TryParse(date, out _dt);
            if (_dt == 0)
            {
                res = defaultValue;
                return true;
            }
            dateBegin = date;

            res = Commom.Helper.DateTimeTransformHelper.GetDateTimeByStr(dateBegin, timeBegin).ToString(format);
            return true;
        }
    }
}
