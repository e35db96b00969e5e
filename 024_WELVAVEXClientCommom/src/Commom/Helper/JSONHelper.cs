using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Script.Serialization;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class JSONHelper
    {
        /// <summary>
        /// text ("policy:rate&amp;policy:rate", as ReadValueFromJson reads it) with policyName set to rate.
        /// </summary>
        public static string AddOrModifyStrategyParticipationRate(string policyName, string rate, string text)
        {
            var values = ReadPairs(text, '&');
            values[policyName] = rate;
            return string.Join("&", values.Select(p => p.Key + ":" + p.Value));
        }
        /// <summary>
        /// The JSON object json with the broker's key set to the policy.
        /// </summary>
        public static string AddOrModifyStrategyTypeJSONValue(string strategyExecBrokerName, string policyName, string json)
        {
            return ModifyJSONValue(strategyExecBrokerName, policyName, json);
        }
        /// <summary>The rise/fall reminder's parameters, as the task dialog reads them back.</summary>
        public static string AddPriceRiseFallRemindInfo(double floatPercent, int dir, double singleStockRemind, int raiseFallType)
        {
            return Serializer.Serialize(new Dictionary<string, object> { { "FloatPercent", floatPercent }, { "Dir", dir }, { "SingleStockRemind", singleStockRemind }, { "RaiseFallType", raiseFallType } });
        }
        /// <summary>A stock reminder's parameters, as the task dialog reads them back.</summary>
        public static string AddStockRemindInfo(string code, int exchangeNo, double floatPercent, int dir)
        {
            return Serializer.Serialize(new Dictionary<string, object> { { "StockCode", code }, { "ExchNo", exchangeNo }, { "FloatPercent", floatPercent }, { "Dir", dir } });
        }
        public static string AddStockRemindInfo(double floatPercent, int dir)
        {
            return Serializer.Serialize(new Dictionary<string, object> { { "FloatPercent", floatPercent }, { "Dir", dir } });
        }
        /// <summary>The strategy reminder's parameter: its interval.</summary>
        public static string AddStrategyRemindInfo(double timeSpan)
        {
            return Serializer.Serialize(new Dictionary<string, object> { { "TimeSpan", timeSpan } });
        }
        /// <summary>A command's remark that names only its account group ("账户组").</summary>
        public static string CommandAccountGroupParamToJSON(string accountGroupName)
        {
            return ToJSON("账户组", accountGroupName);
        }
        /// <summary>
        /// A command's remark (comm_remark_info): the values its quantity was worked out from, under
        /// the keys the command rows and the copy read back ("方向", "数量参数", "账户组", …).
        /// </summary>
        public static string CommandParamToJSON(string arg0, object arg1, object nAV, object current_qty, object begin_qty, object available, string arg6, string arg7, object arg8, string arg9, string arg10, object limitPrice)
        {
            return CommandRemark(arg0, arg1, nAV, current_qty, begin_qty, available, arg6, arg7, arg8, arg9, arg10, limitPrice, null);
        }
        public static string CommandParamToJSON(object arg0, object arg1, object nAV, object current_qty, object begin_qty, object availableCommand, string arg6, string arg7, string arg8, string arg9)
        {
            return CommandRemark(arg0, arg1, nAV, current_qty, begin_qty, availableCommand, arg6, arg7, arg8, arg9, null, null, null);
        }
        public static string CommandParamToJSON(object arg0, object arg1, double nAV, double current_qty, double begin_qty, double availableCommand, string arg6, string arg7, string arg8, string arg9, string arg10, double limit_price, double limit_price12)
        {
            return CommandRemark(arg0, arg1, nAV, current_qty, begin_qty, availableCommand, arg6, arg7, arg8, arg9, arg10, limit_price, limit_price12);
        }
        public static dynamic CommandParamToJSON(object arg0, object arg1, int arg2, int arg3, int arg4, int arg5, string arg6, object compSaveType, string qtyRation, string rationType, object alloType)
        {
            return CommandRemark(arg0, arg1, arg2, arg3, arg4, arg5, arg6, compSaveType, qtyRation, rationType, alloType, null, null);
        }
        public static dynamic CommandParamToJSON(string accountGroupName, object arg1, double arg2, double arg3, int arg4, double command_available_qty, string arg6, string arg7, string arg8, object volumeUnit, string name_type, double arg11, double arg12, int arg13, object arg14, object arg15)
        {
            return CommandRemark(accountGroupName, arg1, arg2, arg3, arg4, command_available_qty, arg6, arg7, arg8, volumeUnit, name_type, arg11, arg12, "其他", arg14, "篮子名称", arg15);
        }
        public static dynamic CommandParamToJSON(string accountGroupName, string arg1, double nAV, double current_qty, double begin_qty, double command_available_qty, string dirInfo, object name_type, string arg8, string volumeUnit, object name_type10, double limit_price, double lastPrice, int arg13)
        {
            return CommandRemark(accountGroupName, arg1, nAV, current_qty, begin_qty, command_available_qty, dirInfo, name_type, arg8, volumeUnit, name_type10, limit_price, lastPrice);
        }
        /// <summary>
        /// A command's copy text (acco_concat_info), as the command summary's copy reads it back:
        /// group number, direction, quantity way and value, allotment and limit price.
        /// </summary>
        public static string CommandParamToJSONStringForCopyCommInfo(string arg0, string dirName, object name_type, double arg3, object name_type4, double arg5)
        {
            return ToJSON("账户组", arg0, "方向", dirName, "数量策略", name_type, "数量参数", arg3, "分配策略", name_type4, "指令限价", arg5);
        }
        /// <summary>"key:value" pairs separated by separator as numbers; bad pairs are left out.</summary>
        public static Dictionary<int, int> GetIntDicFromJson(string text, char separator)
        {
            var result = new Dictionary<int, int>();
            foreach (var pair in ReadPairs(text, separator))
            {
                int key, value;
                if (int.TryParse(pair.Key, out key) && int.TryParse(pair.Value, out value))
                {
                    result[key] = value;
                }
            }
            return result;
        }
        public static string GetQtyTypeDicJsonStr(Dictionary<int, int> qtyTypeDic, char separator)
        {
            return string.Join(separator.ToString(), qtyTypeDic.Select(p => p.Key + ":" + p.Value));
        }
        /// <summary>
        /// The JSON object json (an empty one when it is empty or no object) with key set to value.
        /// </summary>
        public static string ModifyJSONValue(string key, string value, string json)
        {
            Dictionary<string, object> values = Parse(json) ?? new Dictionary<string, object>();
            values[key] = value;
            return Serializer.Serialize(values);
        }
        /// <summary>
        /// A Hong Kong order batch's copy text (AccoConcatInfo): the order screen's inputs by name,
        /// with its account group under "AccountGroup" as the trade summary reads it.
        /// </summary>
        public static string MultiHKOrderParamToJSONStringForCopyCommInfo(object arg0, object stockCode, object name_type, string dirName, object name_type4, double arg5, object arg6, double arg7, object name_type8, bool isSHMarket)
        {
            return ToJSON("AccountGroup", arg0, "StockCode", stockCode, "DeclareType", name_type, "OrderDir", dirName, "QtyType", name_type4, "Volume", arg5,
                "AllotType", arg6, "OrderPrice", arg7, "OrderPriceType", name_type8, "IsSHMarket", isSHMarket);
        }
        /// <summary>An order batch's copy text (AccoConcatInfo), as the Hong Kong one.</summary>
        public static string MultiOrderParamToJSONStringForCopyCommInfo(object arg0, object stockCode, string strorderType, object arg3, double arg4, object arg5, double arg6, object arg7, bool isDoSplitOrder)
        {
            return ToJSON("AccountGroup", arg0, "StockCode", stockCode, "OrderDir", strorderType, "QtyType", arg3, "Volume", arg4,
                "AllotType", arg5, "OrderPrice", arg6, "OrderPriceType", arg7, "IsDoSplitOrder", isDoSplitOrder);
        }
        /// <summary>
        /// A strategy batch's copy text (AccoConcatInfo): the order inputs and the algorithm's
        /// parameters by name; the commands it executes under "CommandNos" ('|'-joined).
        /// </summary>
        public static string MultiStrategyParamToJSONStringForCopyCommInfo(string arg0, string code, string arg2, string dirName, string arg4, double volume, string arg6, double price, string name_type, string arg9, string arg10, string arg11, string targetStrategyType, string name_type13, string name_type14, double participationRate, string name_type16, string name_type17, double arg18, bool isSHSFMarket, object name_type20, int targetDisplayQty, string commandBatchNoStr)
        {
            return ToJSON("AccountGroup", arg0, "StockCode", code, "OrderPriceType", arg2, "OrderDir", dirName, "QtyType", arg4, "Volume", volume,
                "AllotType", arg6, "OrderPrice", price, "TimeType", name_type, "MinuteText", arg9, "StartTimeSpan", arg10, "EndTimeSpan", arg11,
                "StrategyType", targetStrategyType, "OrdType", name_type13, "TradingStyle", name_type14, "ParticipationRate", participationRate,
                "RelativeLimitPrice", name_type16, "ChangeType", name_type17, "ChangeTypeVolume", arg18, "SHSFMarket", isSHSFMarket,
                "RaisingLimit", name_type20, "TargetDisplayQty", targetDisplayQty, "CommandNos", string.IsNullOrEmpty(commandBatchNoStr) ? null : commandBatchNoStr);
        }
        public static string MultiStrategyParamToJSONStringForCopyCommInfo(object arg0, object stockCode, string arg2, string arg3, object name_type, double arg5, object arg6, double arg7, object name_type8, string arg9, string arg10, string arg11, string algorithmPolicy, object name_type13, object arg14, double participationRate, object name_type16, object name_type17, double arg18, bool arg19, object name_type20, int targetDisplayQty)
        {
            return MultiStrategyParamToJSONStringForCopyCommInfo(arg0?.ToString(), stockCode?.ToString(), arg2, arg3, name_type?.ToString(), arg5, arg6?.ToString(), arg7, name_type8?.ToString(), arg9, arg10, arg11,
                algorithmPolicy, name_type13?.ToString(), arg14?.ToString(), participationRate, name_type16?.ToString(), name_type17?.ToString(), arg18, arg19, name_type20, targetDisplayQty, null);
        }
        /// <summary>A strategy's trace remark (RemarkInfo): what its quantity and algorithm came from.</summary>
        public static dynamic MultiStrategyParamToJSONStringForMarkInfo(string arg0, object nAV, double arg2, object name_type, double volume, string volumeUnit, long value, double lastPrice, object arg8, object code, string dirName, double strategy_price, object name_type12, object name_type13, object targetStrategyType, object name_type15, object name_type16, double participationRate, object name_type18, object name_type19, object arg20, object name_type21, int arg22)
        {
            return ToJSON("账户", arg0, "净值", nAV, "可用数量", arg2, "数量策略", name_type, "数量参数", volume, "单位", volumeUnit, "订单数量", value,
                "最新价", lastPrice, "可用金额", arg8, "证券代码", code, "方向", dirName, "策略价格", strategy_price, "分配策略", name_type12,
                "时间类型", name_type13, "策略类型", targetStrategyType, "价格类型", name_type15, "交易风格", name_type16, "参与率", participationRate,
                "相对限价", name_type18, "涨跌类型", name_type19, "涨跌值", arg20, "涨停类型", name_type21, "显示数量", arg22);
        }
        /// <summary>"key:rate" pairs separated by separator (as AddOrModifyStrategyParticipationRate writes them).</summary>
        public static Dictionary<string, double> ReadValueFromJson(string text, char separator)
        {
            var result = new Dictionary<string, double>();
            foreach (var pair in ReadPairs(text, separator))
            {
                double value;
                if (double.TryParse(pair.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    result[pair.Key] = value;
                }
            }
            return result;
        }
        /// <summary>
        /// The value of key in the JSON object json as text; "" when json is no object or lacks the key.
        /// </summary>
        public static string ReadValueFromJSON(string key, string json)
        {
            Dictionary<string, object> values = Parse(json);
            object value;
            if (values == null || key == null || !values.TryGetValue(key, out value) || value == null)
            {
                return "";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// A remark as the grids show it: its "key:value" pairs joined by ','; with a custom list
        /// (isCustom and lstConfig) only the listed keys, in the list's order. Text that is no
        /// JSON object is shown as it is.
        /// </summary>
        public static string ReadValueFromJSON(bool isCustom, string[] lstConfig, string remarkInfo)
        {
            Dictionary<string, object> values = Parse(remarkInfo);
            if (values == null)
            {
                return remarkInfo ?? "";
            }
            IEnumerable<string> keys = isCustom && lstConfig != null ? lstConfig.Where(values.ContainsKey) : values.Keys;
            return string.Join(",", keys.Select(k => k + ":" + Convert.ToString(values[k], CultureInfo.InvariantCulture)));
        }
        /// <summary>
        /// Sets value to key's value in the JSON object param, converted to T, and returns true;
        /// sets it to defaultValue and returns false when the key is missing or does not convert.
        /// </summary>
        public static bool TryReadValueFromJSON<T>(string key, string @param, ref T value, T defaultValue)
        {
            Dictionary<string, object> values = Parse(@param);
            object found;
            if (values != null && values.TryGetValue(key, out found) && found != null)
            {
                try
                {
                    value = (T)Convert.ChangeType(found, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
            }
            value = defaultValue;
            return false;
        }

        private static readonly JavaScriptSerializer Serializer = new JavaScriptSerializer();

        /// <summary>A JSON object of the given key, value pairs in order; a null value is left out.</summary>
        private static string ToJSON(params object[] keyValues)
        {
            var values = new Dictionary<string, object>();
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
            {
                if (keyValues[i + 1] != null)
                {
                    values[(string)keyValues[i]] = keyValues[i + 1];
                }
            }
            return Serializer.Serialize(values);
        }

        /// <summary>
        /// A command remark: account group, account, NAV, holding, opening holding, available,
        /// direction, quantity way, quantity value, unit, allotment, limit price, last price, then
        /// any further key, value pairs.
        /// </summary>
        private static string CommandRemark(object group, object account, object nav, object currentQty, object beginQty, object available, object dir,
            object qtyType, object qtyValue, object unit, object allot, object limitPrice, object lastPrice, params object[] more)
        {
            var keyValues = new List<object> { "账户组", group, "账户", account, "净值", nav, "持仓数量", currentQty, "期初数量", beginQty, "可用", available,
                "方向", dir, "数量策略", qtyType, "数量参数", qtyValue, "单位", unit, "分配策略", allot, "指令限价", limitPrice, "最新价", lastPrice };
            keyValues.AddRange(more);
            return ToJSON(keyValues.ToArray());
        }

        private static Dictionary<string, object> Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                return Serializer.DeserializeObject(json.Trim()) as Dictionary<string, object>;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        private static Dictionary<string, string> ReadPairs(string text, char separator)
        {
            var result = new Dictionary<string, string>();
            foreach (string part in (text ?? "").Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = part.IndexOf(':');
                if (colon > 0)
                {
                    result[part.Substring(0, colon).Trim()] = part.Substring(colon + 1).Trim();
                }
            }
            return result;
        }
    }
}
