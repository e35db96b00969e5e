/*
 * Renders a pre-order trigger parameter string as readable Chinese condition text. Convert splits
 * the string into '$'-separated AND groups, and each group into '|'-separated OR parts whose
 * parentheses are echoed in the output. Each part's '&'-separated key:value pairs are mapped by
 * GetParaInfoItemDic and formatted by TransforParaDicToStr according to pre_order_type, with code
 * labels from a shared DictSubEntryConverter. Any failure yields an empty string.
 */
using WELVAVEX.Client.Commom.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace WELVAVEX.Client.Util.Converters
{
    public class PreOrderMultiParasConverter : IValueConverter
    {
        /// <summary>
        /// One instance serves every label lookup made through GetCvtDicValue.
        /// </summary>
        private DictSubEntryConverter dictSubEntryConverter = new DictSubEntryConverter();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any exception inside, such as a value that is not a string, is swallowed by the
            // catch below, and the method returns an empty string.
            try
            {
                string strParaInfo = (string)value;
                if (string.IsNullOrWhiteSpace(strParaInfo))
                {
                    return "";
                }
                // Each '$'-separated piece is one condition, so "a$b" with parts rendering to A
                // and B ends up as "A 且 B".
                string[] full_condition_str_arr = strParaInfo.Split(new char[] { '$' });
                if (full_condition_str_arr == null || full_condition_str_arr.Length == 0)
                {
                    return "";
                }
                List<string> show_condition_str_list = new List<string>();
                //最外层为且关系的条件 且关系不用处理
                foreach (string condition in full_condition_str_arr)
                {
                    //如果条件组内包含或关系（|） ，且条件为包含（）的或关系
                    if (condition.Contains("|"))
                    {
                        // Collects the rendered OR parts of this group, plus the brackets that
                        // open and close a bracketed OR run.
                        StringBuilder yanhao_str = new StringBuilder();
                        string[] para_info_list = condition.Split(new char[] { '|' });
                        foreach (string para in para_info_list)
                        {
                            // Each rendered part is followed by the OR word unless it holds a
                            // closing bracket. Tracing "(a|b)": the first part opens "(" and
                            // appends "A 或 ", and the second appends "B)", giving "(A 或 B)".
                            string para_split_str = " 或 ";
                            if (para.Contains("("))
                            {
                                yanhao_str.Append("(");
                            }
                            if (para.Contains(")"))
                            {
                                para_split_str = ")";
                            }
                            // Brackets are stripped before splitting on '&', so they never end up
                            // inside a key or value.
                            string[] para_child_list = para.Replace("(", "").Replace(")", "").Split(new char[] { '&' });
                            if (para_child_list != null && para_child_list.Length != 0)
                            {
                                Dictionary<string, string> dic_para_info_item = GetParaInfoItemDic(para_child_list);
                                string strpara = TransforParaDicToStr(dic_para_info_item);
                                // Parts that render to blank text, such as pre_order_type 1 or a
                                // missing type, are dropped together with their separator.
                                if (!string.IsNullOrWhiteSpace(strpara))
                                {
                                    yanhao_str.Append(strpara).Append(para_split_str);
                                }
                            }
                        }
                        show_condition_str_list.Add(yanhao_str.ToString());
                    }
                    else
                    {
                        string[] para_child_list = condition.Split(new char[] { '&' });
                        if (para_child_list != null && para_child_list.Length != 0)
                        {
                            Dictionary<string, string> dic_para_info_item = GetParaInfoItemDic(para_child_list);
                            string strpara = TransforParaDicToStr(dic_para_info_item);
                            if (!string.IsNullOrWhiteSpace(strpara))
                            {
                                show_condition_str_list.Add(strpara);
                            }
                        }
                    }
                }

                if (show_condition_str_list == null || show_condition_str_list.Count <= 0)
                {
                    return "";
                }
                else
                {
                    return string.Join(" 且 ", show_condition_str_list);
                }
            }
            catch
            {

            }
            return "";
        }

        /// <summary>
        /// Builds a key-to-value map from "key:value" items. Blank pieces are discarded after
        /// splitting on ':', and only items with exactly two pieces are kept, so "trig_price:0.05"
        /// maps trig_price to "0.05" while "trig_price:" or "a:b:c" is ignored. A repeated key
        /// keeps its last value.
        /// </summary>
        private Dictionary<string, string> GetParaInfoItemDic(string[] para_info_list)
        {
            Dictionary<string, string> dic_para_info_item = new Dictionary<string, string>();
            foreach (string para_item in para_info_list)
            {
                string[] para_item_list = para_item.Split(new char[] { ':' }).Where(o => !string.IsNullOrWhiteSpace(o)).ToArray();
                if (para_item_list != null && para_item_list.Length == 2)
                {
                    if (dic_para_info_item.ContainsKey(para_item_list[0]))
                    {
                        dic_para_info_item[para_item_list[0]] = para_item_list[1];
                    }
                    else
                    {
                        dic_para_info_item.Add(para_item_list[0], para_item_list[1]);
                    }
                }
            }
            return dic_para_info_item;
        }

        /// <summary>
        /// Formats one parameter map by pre_order_type. An empty map, a missing or blank type, and
        /// type 1 all return empty text, and types without a branch get a labelled fallback. The
        /// other types read their fields through the typed lookups, which give -1 for a missing
        /// integer and 0 for a missing double.
        /// </summary>
        private string TransforParaDicToStr(Dictionary<string, string> dic_para_info_item)
        {
            if (dic_para_info_item == null || dic_para_info_item.Count <= 0)
            {
                return "";
            }
            int pre_order_type = GetIntValueInDic(dic_para_info_item, "pre_order_type");
            if (pre_order_type == -1)
            {
                return "";
            }
            string strpre_order_type = GetCvtDicValue(pre_order_type, "pre_order_type");
            //选时
            if (pre_order_type == 1)
            {
                return "";
            }
            else if (pre_order_type == 2)
            {
                int trig_price_type = GetIntValueInDic(dic_para_info_item, "trig_price_type");
                string strtrig_price_type = GetCvtDicValue(trig_price_type, "trig_price_type");
                int trig_type = GetIntValueInDic(dic_para_info_item, "trig_type");
                string strtrig_type = GetCvtDicValue(trig_type, "trig_type");
                double trig_price = GetDoubleValueInDic(dic_para_info_item, "trig_price");
                /// <summary>
                ///等于0表示无效，1：价格为百分比，2：价格为指数点，3：价格为金额，4：价格为涨停价10xxx（9901：为盈利额字段， 9902：为亏损额字段），5：跌停价10xxx
                /// </summary>           
                //价格百分比 
                if (trig_price_type == 1)
                {
                    // P2 treats the stored price as a fraction, so 0.05 shows as 5.00 percent,
                    // with the sign placed by the current culture.
                    return string.Format("{0}{1}{2}", strtrig_price_type, strtrig_type, trig_price.ToString("P2"));
                }
                //价格指数点 价格金额
                else if (trig_price_type == 2 || trig_price_type == 3)
                {
                    return string.Format("{0}{1}{2}", strtrig_price_type, strtrig_type, trig_price.ToString("N3"));
                }
                //价格涨停价，价格跌停价
                else if (trig_price_type == 4 || trig_price_type == 5)
                {
                    // Limit prices carry no number. The text says the latest price is not equal to
                    // the limit-up or the limit-down price.
                    return string.Format("{0}{1}", "当最新价不等于", (trig_price_type == 4 ? "涨停价" : "跌停价"));
                }
                else
                {
                    // Any other price type, including -1 for a missing key, lists order type,
                    // price type, direction and a two-decimal price.
                    return "埋单方式:" + strpre_order_type
                               + ",触发价格类型:" + strtrig_price_type
                               + ",触发方向:" + strtrig_type
                               + ",触发价格:" + trig_price.ToString("f2");
                }

            }
            else if (pre_order_type == 3)
            {
                // The date and time come from trig_date and trig_time and are shown to the second
                // after the text saying when the trading time is reached.
                DateTime trig_datetime = GetDateValueInDic(dic_para_info_item, "trig_date", "trig_time");
                return string.Format("{0}{1}", "当交易时间到达:", trig_datetime.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else if (pre_order_type == 4)
            {
                int trig_price_type = GetIntValueInDic(dic_para_info_item, "trig_price_type");
                string strtrig_price_type = GetCvtDicValue(trig_price_type, "trig_price_type");
                int trig_type = GetIntValueInDic(dic_para_info_item, "trig_type");
                string strtrig_type = GetCvtDicValue(trig_type, "trig_type");
                double trig_price = GetDoubleValueInDic(dic_para_info_item, "trig_price");
                // The pending-order market value text sits between the price type label and the
                // direction, and is compared to a percentage, so 0.1 shows 10.00 percent.
                return string.Format("{0}{1}{2}{3}", strtrig_price_type, "挂单市值", strtrig_type, trig_price.ToString("P2"));
            }
            else if (pre_order_type == 5)
            {
                int trig_price_type = GetIntValueInDic(dic_para_info_item, "trig_price_type");
                string strtrig_price_type = GetCvtDicValue(trig_price_type, "trig_price_type");
                return strtrig_price_type + "有数量时触发";
            }
            else if (pre_order_type == 7)
            {
                int trig_price_type = GetIntValueInDic(dic_para_info_item, "trig_price_type");
                // Type 7 reads only trig_price_type. 4 means the limit-up board opens intraday, 5
                // the limit-down board, and any other value, including a missing key, covers both.
                if (trig_price_type == 4)
                {
                    return string.Format("{0}", "盘中打开涨停板触发");
                }
                else if (trig_price_type == 5)
                {
                    return string.Format("{0}", "盘中打开跌停板触发");
                }
                else
                {
                    return string.Format("{0}", "盘中打开涨停跌停触发");
                }
            }
            else if (pre_order_type == 9 || pre_order_type == 10)
            {
                int trig_price_type = GetIntValueInDic(dic_para_info_item, "trig_price_type");
                string strtrig_price_type = GetCvtDicValue(trig_price_type, "trig_price_type");
                /// <summary>
                ///9901为盈利额，
                ///9902为亏损额
                /// </summary>
                if (trig_price_type == 9901)
                {
                    strtrig_price_type = "盈利";
                }
                else if (trig_price_type == 9902)
                {
                    strtrig_price_type = "亏损";
                }
                int trig_type = GetIntValueInDic(dic_para_info_item, "trig_type");
                string strtrig_type = GetCvtDicValue(trig_type, "trig_type");

                int base_price_type = GetIntValueInDic(dic_para_info_item, "base_price_type");
                // 2 is cost price, 1 a specified price, and anything else, including -1 when the
                // key is missing, the product's net assets.
                string strbase_price_type = base_price_type == 2 ? "成本价" : (base_price_type == 1 ? "指定价格" : "产品净资产");
                double trig_price = GetDoubleValueInDic(dic_para_info_item, "trig_price");
                // A specified price is shown as an amount with two decimals. Cost price and net
                // assets read the value as a fraction shown as a percentage.
                if (base_price_type == 1)
                {
                    return string.Format("{0}{1}{2}{3}", strtrig_price_type, strtrig_type, strbase_price_type, trig_price.ToString("N2"));
                }
                else
                {
                    return string.Format("{0}{1}{2}{3}", strtrig_price_type, strtrig_type, strbase_price_type, trig_price.ToString("P2"));
                }
            }
            else
            {
                // Unhandled types such as 6 or 8, or 0 from a non-numeric type, show only the
                // order type label followed by a comma.
                return "埋单方式:" + strpre_order_type + ",";
            }
        }

        /// <summary>
        /// Returns -1 for a missing or blank key. Non-numeric text such as "abc" gives 0, not -1,
        /// because int.TryParse sets its out value to 0 on failure.
        /// </summary>
        private int GetIntValueInDic(Dictionary<string, string> dic, string key)
        {
            if (!dic.ContainsKey(key))
            {
                return -1;
            }
            if (string.IsNullOrWhiteSpace(dic[key]))
            {
                return -1;
            }
            int value = -1;
            int.TryParse(dic[key], out value);
            return value;
        }

        /// <summary>
        /// Missing, blank and unparseable values all give 0, so a bad price displays as zero.
        /// Parsing follows the current culture's decimal separator.
        /// </summary>
        private double GetDoubleValueInDic(Dictionary<string, string> dic, string key)
        {
            if (!dic.ContainsKey(key))
            {
                return 0;
            }
            if (string.IsNullOrWhiteSpace(dic[key]))
            {
                return 0;
            }
            double value = 0;
            double.TryParse(dic[key], out value);
            return value;
        }

        private string GetStrValueInDic(Dictionary<string, string> dic, string key)
        {
            if (!dic.ContainsKey(key))
            {
                return "";
            }
            return dic[key];
        }

        /// <summary>
        /// With neither key present, returns DateTime.MinValue at once. Otherwise a missing,
        /// unparseable or non-positive date defaults to 10101, the yyyyMMdd form of
        /// DateTime.MinValue, and such a time defaults to 0, its HHmmss form.
        /// DateTimeTransformHelper.GetDateTimeByInt then combines them, and a time of 93000 passes
        /// through unchanged.
        /// </summary>
        private DateTime GetDateValueInDic(Dictionary<string, string> dic, string datekey, string timekey)
        {
            if (!dic.ContainsKey(datekey) && !dic.ContainsKey(timekey))
            {
                return DateTime.MinValue;
            }
            int intdate;
            int inttime;
            DateTime datetime = DateTime.MinValue;
            intdate = int.Parse(datetime.ToString("yyyyMMdd"));
            if (dic.ContainsKey(datekey))
            {

                intdate = GetIntValueInDic(dic, datekey);
                if (intdate <= 0)
                {
                    datetime = DateTime.MinValue;
                    intdate = int.Parse(datetime.ToString("yyyyMMdd"));
                }
            }
            datetime = DateTime.MinValue;
            inttime = int.Parse(datetime.ToString("HHmmss"));
            if (dic.ContainsKey(timekey))
            {
                inttime = GetIntValueInDic(dic, timekey);
                if (inttime <= 0)
                {
                    datetime = DateTime.MinValue;
                    inttime = int.Parse(datetime.ToString("HHmmss"));
                }
            }
            return DateTimeTransformHelper.GetDateTimeByInt(intdate, inttime);
        }

        /// <summary>
        /// Passes the code to the shared DictSubEntryConverter, with the field name as the
        /// converter parameter, and returns the string form of its result.
        /// </summary>
        private string GetCvtDicValue(object value, string key)
        {
            return this.dictSubEntryConverter.Convert(value, null, key, null).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
