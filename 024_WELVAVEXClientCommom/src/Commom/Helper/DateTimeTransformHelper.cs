using System;
using System.Collections.Generic;
using System.Globalization;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The server's dates and times as numbers: a date yyyyMMdd (20261213), a time HHmmss
    /// (93015 is 09:30:15) or HHmmssfff (93015500 is 09:30:15.500).
    /// </summary>
    public partial class DateTimeTransformHelper
    {
        /// <summary>
        /// The moment of date and time; throws when they are no valid date and time.
        /// </summary>
        public static DateTime GetDateTimeByInt(int intdate, int inttime)
        {
            int milliseconds = 0;
            if (inttime > 235959)
            {
                milliseconds = inttime % 1000;
                inttime /= 1000;
            }
            return new DateTime(intdate / 10000, intdate / 100 % 100, intdate % 100,
                inttime / 10000, inttime / 100 % 100, inttime % 100, milliseconds);
        }

        /// <summary>
        /// GetDateTimeByInt of the two numbers as text; an empty time is midnight.
        /// </summary>
        public static DateTime GetDateTimeByStr(string dateBegin, string timeBegin)
        {
            int date = int.Parse(dateBegin.Trim(), CultureInfo.InvariantCulture);
            int time = string.IsNullOrWhiteSpace(timeBegin) ? 0 : int.Parse(timeBegin.Trim(), CultureInfo.InvariantCulture);
            return GetDateTimeByInt(date, time);
        }

        /// <summary>
        /// The day of a yyyyMMdd date, for a date picker; today when there is no valid date.
        /// </summary>
        public static DateTime SetDatePicker(object date)
        {
            int value;
            if (date != null && int.TryParse(Convert.ToString(date, CultureInfo.InvariantCulture), out value) && value > 0)
            {
                DateTime day;
                if (DateTime.TryParseExact(value.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
                {
                    return day;
                }
            }
            return DateTime.Today;
        }
    }
}
