/*
 * Builds the display text for an order parameter from a three-value multi-binding. When values[0]
 * parses to 6, 9 or 10, the text in values[2] is split into items, and each item goes through a
 * lazily created PreOrderMultiParasConverter. A side marker before "^" adds a "买入:" or "卖出:"
 * prefix. For any other type, values[1] is returned unchanged. A "*"-separated list yields each
 * distinct result in brackets joined by ";", a single item yields its plain text, and any failure
 * yields "".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace WELVAVEX.Client.Util.Converters
{
    public class PreOrderOrderParasConverter : IMultiValueConverter
    {
        /// <summary>
        /// Created on the first call that needs it, then reused by every later call on this
        /// converter instance.
        /// </summary>
        PreOrderMultiParasConverter pomp;
        /// <summary>
        /// values[0] 类型;values[1] 值;values[2] 反向
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            try
            {
                // Bindings must supply exactly three values; anything else shows as empty text.
                if (values == null || values.Length != 3)
                    return "";
                // A null values[0] throws on ToString and ends in the catch, which also gives "".
                if (string.IsNullOrWhiteSpace(values[0].ToString()))
                    return "";
                int OperateType;
                if (int.TryParse(values[0].ToString(), out OperateType) &&
                (OperateType == 6 ||
                OperateType == 9 ||
                OperateType == 10))
                {
                    if (pomp == null)
                        pomp = new PreOrderMultiParasConverter();
                    // For example, "1^A*2^B*1^A*" splits into "1^A", "2^B", "1^A" and a blank item
                    // that is skipped. The result is "[买入:a];[卖出:b]", where a and b are what pomp
                    // returns for A and B; the repeated item is dropped.
                    if (values[2].ToString().Contains("*"))
                    {
                        List<string> conditions = new List<string>();
                        string[] vs = values[2].ToString().Split('*');
                        if (vs != null && vs.Length > 0)
                        {
                            foreach (string v in vs)
                            {
                                if (!string.IsNullOrWhiteSpace(v))
                                {
                                    string val = "";
                                    if (v.Contains("^"))
                                    {
                                        // Only the first two parts are used, so "1^A^B" converts
                                        // just "A". A marker other than "1" or "2" adds no prefix.
                                        string[] tN = v.Split('^');
                                        if (tN.Length > 1)
                                        {
                                            if (tN[0] == "1")
                                                val = "买入:" + pomp.Convert(tN[1], null, null, null).ToString();
                                            else if (tN[0] == "2")
                                                val = "卖出:" + pomp.Convert(tN[1], null, null, null).ToString();
                                            else
                                                val = pomp.Convert(tN[1], null, null, null).ToString();
                                        }
                                        else if (tN.Length > 0)
                                            val = pomp.Convert(tN[0], null, null, null).ToString();
                                        else
                                            val = pomp.Convert(v, null, null, null).ToString();
                                    }
                                    else
                                        val = pomp.Convert(v, null, null, null).ToString();
                                    // Duplicates are compared after conversion, so two different
                                    // inputs that convert to the same text appear once, in
                                    // first-seen order.
                                    if (!conditions.Contains(val))
                                        conditions.Add(val);
                                }
                            }
                        }
                        // A list made only of separators or blanks, such as "**", gives "".
                        if (conditions.Count > 0)
                            return string.Join(";", conditions.Select(o => "[" + o + "]"));
                        return "";
                    }
                    else
                    {
                        string t = "";
                        // Without "*", values[2] is handled as one item under the same "^" rules
                        // but is returned without brackets.
                        if (values[2].ToString().Contains("^"))
                        {
                            string[] tN = values[2].ToString().Split('^');
                            if (tN.Length > 1)
                            {
                                if (tN[0] == "1")
                                    t = "买入:" + pomp.Convert(tN[1], null, null, null).ToString();
                                else if (tN[0] == "2")
                                    t = "卖出:" + pomp.Convert(tN[1], null, null, null).ToString();
                                else
                                    t = pomp.Convert(tN[1], null, null, null).ToString();
                            }
                            else if (tN.Length > 0)
                                t = pomp.Convert(tN[0], null, null, null).ToString();
                            else
                                t = pomp.Convert(values[2].ToString(), null, null, null).ToString();
                        }
                        else
                            t = pomp.Convert(values[2].ToString(), null, null, null).ToString();
                        return t;
                    }
                }
                else
                    return values[1];
            }
            catch
            {
            }
            return "";
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
