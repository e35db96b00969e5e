// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class JSONHelper
    {
        public static dynamic AddOrModifyStrategyParticipationRate(string policyName, string arg1, object strategyParticipationRate) { return default; }
        public static dynamic AddOrModifyStrategyTypeJSONValue(string strategyExecBrokerName, string policyName, object lockedStrategyType) { return default; }
        public static dynamic AddPriceRiseFallRemindInfo(double floatPercent, object qty_type, double singleStockRemind, int sb) { return default; }
        public static dynamic AddStockRemindInfo(object code, object exchangeNo, double floatPercent, object qty_type) { return default; }
        public static dynamic AddStockRemindInfo(double floatPercent, int qty_type) { return default; }
        public static dynamic AddStrategyRemindInfo(double floatPercent) { return default; }
        public static string CommandAccountGroupParamToJSON(string accountGroupName) { return default; }
        public static string CommandParamToJSON(string arg0, object arg1, object nAV, object current_qty, object begin_qty, object available, string arg6, string arg7, object arg8, string arg9, string arg10, object limitPrice) { return default; }
        public static string CommandParamToJSON(object arg0, object arg1, object nAV, object current_qty, object begin_qty, object availableCommand, string arg6, string arg7, string arg8, string arg9) { return default; }
        public static string CommandParamToJSON(object arg0, object arg1, double nAV, double current_qty, double begin_qty, double availableCommand, string arg6, string arg7, string arg8, string arg9, string arg10, double limit_price, double limit_price12) { return default; }
        public static dynamic CommandParamToJSON(object arg0, object arg1, int arg2, int arg3, int arg4, int arg5, string arg6, object compSaveType, string qtyRation, string rationType, object alloType) { return default; }
        public static dynamic CommandParamToJSON(string accountGroupName, object arg1, double arg2, double arg3, int arg4, double command_available_qty, string arg6, string arg7, string arg8, object volumeUnit, string name_type, double arg11, double arg12, int arg13, object arg14, object arg15) { return default; }
        public static dynamic CommandParamToJSON(string accountGroupName, string arg1, double nAV, double current_qty, double begin_qty, double command_available_qty, string dirInfo, object name_type, string arg8, string volumeUnit, object name_type10, double limit_price, double lastPrice, int arg13) { return default; }
        public static string CommandParamToJSONStringForCopyCommInfo(string arg0, string dirName, object name_type, double arg3, object name_type4, double arg5) { return default; }
        public static global::System.Collections.Generic.Dictionary<int, int> GetIntDicFromJson(object qtyTypeDic, char arg1) { return default; }
        public static dynamic GetQtyTypeDicJsonStr(global::System.Collections.Generic.Dictionary<int, int> qtyTypeDic, char arg1) { return default; }
        public static string ModifyJSONValue(string arg0, string arg1, object comm_Remark_Info) { return default; }
        public static string MultiHKOrderParamToJSONStringForCopyCommInfo(object arg0, object stockCode, object name_type, string dirName, object name_type4, double arg5, object arg6, double arg7, object name_type8, bool isSHMarket) { return default; }
        public static string MultiOrderParamToJSONStringForCopyCommInfo(object arg0, object stockCode, string strorderType, object arg3, double arg4, object arg5, double arg6, object arg7, bool isDoSplitOrder) { return default; }
        public static string MultiStrategyParamToJSONStringForCopyCommInfo(string arg0, string code, string arg2, string dirName, string arg4, double volume, string arg6, double price, string name_type, string arg9, string arg10, string arg11, string targetStrategyType, string name_type13, string name_type14, double participationRate, string name_type16, string name_type17, double arg18, bool isSHSFMarket, object name_type20, int targetDisplayQty, string commandBatchNoStr) { return default; }
        public static string MultiStrategyParamToJSONStringForCopyCommInfo(object arg0, object stockCode, string arg2, string arg3, object name_type, double arg5, object arg6, double arg7, object name_type8, string arg9, string arg10, string arg11, string algorithmPolicy, object name_type13, object arg14, double participationRate, object name_type16, object name_type17, double arg18, bool arg19, object name_type20, int targetDisplayQty) { return default; }
        public static dynamic MultiStrategyParamToJSONStringForMarkInfo(string arg0, object nAV, double arg2, object name_type, double volume, string volumeUnit, long value, double lastPrice, object arg8, object code, string dirName, double strategy_price, object name_type12, object name_type13, object targetStrategyType, object name_type15, object name_type16, double participationRate, object name_type18, object name_type19, object arg20, object name_type21, int arg22) { return default; }
        public static global::System.Collections.Generic.Dictionary<string, double> ReadValueFromJson(object strategyParticipationRate, char arg1) { return default; }
        public static string ReadValueFromJSON(string strategyExecBrokerName, string lockedStrategyType) { return default; }
        public static string ReadValueFromJSON(bool isCustom, string[] lstConfig, string remarkInfo) { return default; }
        public static bool TryReadValueFromJSON<T>(string key, string @param, ref T value, T defaultValue) { return default; }
    }
}
