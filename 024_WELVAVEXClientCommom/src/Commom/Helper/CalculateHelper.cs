using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The number rules that the order, command and position screens share: cutting quantities
    /// to whole numbers (with a small tolerance, so 0.29 * 100 stays 29), zero tests, tick
    /// rounding of Hong Kong prices, strategy time windows.
    /// </summary>
    public partial class CalculateHelper
    {
        /// <summary>Below this, a quantity, price or amount counts as zero.</summary>
        public const double Epsilon = 0.000001;

        private static int lastPluginId;

        /// <summary>
        /// A finite value with the floating-point noise beyond six decimals removed; NaN and
        /// infinities (a division by a zero total) become 0.
        /// </summary>
        public static double ConvertToDouble(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return 0;
            }
            return Math.Round(value, 6, MidpointRounding.AwayFromZero);
        }

        /// <summary>The whole part (cut toward zero) of value; 2.515 * 1000 gives 2515.</summary>
        public static int ConvertToInt(double value)
        {
            return (int)ConvertToInt64(value);
        }

        /// <summary>
        /// The whole part (cut toward zero) of value, after removing floating-point noise:
        /// 12.9 gives 12, -12.9 gives -12, 0.29 * 100 gives 29. NaN and infinities give 0.
        /// </summary>
        public static long ConvertToInt64(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return 0;
            }
            double cleaned = Math.Round(value, 6, MidpointRounding.AwayFromZero);
            if (cleaned >= long.MaxValue || cleaned <= long.MinValue)
            {
                return 0;
            }
            return (long)Math.Truncate(cleaned);
        }

        /// <summary>value rounded to the nearest whole number, halves away from zero: 12.5 gives 13.</summary>
        public static long ConvertToRoundInt64(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return 0;
            }
            double cleaned = Math.Round(value, 6, MidpointRounding.AwayFromZero);
            if (cleaned >= long.MaxValue || cleaned <= long.MinValue)
            {
                return 0;
            }
            return (long)Math.Round(cleaned, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// A Hong Kong price snapped to the nearest multiple of the tick step, shown with
        /// priceDecimal decimals: 10.26 on a 0.05 step gives 10.25.
        /// </summary>
        public static double GetHKPrice(double price, double priceStepValue, int priceDecimal)
        {
            if (priceDecimal < 0)
            {
                priceDecimal = 0;
            }
            if (priceDecimal > 15)
            {
                priceDecimal = 15;
            }
            if (priceStepValue <= Epsilon || double.IsNaN(price) || double.IsInfinity(price))
            {
                return Math.Round(price, priceDecimal, MidpointRounding.AwayFromZero);
            }
            double ticks = Math.Round(Math.Round(price / priceStepValue, 6), MidpointRounding.AwayFromZero);
            return Math.Round(ticks * priceStepValue, priceDecimal, MidpointRounding.AwayFromZero);
        }

        /// <summary>A new number for each screen (its PluginID), to key its background work.</summary>
        public static int GetPluginId()
        {
            return Interlocked.Increment(ref lastPluginId);
        }

        /// <summary>The decimals a price step needs: 0.001 gives 3, 0.05 gives 2, 1 gives 0.</summary>
        public static int GetPrecision(double priceStepValue)
        {
            if (priceStepValue <= 0 || double.IsNaN(priceStepValue) || double.IsInfinity(priceStepValue))
            {
                return 0;
            }
            int decimals = 0;
            double scaled = priceStepValue;
            while (decimals < 10 && Math.Abs(scaled - Math.Round(scaled)) > Epsilon * Math.Max(1, scaled))
            {
                decimals++;
                scaled *= 10;
            }
            return decimals;
        }

        /// <summary>
        /// The start and end of a strategy that runs for the given minutes of trading time,
        /// starting at beginTime (or at the next session when beginTime is outside the sessions
        /// 09:30-11:30 and 13:00-15:00). Fails, with errorMsg, when the minutes are not positive
        /// or the run would go past the close of that day.
        /// </summary>
        public static bool GetStrategySAET(double minutes, ref DateTime beginTime, ref DateTime endTime, ref string errorMsg, int exchNo)
        {
            if (double.IsNaN(minutes) || minutes <= 0)
            {
                errorMsg = "执行时间必须大于0";
                return false;
            }
            DateTime day = beginTime.Date;
            var sessions = new[]
            {
                new KeyValuePair<DateTime, DateTime>(day.AddHours(9.5), day.AddHours(11.5)),
                new KeyValuePair<DateTime, DateTime>(day.AddHours(13), day.AddHours(15)),
            };
            DateTime start = beginTime;
            double left = minutes;
            DateTime? first = null;
            foreach (var session in sessions)
            {
                if (start >= session.Value)
                {
                    continue;
                }
                DateTime from = start < session.Key ? session.Key : start;
                if (first == null)
                {
                    first = from;
                }
                double available = (session.Value - from).TotalMinutes;
                if (left <= available + Epsilon)
                {
                    beginTime = first.Value;
                    endTime = from.AddMinutes(left);
                    return true;
                }
                left -= available;
                start = session.Value;
            }
            errorMsg = first == null ? "已过交易时间" : "执行时间超过当日交易时间";
            return false;
        }

        /// <summary>True when the quantity (any number) is zero within Epsilon.</summary>
        public static bool IsZero(object value)
        {
            if (value == null)
            {
                return true;
            }
            double number;
            try
            {
                number = Convert.ToDouble(value);
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            return Math.Abs(number) < Epsilon;
        }

        /// <summary>The digits of a stock code, all else dropped: "600000.SH" gives "600000".</summary>
        public static string RemoveNotNumber(string stockcode)
        {
            if (string.IsNullOrEmpty(stockcode))
            {
                return stockcode;
            }
            var digits = new StringBuilder(stockcode.Length);
            foreach (char c in stockcode)
            {
                if (c >= '0' && c <= '9')
                {
                    digits.Append(c);
                }
            }
            return digits.ToString();
        }

        /// <summary>
        /// The guard before a division or a cut to the available quantity: true when the value is
        /// above zero (beyond Epsilon).
        /// </summary>
        public static bool ZeroJudge(double value)
        {
            return value > Epsilon;
        }
    }
}
