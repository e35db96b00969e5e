using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace WELVAVEX.Client.PanKou
{
    /// <summary>
    /// One level of the order book: its price and (where the quote has them) volume.
    /// </summary>
    public class QuoteLevel
    {
        public bool IsBuy { get; set; }
        public int Index { get; set; }
        public double Price { get; set; }
        public int Volume { get; set; }
    }

    /// <summary>
    /// Reads a quote (any object with BuyPrice1..5, SellPrice1..5 and optionally BuyVolume1..5,
    /// SellVolume1..5, LastPrice, UpperLimitPrice, … as properties or fields) for the panels.
    /// </summary>
    public static class QuoteLevels
    {
        public const int Depth = 5;

        /// <summary>
        /// The levels of one side, best first; a level without a price has price 0.
        /// </summary>
        public static IList<QuoteLevel> Read(object quote, bool isBuy)
        {
            var side = isBuy ? "Buy" : "Sell";
            var levels = new List<QuoteLevel>();
            for (int i = 1; i <= Depth; i++)
            {
                levels.Add(new QuoteLevel
                {
                    IsBuy = isBuy,
                    Index = i,
                    Price = Number(quote, side + "Price" + i),
                    Volume = (int)Number(quote, side + "Volume" + i),
                });
            }
            return levels;
        }

        /// <summary>
        /// The volume of the levels from the best one down to the given one (1-based) of a side.
        /// </summary>
        public static int SumVolume(IList<QuoteLevel> levels, int index)
        {
            int sum = 0;
            foreach (var level in levels)
            {
                if (level.Index <= index)
                {
                    sum += level.Volume;
                }
            }
            return sum;
        }

        /// <summary>
        /// The named number of the quote (property or field), 0 where it has none.
        /// </summary>
        public static double Number(object quote, string name)
        {
            if (quote == null)
            {
                return 0;
            }
            var type = quote.GetType();
            object value = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance)?.GetValue(quote, null)
                ?? type.GetField(name, BindingFlags.Public | BindingFlags.Instance)?.GetValue(quote);
            if (value == null)
            {
                return 0;
            }
            try
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return 0;
            }
            catch (InvalidCastException)
            {
                return 0;
            }
        }
    }
}
