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
        public static string CommandAccountGroupParamToJSON(string accountGroupName) { return default; }
        public static string CommandParamToJSON(string arg0, object arg1, object nAV, object current_qty, object begin_qty, object available, string arg6, string arg7, object arg8, string arg9, string arg10, object limitPrice) { return default; }
        public static string CommandParamToJSON(object arg0, object arg1, object nAV, object current_qty, object begin_qty, object availableCommand, string arg6, string arg7, string arg8, string arg9) { return default; }
        public static string CommandParamToJSON(object arg0, object arg1, double nAV, double current_qty, double begin_qty, double availableCommand, string arg6, string arg7, string arg8, string arg9, string arg10, double limit_price, double limit_price12) { return default; }
        public static dynamic CommandParamToJSON(object arg0, object arg1, int arg2, int arg3, int arg4, int arg5, string arg6, object compSaveType, string qtyRation, string rationType, object alloType) { return default; }
        public static dynamic CommandParamToJSON(string accountGroupName, object arg1, double arg2, double arg3, int arg4, double command_available_qty, string arg6, string arg7, string arg8, object volumeUnit, string name_type, double arg11, double arg12, int arg13, object arg14, object arg15) { return default; }
        public static dynamic CommandParamToJSON(string accountGroupName, string arg1, double nAV, double current_qty, double begin_qty, double command_available_qty, string dirInfo, object name_type, string arg8, string volumeUnit, object name_type10, double limit_price, double lastPrice, int arg13) { return default; }
        public static string CommandParamToJSONStringForCopyCommInfo(string arg0, string dirName, object name_type, double arg3, object name_type4, double arg5) { return default; }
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
        public static string MultiHKOrderParamToJSONStringForCopyCommInfo(object arg0, object stockCode, object name_type, string dirName, object name_type4, double arg5, object arg6, double arg7, object name_type8, bool isSHMarket) { return default; }
        public static string MultiOrderParamToJSONStringForCopyCommInfo(object arg0, object stockCode, string strorderType, object arg3, double arg4, object arg5, double arg6, object arg7, bool isDoSplitOrder) { return default; }
        public static string MultiStrategyParamToJSONStringForCopyCommInfo(string arg0, string code, string arg2, string dirName, string arg4, double volume, string arg6, double price, string name_type, string arg9, string arg10, string arg11, string targetStrategyType, string name_type13, string name_type14, double participationRate, string name_type16, string name_type17, double arg18, bool isSHSFMarket, object name_type20, int targetDisplayQty, string commandBatchNoStr) { return default; }
        public static string MultiStrategyParamToJSONStringForCopyCommInfo(object arg0, object stockCode, string arg2, string arg3, object name_type, double arg5, object arg6, double arg7, object name_type8, string arg9, string arg10, string arg11, string algorithmPolicy, object name_type13, object arg14, double participationRate, object name_type16, object name_type17, double arg18, bool arg19, object name_type20, int targetDisplayQty) { return default; }
        public static dynamic MultiStrategyParamToJSONStringForMarkInfo(string arg0, object nAV, double arg2, object name_type, double volume, string volumeUnit, long value, double lastPrice, object arg8, object code, string dirName, double strategy_price, object name_type12, object name_type13, object targetStrategyType, object name_type15, object name_type16, double participationRate, object name_type18, object name_type19, object arg20, object name_type21, int arg22) { return default; }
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
        public static string ReadValueFromJSON(bool isCustom, string[] lstConfig, string remarkInfo) { return default; }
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
